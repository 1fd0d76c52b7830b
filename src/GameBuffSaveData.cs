/*
 * Snapshots a GameBuff into a compact JSON form with short numeric keys, keeping the owner and
 * target as Uid values and the skill as its Id.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class GameBuffSaveData
{
    [JsonProperty("01")]
    public GameStatusEffectType type;
    [JsonProperty("02")]
    public long ownerId;
    [JsonProperty("03")]
    public long targetId;
    [JsonProperty("04")]
    public int skillId;
    [JsonProperty("05")]
    public int turn;

    [JsonProperty("101")]
    public int statusValue;
    [JsonProperty("102")]
    public int targetValue;

    public GameBuffSaveData() { }
    /// <summary>
    /// Owner, Target and OwnerSkill must be non-null or this throws; the parameterless constructor
    /// above serves deserialization.
    /// </summary>
    public GameBuffSaveData(GameBuff buff) {
        this.type = buff.Type;
        this.ownerId = buff.Owner.Uid;
        this.targetId = buff.Target.Uid;
        this.skillId = buff.OwnerSkill.Id;
        this.turn = buff.turn;
        this.statusValue = buff.statusValue;
        this.targetValue = buff.targetValue;
    }
}
