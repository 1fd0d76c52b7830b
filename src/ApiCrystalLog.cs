/*
 * Carries two crystal balances read from the JSON keys RemainGoods and RemainFreeGoods, without
 * logic.
 */
using System;
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



// 크리스탈 보유량 정보

[System.Serializable]
public class ApiCrystalLog
{

    [JsonProperty("RemainGoods")]
    public int RemainGoods;

    [JsonProperty("RemainFreeGoods")]
    public int RemainFreeGoods;



};
