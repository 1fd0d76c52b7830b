using System.Collections.Generic;

/// <summary>
/// The answer to a gacha call: the characters drawn (empty on failure) and the call's result.
/// </summary>
public delegate void FGApiGachaUnit(List<UserCharacter> list, ApiHttpResult result);
