/*
 * Holds one unit's collection entry from JSON: a unit table index and its CollectionState.
 */
using System;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;




[Serializable]
public class ApiCollectionData
{
    //유닛 tableIndex
    [JsonProperty("unit_table_index")]
    public int unit_table_index;

    //유닛 상태
    [JsonProperty("unit_state")]
    public CollectionState unit_state;
}
