/*
 * Describes a friend, with profile and shared unit stats, as received from JSON. It can also be
 * built from a UserSaveData, which fills only identity, level, status and nickname. The
 * userCharacter property wraps the record in a UserCharacter via ApiUserUnit on first access and
 * caches it. Nothing in this class clears that cache.
 */
using System;
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Runtime.Serialization;




// 친구 정보
[Serializable]
public class ApiUserFriend
{
    // 친구 oid
    [JsonProperty("user_oid")]
    public long user_oid;

    // 친구 oid
    [JsonProperty("friend_oid")]
    public long friend_oid;
    
    // 마지막 사용한 리더유닛 oid
    [JsonProperty("lastused_leaderoid")]
    public long lastused_leaderoid;

    // 친구상태 : 0 : 신청 1: 친구 2: 차단
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("status")]
    public FriendStatus status;
    
    // 친구 유저 레벨
    [JsonProperty("user_level")]
    public int user_level;

    // 닉네임
    [JsonProperty("nickname")]
    public string nickname;

    // 오늘 한마디
    [JsonProperty("today_comment")]
    public string today_comment;
    
    // 마지막 로그인 시간
    [JsonProperty("last_login_time")]
    public DateTime last_login_time;
    
    // 친구의 유닛 정보
    [JsonProperty("unit_table_index")]
    public int unit_table_index;

    // 유닛 경험치
    [JsonProperty("unit_total_exp")]
    public int unit_total_exp;

    // 유닛 레벨
    [JsonProperty("unit_level")]
    public int unit_level;
    
    // 유닛 운 포인트
    [JsonProperty("unit_luck_point")]
    public int unit_luck_point;

    // 유닛 부산물
    [JsonProperty("boost_attack")]
    public int boost_attack;    

    [JsonProperty("boost_distance")]
    public int boost_distance;

    [JsonProperty("boost_hp")]
    public int boost_hp;
    
    [JsonProperty("ultimateskill")]
    public int ultimateskill;
   
    [JsonProperty("ultimateskill_exp")]
    public int ultimateskill_exp;

	// 필살기 능력 개방
	[JsonProperty("unit_level_upgrade")]
	public int unit_level_upgrade;


    [JsonProperty("rspoint_cycle")]
    public int rspoint_cycle;

    [JsonProperty("rspoint")]
    public int rspoint;

    [JsonProperty("rspoint_reward_oid")]
    public int rspoint_reward_oid;

    [JsonProperty("rspoint_reward_value")]
    public int rspoint_reward_value;

    [JsonProperty("is_rspoint_achieve")]
    public bool is_rspoint_achieve;




    /// <summary>
    /// Cache behind userCharacter; null until the property is first read.
    /// </summary>
    [NonSerialized]
    UserCharacter userCharacterData;

    /// <summary>
    /// Unlike the fields above, this has no JsonProperty attribute.
    /// </summary>
    public bool favorite;


    /// <summary>
    /// Parameterless constructor that lets Newtonsoft create instances; every field starts at its
    /// default.
    /// </summary>
    public ApiUserFriend()
    {

    }


    /// <summary>
    /// Copies four values from save data; unit fields stay zero, so userCharacter wraps a record
    /// with unit_table_index 0.
    /// </summary>
    public ApiUserFriend(UserSaveData userSaveData)
    {
        // The save data's userOid goes into friend_oid; user_oid stays 0.
        friend_oid = userSaveData.userOid;
        user_level = userSaveData.level;
        status = userSaveData.status;
        nickname = userSaveData.nickname;
    }

    public UserCharacter userCharacter
    {
        get
        {
            // Built once; later reads return the same instance even if fields change afterwards.
            if (userCharacterData == null)
            {
                userCharacterData = new UserCharacter(new ApiUserUnit(this));
            }
            return userCharacterData;
        }
    }
    
    /// <summary>
    /// Empty callback, so no post-processing happens after the JSON is read.
    /// </summary>
    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
    }
}
