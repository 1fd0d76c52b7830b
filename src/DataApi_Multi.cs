using System;
using Newtonsoft.Json;

// 멀티게임 서버 입장을 위한 키
[Serializable]
public class ApiMultiRoomKey
{
    // 서버에 입장하기 위한 Room Key
    [JsonProperty("roomkey")]
    public string room_key;

    // 멀티게임 서버 address
    [JsonProperty("gameserveraddr")]
    public string gameserver_addr;

    // 멀티게임 서버 port
    [JsonProperty("gameserverport")]
    public int gameserver_port;
}

// 룸 리스트 정보
[Serializable]
public class ApiMultiRoomListInfo
{
    // 방장 oid
    [JsonProperty("roomowner_oid")]
    public long roomowner_oid;

    // 방장 닉네임
    [JsonProperty("owner_nickname")]
    public string owner_nickname;

    // 슬롯 1에 배치한(배치할) 유닛
    [JsonProperty("owner_unit_table_index")]
    public int owner_unit_table_index;

    // 방장 엠블렘
    [JsonProperty("owner_teamemblem")]
    public int owner_teamemblem;    

    // 채널 정보
    [JsonProperty("channel_info")]
    public string channel_info;

    // 비밀번호가 설정되어 있는 경우 값이 존재(해시값)
    [JsonProperty("roompasswd")]
    public int roompasswd;
    
    // room_keyid
    [JsonProperty("room_keyid")]
    public string room_keyid;
    
    // stage_id
    [JsonProperty("stage_id")]
    public int stage_id;

    // player_list
    [JsonProperty("player_list")]
    public ApiMultiRoomPlayer[] player_list;


    /// <summary>
    /// Counts only slots with a nonzero player_oid; 0 marks an empty slot. A null list gives 0, but
    /// a null element inside it would throw.
    /// </summary>
    public int GetPlayerCount()
    {
        // E.g. oids {12, 0, 34} give 2.
        int player_count = 0;
        if (player_list != null)
        {
            for (int i = 0; i < player_list.Length; ++i)      
            {                          
                // Rooms send fixed-size slot arrays, so Length is not the number of players.
                if (player_list[i].player_oid != 0)
                {
                    ++player_count;
                }
            }            
        }

        return player_count;
    }
}

// 룸 리스트 정보
[Serializable]
public class ApiMultiRoomPlayer
{
    // 방에 입장한 플레이어 oid
    [JsonProperty("player_oid")]
    public long player_oid;

    // 방에 입장한 플레이어 닉네임
    [JsonProperty("player_nickname")]
    public string player_nickname;    

    // roomowner_oid가 슬롯에 배치한(배치할) 유닛 1
    [JsonProperty("unit_table_index1")]
    public int unit_table_index1;

    // roomowner_oid가 슬롯에 배치한(배치할) 유닛 2
    [JsonProperty("unit_table_index2")]
    public int unit_table_index2;

    // 방에 입장한 플레이어 엠블렘
    [JsonProperty("teamemblem")]
    public int team_emblem;
}
