using System;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



// 프로모션 출석 이벤트 정보
[Serializable]
public class ApiAttendanceEvent
{
    // 출석이벤트 정보
    [JsonProperty("attendance")]
    public ApiAttendance attendance;

    // 출석별 보상 리스트 정보
    [JsonProperty("reward")]
    public ApiAttendanceReward[] reward;

    // 누적 완료 횟수 (현재횟수)
    [JsonProperty("complete_count")]
    public int complete_count;

    /// <summary>
    /// Not read from the server; it stays at DateTime.MinValue until the client sets it.
    /// </summary>
    [JsonIgnore]
    public DateTime regdate;
}

// 출석 이벤트 단일 정보
[Serializable]
public class ApiAttendance
{
    // 출석 이벤트 번호
    [JsonProperty("attendance_no")]
    public int attendance_no;

    // 출석 이벤트 제목
    [JsonProperty("title")]
    public string title;

    // 출석 이벤트 스케쥴 시작일
    [JsonProperty("schedule_sdate")]
    public DateTime schedule_sdate;

    // 출석 이벤트 스케쥴 종료일
    [JsonProperty("schedule_edate")]
    public DateTime schedule_edate;
}

// 출석 이벤트 보상 정보
[Serializable]
public class ApiAttendanceReward
{
    // 출석별 보상 번호
    [JsonProperty("attendance_reward_no")]
    public int attendance_reward_no;

    // 출석 이벤트 번호
    [JsonProperty("attendance_no")]
    public int attendance_no;

    // 출석일 횟수
    [JsonProperty("days_count")]
    public int days_count;

    // 출석일 보상 타이틀
    [JsonProperty("days_comment")]
    public string days_comment;

    // 출석일 보상 타입
    [JsonProperty("days_reward_type")]
    public int days_reward_type;

    // 출석일 보상 value
    [JsonProperty("days_reward_value")]
    public int days_reward_value;
}
