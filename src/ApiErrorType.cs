/// <summary>
/// Result codes returned by the server; the values must match what the server sends, so do not
/// renumber them.
/// </summary>
public class ApiErrorType
{
    /// <summary>
    /// Tag used to find the error popup.
    /// </summary>
    public const string ApiErrorPopupTag = "ApiErrorPopupTag";

    /// <summary>
    /// 0 is the only success code.
    /// </summary>
    public const int OK = 0;
    /// <summary>
    /// Means the client must be updated before it can continue.
    /// </summary>
    public const int CHECK_SYSTEM = 9000; /// 클라 업데이트 필요

    /// <summary>
    /// 6xx codes are generic data and request failures.
    /// </summary>
    public const int ExistsData = 601;              // 이미 존재하는 데이터임 insert/update시에 발생
    public const int NotExistsData = 602;           // 존재하지 않는 데이터임	select/update/delete시에 발생
    public const int OverflowData = 603;            // 소지 한도 초과
    public const int NotEnoughData = 604;           // 필요한 재료가 부족함
    public const int NotExistsEssentialData = 605;  // 필수 불가결한 데이터가 존재하지 않음.- Base테이블 데이터가 없는 것 
    public const int WrongData = 606;               // 올바르지 않은 정보임
    public const int ImpossibleRequest = 607;       // 요청 불가함
    public const int AlreadyRequest = 608;          // 동일한 요청을 한번 더함
    public const int WrongRequest = 609;            // 잘못된 요청

    /// <summary>
    /// 1xxx codes are account, friend, currency and item failures; gaps such as 1005, 1006 and 1012
    /// have no constant.
    /// </summary>
    public const int SameEmail = 1001;              // 이미 존재하는 이메일입니다.
    public const int SameNickName = 1002;           // 이미 존재하는 닉네임입니다.
    public const int SamePlatformID = 1003;         // 이미 존재하는 플랫폼ID 입니다.
    public const int NotExistsEmail = 1004;         // 존재하지 않는 이메일입니다.
    public const int NotExistsPlatformID = 1007;    // 존재하지 않는 플랫폼ID 입니다.
    public const int ModifyUserInfo = 1008;         // 변경하고자 하는 정보가 기존 정보와 동일
    public const int FailLogon = 1009;              // 로그온 실패
    public const int FailLogout = 1010;             // 로그아웃 실패    
    public const int NotExistsDeviceID = 1011;      // 존재하지 않는 디바이스ID 입니다.
    public const int AlreadyExistsDeviceID = 1013;  // 이미 존재하는 디바이스ID 입니다.	
    public const int AlreadyYourFriend = 1014;      // 이미 본인의 친구인 유저
    public const int NotExistsGame = 1051;          // 게임정보가 없음 
    public const int NotExistsPushPlatform = 1052;  // 푸시머시지 플렛폼정보가 테이블에 없음.
    public const int NotExistsLanguage = 1053;      // 언어코드 정보가 테이블에 없음
    public const int NotEnoughCash = 1054;			// 캐쉬가 부족해서 진행할 수 없는 상태
    public const int NotEnoughGameMoney = 1055;     // 골드가 부족해서 진행할 수 없는 상태
    public const int NotEnoughBattleCost = 1056;    // 전투코스트(스테미나)가 부족해서 진행할 수 없는 상태
    public const int NotExistsCharacter = 1057;     // 존재하지 않는 캐릭터ID	
    public const int NotExistsFriend = 1058;        // 친구가 존재하지 않습니다.
    public const int CannotInviteFriend = 1059;     // 친구를 초대할 수 없습니다. 이미 요청 중이거나, 등록 된 상태
    public const int OverflowInviteFriendPerDaily = 1060; // 일일 친구 초대 횟수 제한
    public const int NotEnoughFeather = 1061;       // 친구 포인트가 부족합니다.
    public const int DayAdmissionExceed = 1062;     // 일일 자원 입장 초과
    public const int NotRewardTime = 1063;          // 리워드 시간이 아닌경우
    public const int WrongItemData = 1064;          // 잘못 된 아이템일 경우
    public const int AlreadyFullOfItem = 1065;      // 소환할 수 있는 유닛 숫자 초과
	
    /// <summary>
    /// 2xxx codes are unit enchant, awake and sell failures.
    /// </summary>
    public const int NotExistsEnchantBaseUnit = 2001; // 연성베이스유닛이 존재하지 않는경우
    public const int CannotEnchantUnit = 2002;      // 연성이 불가능
    public const int NotExistsFoodUnit = 2003;      // 연성재료로 선택한 유닛이 없음
    public const int CannotAwakeUnit = 2004;        // 승급 불가능
    public const int CannotSellUnit = 2005;         // 판매 불가능

    /// <summary>
    /// 9xxx codes are server-side failures; 9999 covers anything not listed.
    /// </summary>
    public const int ParamNotValidError = 9001;     // 인자 에러!!!
    public const int DBError = 9002;                // DATABASE 오류
    public const int NotFoundKey = 9003;            // 이건 또 무슨에러!!!
    public const int UnknownError = 9999;           // 알수없는 에러
}
