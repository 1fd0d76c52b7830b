using System;

using Newtonsoft.Json;



// 각종 기록
[Serializable]
public class ApiRecordLog
{
    // 유저 랭크
    [JsonProperty("user_rank")]
    public int user_rank;

    // 유저 경험치
    [JsonProperty("user_exp")]
    public long user_exp;

    // 연속 접속일수
    [JsonProperty("nonstop_login_count")]
    public int nonstop_login_count;

    // 누적 접속일수
    [JsonProperty("total_login_count")]
    public int total_login_count;

    // 누적 fspoint 활득량
    [JsonProperty("total_fspoint_amount")]
    public long total_fspoint_amount;

    // 누적 젬 활득량
    [JsonProperty("total_gold_amount")]
    public long total_gold_amount;
}
