using System.Collections.Generic;
using Newtonsoft.Json;
#region 팀 데이터
/// <summary>
/// 팀 데이터
/// </summary>
[System.Serializable]
public class ExTeamData
{
    /// <summary>
    /// team_id
    /// </summary>
    [JsonProperty("id")]
    public int id;

    /// <summary>
    /// 팀명
    /// </summary>
    [JsonProperty("name")]
    public string name;

    /// <summary>
    /// 팀에 대한 설명
    /// </summary>
    [JsonProperty("description")]
    public string description;
}
#endregion

#region 캐릭터 기본 데이터
/// <summary>
/// 캐릭터 기본 데이터
/// </summary>
[System.Serializable]
public class ExCharacterData
{
    /// <summary>
    /// 인덱스
    /// </summary>
    [JsonProperty("idx")]
    public int index;

    /// <summary>
    /// 캐릭터 아이디 - Primary key ( 040001 )
    /// </summary>
    [JsonProperty("char_id")]
    public int char_id;

    /// <summary>
    /// 캐릭터 시리즈 아이디  ( 0401 )
    /// </summary>
    [JsonProperty("person_id")]
    public int personId;

    /// <summary>
    /// 캐릭터 팀 테이블 아이디 ( Default 0  )
    /// </summary>
    [JsonProperty("team_id")]
    public int teamId;

    /// <summary>
    /// 캐릭터 도감 노출 여부
    /// </summary>
    [JsonProperty("collection_visible")]
    public int collection_visible;

    /// <summary>
    /// 캐릭터 도감 번호
    /// </summary>
    [JsonProperty("no")]
    public int no;

    /// <summary>
    /// 캐릭터 식별 코드
    /// </summary>
    [JsonProperty("code")]
    public int code;

    /// <summary>
    /// 캐릭터 한글명
    /// </summary>
    [JsonProperty("name")]
    public string name;

    /// <summary>
    /// 캐릭터 한글 정보
    /// </summary>
    [JsonProperty("info")]
    public string info;

    /// <summary>
    /// 캐릭터 종류
    /// </summary>
    [JsonProperty("char_type")]
    public CharacterType char_type;

    /// <summary>
    /// 캐릭터 제한 타입
    /// </summary>
    [JsonProperty("limit_type")]
    public CharacterLimitType limitType;

    /// <summary>
    /// 캐릭터 등급
    /// </summary>
    [JsonProperty("grade")]
    public CharacterGrade grade;

    /// <summary>
    /// 캐릭터 역할 종류
    /// </summary>
    [JsonProperty("job")]
    public CharacterJob job;

    /// <summary>
    /// 캐릭터 속성
    /// </summary>
    [JsonProperty("element")]
    public CharacterElement element;

    /// <summary>
    /// 캐릭터 크기
    /// </summary>
    [JsonProperty("size")]
    public GameMeterData size;

    /// <summary>
    /// 연타 횟수
    /// </summary>
    [JsonProperty("hit_n")]
    public int multiHitNum;

    /// <summary>
    /// 연타 텀
    /// </summary>
    [JsonProperty("hit_t")]
    public float multiHitTime;

    /// <summary>
    /// Active 스킬 아이디
    /// </summary>
    [JsonProperty("skill_active")]
    public int skillActive;

    /// <summary>
    /// Ability 스킬 아이디 1
    /// </summary>
    [JsonProperty("skill_ability1")]
    public int skillAbility1;

    /// <summary>
    /// Ability 스킬 아이디 2
    /// </summary>
    [JsonProperty("skill_ability2")]
    public int skillAbility2;

    /// <summary>
    /// Ability 스킬 아이디 3
    /// </summary>
    [JsonProperty("skill_ability3")]
    public int skillAbility3;

    /// <summary>
    /// 울트미넛 스킬 아이디
    /// </summary>
    [JsonProperty("skill_ultimate")]
    public int skillUltimate;

    /// <summary>
    /// 캐릭터 출전 비용
    /// </summary>
    [JsonProperty("team_cost")]
    public int teamCost;

    /// <summary>
    /// 강화에 사용시 얻는 경험치
    /// </summary>
    [JsonProperty("mat_exp")]
    public int matarialExp;

    /// <summary>
    /// 울티미넛 사용시 획득 경험치
    /// </summary>
    [JsonProperty("ultimate_exp")]
    public int ultimateExp;

    /// <summary>
    /// 캐릭터 판매 가격
    /// </summary>
    [JsonProperty("sell_price")]
    public int sellPrice;

    /// <summary>
    /// 캐릭터 초월 레벨 테이블 아이디
    /// </summary>
    [JsonProperty("overlevel_id")]
    public int overLevelId;

    /// <summary>
    /// 진화 아이디
    /// </summary>
    [JsonProperty("evolution_id")]
    public int evolution_id;

    /// <summary>
    /// 각성 아이디
    /// </summary>
    [JsonProperty("mutation_id")]
    public int mutation_id;


    /// <summary>
    /// 최대 성장 가능 공격력
    /// </summary>
    [JsonProperty("max_boost_attack")]
    public int max_boost_attack;
    /// <summary>
    /// 최대 성장 가능 체력
    /// </summary>
    [JsonProperty("max_boost_hp")]
    public int max_boost_hp;
    /// <summary>
    /// 최대 성장 가능 사거리
    /// </summary>
    [JsonProperty("max_boost_distance")]
    public int max_boost_distance;
    /// <summary>
    /// 최대 투지 레벨
    /// </summary>
    [JsonProperty("max_luck_point")]
    public int max_luck_point;


    /// <summary>
    /// Resource 데이터 매칭 키
    /// </summary>
    [JsonProperty("res_sound")]
    public int res_sound;

    /// <summary>
    /// 성우
    /// </summary>
    [JsonProperty("cv_name")]
    public string cv_name;

    /// <summary>
    /// Backing caches for the lazy properties below; each stays null until its getter first runs.
    /// </summary>
    [JsonIgnore]
    private ExCharacterStatData _characterStat;
    [JsonIgnore]
    private ExCharacterResourceData _resourceData;
    [JsonIgnore]
    private ExCharacterSoundData _soundData;
    [JsonIgnore]
    private ExBoostStatData _boostStatData;

    /// <summary>
    /// Loaded on first use from DataManager by char_id rather than read from JSON; JsonIgnore keeps
    /// it out of serialization, so it is rebuilt after each deserialize.
    /// </summary>
    [JsonIgnore]
    public ExCharacterStatData characterStat
    {
        get
        {

            // The lookup result is cached, but a null result is not, so a character with no stat
            // row repeats the DataManager lookup on every access.
            if (_characterStat == null)
            {
                _characterStat = Singleton<DataManager>.Instance.GetStatDataByCharacterId(char_id);
            }
            return _characterStat;
        }
    }

    [JsonIgnore]
    public ExCharacterResourceData resourceData
    {
        get
        {
            if (_resourceData == null)
            {
                _resourceData = Singleton<DataManager>.Instance.GetResourceDataByCharacterId(char_id);
            }
            return _resourceData;
        }
    }

    [JsonIgnore]
    public ExCharacterSoundData soundData
    {
        get
        {
            // Sound data is fetched only when res_sound is positive; with zero or a negative key
            // this getter always returns null, so callers must handle a character without voice
            // data.
            if (_soundData == null && res_sound > 0)
            {
                _soundData = Singleton<DataManager>.Instance.GetSoundDataById(res_sound);
            }
            return _soundData;
        }
    }

    [JsonIgnore]
    public ExBoostStatData boostStatData
    {
        get
        {
            // As with the other getters, a null lookup is retried on every access; a caller
            // wanting a non-null fallback can use ExBoostStatData.defaultData.
            if (_boostStatData == null)
            {
                _boostStatData = Singleton<DataManager>.Instance.GetBoostStatDataByCharacterId(char_id);
            }
            return _boostStatData;
        }
    }
}
#endregion
#region 캐릭터 리소스 데이터
/// <summary>
/// 캐릭터 리소스 데이터
/// </summary>
[System.Serializable]
public class ExCharacterResourceData
{
    /// <summary>
    /// 캐릭터 아이디
    /// </summary>
    [JsonProperty("char_id")]
    public int char_id;

    /// <summary>
    /// 유닛 프리팹 이름
    /// </summary>
    [JsonProperty("res_prefab")]
    public string resCharacter;
    /// <summary>
    /// 유닛 이미지 이름
    /// </summary>
    [JsonProperty("res_image")]
    public string resImage;
    /// <summary>
    /// 아이콘 이름
    /// </summary>
    [JsonProperty("res_icon")]
    public string resIcon;

}
#endregion

#region 캐릭터 스탯 데이터
/// <summary>
/// 캐릭터 스탯 데이터
/// </summary>
[System.Serializable]
public class ExCharacterStatData
{
    /// <summary>
    /// 캐릭터 아이디
    /// </summary>
    [JsonProperty("char_id")]
    public int characterId;

    /// <summary>
    /// 유닛 공격력
    /// </summary>
    [JsonProperty("attack")]
    public int attack;

    /// <summary>
    /// 유닛 hp
    /// </summary>
    [JsonProperty("hp")]
    public int hp;
    /// <summary>
    /// 유닛 사거리
    /// </summary>
    [JsonProperty("distance")]
    public int distance;
    /// <summary>
    /// 유닛 이동속도
    /// </summary>
    [JsonProperty("speed")]
    public int speed;

    /// <summary>
    /// 넉백 사거리
    /// </summary>
    [JsonProperty("knockback_distance")]
    public int knockbackDistance;
    /// <summary>
    /// 넉백 속도
    /// </summary>
    [JsonProperty("knockback_speed")]
    public int knockbackSpeed;
    /// <summary>
    /// 공격 타입
    /// </summary>
    [JsonProperty("attack_type")]
    public AttackType attackType;
    /// <summary>
    /// 넉백 무시 여부
    /// </summary>
    [JsonProperty("ignore_knockback")]
    public bool ignoreKnockback;
}
#endregion

#region 성장 스탯 데이터
/// <summary>
/// 성장 스탯 데이터
/// </summary>
[System.Serializable]
public class ExBoostStatData
{
    /// <summary>
    /// 캐릭터 아이디
    /// </summary>
    [JsonProperty("char_id")]
    public int characterId;

    /// <summary>
    /// 성장 공격력
    /// </summary>
    [JsonProperty("attack")]
    public int attack;

    /// <summary>
    /// 성장 hp
    /// </summary>
    [JsonProperty("hp")]
    public int hp;
    /// <summary>
    /// 성장 사거리
    /// </summary>
    [JsonProperty("distance")]
    public int distance;


    /// <summary>
    /// JsonIgnore keeps the shared default out of any serialized boost table.
    /// </summary>
    [JsonIgnore]
    private static ExBoostStatData _defaultData;

    /// <summary>
    /// Builds the single shared all-zero instance once per type load; explicit zero assignments
    /// match the field defaults.
    /// </summary>
    static ExBoostStatData()
    {
        _defaultData = new ExBoostStatData();
        _defaultData.characterId = 0;
        _defaultData.attack = 0;
        _defaultData.hp = 0;
        _defaultData.distance = 0;
    }

    /// <summary>
    /// Shared instance, not a copy: writing to its fields changes the value seen by every caller
    /// that uses it.
    /// </summary>
    public static ExBoostStatData defaultData
    {
        get { return _defaultData; }
    }
}
#endregion

#region 몹 스탯 데이터
/// <summary>
/// 몹 스탯 데이터
/// </summary>
[System.Serializable]
public class ExMobStatData : ExCharacterStatData
{
    /// <summary>
    /// 아이디
    /// </summary>
    [JsonProperty("mob_id")]
    public int id;
    /// <summary>
    /// 오브젝트 스케일 값
    /// </summary>
    [JsonProperty("scale")]
    public float scale;
    /// <summary>
    /// 몹의 Ability 스킬 목록
    /// </summary>
    [JsonProperty("sk_abl")]
    public int[] mobAbilitySkillIdList;

    /// <summary>
    /// 몹의 Active 스킬 목록
    /// </summary>
    [JsonProperty("sk_act")]
    public int[] mobActiveSkillIdList;

    /// <summary>
    /// 몹의 Ultimate 스킬 목록
    /// </summary>
    [JsonProperty("sk_ult")]
    public int[] mobUltimateSkillIdList;

    /// <summary>
    /// 몹의 캐릭터 공격에 대한 데미지 보정 수치
    /// </summary>
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;
}
#endregion

#region
/// <summary>
/// Holds only a char_id; the rest of the character is looked up by that id.
/// </summary>
[System.Serializable]
public class ExLoadingCharacterData
{
    [JsonProperty("char_id")]
    public int char_id;
}
#endregion

#region 스테이지 정보
/// <summary>
/// Uses the same JSON keys as PrefsStageData, so either class can read the same act/chapter/stage
/// text.
/// </summary>
[System.Serializable]
public class PrefsStageData1
{
    [JsonProperty("act")]
    public int act_id;
    [JsonProperty("chapter")]
    public int chapter_id;
    [JsonProperty("stage")]
    public int stage_id;
}

[System.Serializable]
public class PrefsStageData
{
    /// <summary>
    /// Act 아이디
    /// </summary>
    [JsonProperty("act")]
    public int act_id;
    /// <summary>
    /// 챕터 아이디
    /// </summary>
    [JsonProperty("chapter")]
    public int chapter_id;
    /// <summary>
    /// 스테이지 아이디
    /// </summary>
    [JsonProperty("stage")]
    public int stage_id;
}

/// <summary>
/// Last-played stage state saved per mode, read back through Json.NET.
/// </summary>
[System.Serializable]
public class PrefsStageInfo
{
    /// <summary>
    /// Mode that was last selected; its stage, if any, is found in stage_data under the same key.
    /// </summary>
    [JsonProperty("mode_type")]
    public SingleModeType stage_mode;
    /// <summary>
    /// Holds one last-played stage per mode, keyed by the mode enum; a mode that was never played
    /// has no entry, so reads should use TryGetValue. Json.NET writes the enum keys as dictionary
    /// property names.
    /// </summary>
    [JsonProperty("mode_data")]
    public Dictionary<SingleModeType, PrefsStageData> stage_data = new Dictionary<SingleModeType, PrefsStageData>();
}
#endregion

#region 노벨 정보 기록용
/// <summary>
/// Story reading progress for the player, serialized with Json.NET.
/// </summary>
[System.Serializable]
public class PrefsNovelUserInfo
{
    [JsonProperty("version")]
    public int version;
    /// <summary>
    /// Initialized to empty so a save lacking this key still deserializes to a usable list.
    /// </summary>
    [JsonProperty("history")]
    public List<int> history = new List<int>();
    /// <summary>
    /// Keyed by an int id; initialized to empty so lookups on a fresh or older save don't meet a
    /// null dictionary.
    /// </summary>
    [JsonProperty("dic_user")]
    public Dictionary<int,PrefsNovelUserParam> dic_user = new Dictionary<int,PrefsNovelUserParam>();
}

[System.Serializable]
public class PrefsNovelUserParam
{
    /// <summary>
    /// Stored under the short JSON key "pidx"; renaming the key would drop values from existing
    /// saves.
    /// </summary>
    [JsonProperty("pidx")]
    public int pidx;
    /// <summary>
    /// JSON key is "new" because new is reserved in C#.
    /// </summary>
    [JsonProperty("new")]
    public bool is_new;
    [JsonProperty("page")]
    public int page;
}
#endregion
