using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Battle statistics sent back to the server with the game end: the user's HP record and one
/// ApiFeedbackUnit per user unit.
/// </summary>
public class ApiFeedback
{
    [JsonProperty("ver")]
    public string ver;

    [JsonProperty("userOid")]
    public long userOid;

    [JsonProperty("turn")]
    public int turn;

    /// <summary>
    /// Highest user HP seen during the battle.
    /// </summary>
    [JsonProperty("userHP")]
    public int userHP;

    [JsonProperty("userMaxHP")]
    public int userMaxHP;

    [JsonProperty("list")]
    public List<ApiFeedbackUnit> list = new List<ApiFeedbackUnit>();
}
