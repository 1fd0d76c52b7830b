using UnityEngine;
using SocketCommon;

/// <summary>
/// Same signature as VoidHttpResult, but the two delegate types cannot be assigned to each other.
/// </summary>
public delegate void VoidAccountLogin(ApiHttpResult result);           // 로그인
public delegate void VoidHttpResult(ApiHttpResult result);           // http 결과 얻기  (void 형)
public delegate void NativeMessageDelegate(NativeMessage messageParam);

public delegate void OnClickButtonTagID(UIButtonTagID button);
public delegate void OnClickLayerButton(GNBLayerButton button);

public delegate void PopupMessage(UIPopupBase popupBase);

public enum UnitSortBy
{
	OrderBy,
	OrderByDescending,
	Ascending = OrderBy,
	ASC = OrderBy,
}

public enum UnitSortMode
{
	Level,
	HP,
	Attack,
	Speed,
	Awake,
	Acquire,
	No,
	Element,
	Grade,
	Team,
	Class,
	Mutation,
	Lucky,
    AttackType,

}

public enum UnitSortElement
{
	/// <summary>
	/// Each value is its own power of two, so filters can be OR-ed together. ALL is a separate bit
	/// (1), not the union of the others (62).
	/// </summary>
	ALL	    = 1,
	FIRE 	= 2,
	WATER   = 4,
	TREE 	= 8,
	LIGHT   = 16,
	DARK   	= 32,
}

public enum UnitSortGrade
{
	/// <summary>
	/// ALL is bit 1 here too, apart from N|R|SR|SSR (30).
	/// </summary>
	ALL   	= 1,
	N		= 2,
	R		= 4,
	SR		= 8,
	SSR		= 16,
}

public enum TeamList
{
	/// <summary>
	/// Starts at 1, so the implicit members run to ManaHaim = 10. NPC and the two species values
	/// are fixed and do not move if teams are added.
	/// </summary>
	BlackSheep = 1,
	BlackCat,
	Akaki,
	LaPlace,
	GrayDog,
	WhiteVipers,
	TeamRoid,
	KomaInu,
	KaienGuard,
	ManaHaim,

	NPC = 80,							// NPC


	HumanDimensionSpecies        = 98,
	CreatureDimensionSpecies     = 99,

}

// 단일모드
public enum SingleModeType
{
	/// <summary>
	/// No member is 0, so an unassigned SingleModeType matches no named mode.
	/// </summary>
	Standard = 1,   ///< 표준
	Special,        ///< 특수
	Senario,        ///< 시나리오
	
}



// 결과
public enum ResultState
{
	/// <summary>
	/// Ordered by outcome, from None 0 to Fantastic 3.
	/// </summary>
	None = 0,   // none
	Success,    // clear
	Great,      // + 피커비드
	Fantastic,  // ++ 피커비드 & 
}


//  프레임워크-UI
#region UI Popup
public enum UIPopupButtonType		// 버튼 종류
{
	None,			// 버튼 없음
	Ok,				// Ok 버튼
	OkCancel,		// Ok & Cancel 버튼
}

public enum UIPopupMsg
{
	Ok,
	Cancel,
	Custom,
	OK = Ok,
}

public enum UIPopupPrefab
{
	Ok,
	OkCancel,
}

public enum UIPopupTween		// 팝업의 연출 타입
{
	None,			// 연출 없음 ( 즉시 hide-show )
	Tween,			// 일반 tween 연출
}
#endregion


/// <summary>
/// 스킬 위력 속성타입(0  None, 1 HP 회복, 2 SP 회복, 3 활동 포인트 회복, 4 기력 소모)
/// </summary>
public enum SkillSecondaryEffect
{
	/// <summary>
	/// Implicit values run from NONE 0 to CP_RECOVERY 11. Inserting a member shifts every value
	/// after it.
	/// </summary>
	NONE = 0,	
	HP_RECOVERY,
	SP_RECOVERY,
	MOVE_RECOVERY,
	FAINTING,
	SILENCE,
	WOUND,
    ATTACK_UP,
    ATTACK_DOWN,
    MOVE_UP,
    MOVE_DOWN,
    CP_RECOVERY,
};

/// <summary>
/// 스킬 장판 적용 위치(0 내 자리, 1 화면 중앙 )
/// </summary>
public enum SkillFXpositionType
{
	MY_POSITION = 0,
	CENTER_POSITION,
}



public enum SceneMode
{
    Logo = 0,
    Intro,
    MainGNB,
    LoadingUI,
    Game,
    GameResult,
	Prologue,
}




public enum MobAbilitySkillType
{
    /// <summary>
    /// NONE is 0. SK_MOVE_POWER_UP takes 8003, and 8004 is unused. The element, job and team
    /// members then run from 8005 to 8010. SK_ANTI_SKILL restarts at 8020, and the members after it
    /// take 8021 to 8024.
    /// </summary>
    NONE,

    SK_ATTACK_UP    = 8001,           // 공격상승
    SK_HP_UP        = 8002,           // 체력상승
    SK_MOVE_POWER_UP,       // 기력상승

    SK_ELEMENT_ATTACK_UP    = 8005,           // 속성공격상승
    SK_ELEMENT_DEFENSE_UP,  // 속성방어상승

    SK_JOB_ATTACK_UP,                 // 직업공격상승
    SK_JOB_DEFENSE_UP,                // 직업방어상승

    SK_TEAM_ATTACK_UP,                // 팀공격상승
    SK_TEAM_DEFENSE_UP,               // 팀방어상승

    SK_ANTI_SKILL = 8020,                       // 액티브 무효 스킬
    SK_GRAVITY_FIELD,                           // 중력장 스킬
    SK_SELF_DESTRUCT,                           // 자폭 스킬
    SK_SUPER_ARMOR,                             // 몬스터 유닛 슈퍼아머 스킬
    SK_COUNTER_ATTACK,                          // 몬스터 유닛 반격 스킬

}

public enum MobActiveSkillType
{
    /// <summary>
    /// None is 0. Members after ScopeAttack count up from 6001, with MortalWound = 6007. Several
    /// members share the string "MobActiveSkillAttack", so that string does not map back to a
    /// single member.
    /// </summary>
    [StringValue("None")]
    None,

    /// < 공격
    [StringValue("MobActiveSkillAttack")]
    ScopeAttack = 6001,

    /// < 회복
    [StringValue("MobActiveSkillRecovery")]
    ScopeRecovery,

    /// < 확산 공격
    [StringValue("MobActiveSkillDiffusion")]
    Diffusion,

    /// < 공격 유닛 타겟팅
    [StringValue("MobActiveSkillAttack")]
    Tracking,

    /// < 곡선 공격
    [StringValue("MobActiveSkillAttack")]
    Wave,

	// 지뢰 설치
	[StringValue("MobActiveSkillLandMine")]
	LandMine,

	// 즉사 스킬
	[StringValue("MobActiveSkillMortalWound")]
	MortalWound,

}


/// <summary>
/// 스킬 확산 방향
/// </summary>
[System.Flags]
public enum SkillKnockbackDirectionType
{
    /// <summary>
    /// Bits 0-3 pick a fixed direction and bits 4-6 pick a reference point. Members can be combined
    /// with |.
    /// </summary>
    NONE		= 0,
    ANGLE_TOP	= 1 << 0, // 위로
    ANGLE_RIGHT	= 1 << 1, // 오른쪽으로
    ANGLE_BOTTOM = 1 << 2, // 아래로
    ANGLE_LEFT	= 1 << 3, // 왼쪽으로

    FROM_ME		= 1 << 4, // 나에게 부텀 방향을 구하여 넉백
	TO_ME		= 1 << 5, // 타겟에서 나의 방향을 구하여 넉백 (타겟이 밀려옴)

	MY_DIRECTION = 1 << 6,  // 공격 중인 유닛 방향에서

};

/// <summary>
/// 스킬 보정 예외 조건
/// </summary>
public enum SkillAdditionalAttackType
{
    NONE = 0,
    HIT_COUNT           = 1,	//맞은 갯수
    CUSION_COUNT        = 2,	//쿠션횟수
    SCOPE               = 3,	//조준선 거리
    MOVE_DISTANCE       = 4,	//이동거리
    REMAINING_MOVE_DISTANCE = 5,//잔여이동거리
    MY_MAX_HP           = 6,	//자신의 Max HP
    TARGET_MAX_HP       = 7,	//타겟의 Max HP
    MY_REDUCTION_HP     = 8,	//자신의 잃은 HP
    TARGET_REDUCTION_HP = 9,	//타겟의 잃은 HP
    MY_REMAINING_HP     = 10,	//자신의 잔여HP
    TARGET_REMAINING_HP = 11,	//타겟의 잔여HP
    MY_WEIGHT           = 12,	//자신의 중량
    TARGET_WEIGHT       = 13,	//타겟의 중량
    MY_SP               = 14,
    TARGET_SP           = 15,
};

public enum SkillScopeType
{
    NONE = 0,
    CIRCLE = 1,
    DONUT,
    RECT_VERTICAL,
    RECT_HORIZONTAL,
    CROSS,
    SALTIRE,
    SQUARE,
    DIAMOND,
    WHOLE
};

[System.Flags]
public enum SkillTargetType
{
    /// <summary>
    /// No zero member, so default(SkillTargetType) holds no target bit.
    /// </summary>
    TARGET_ME       = (1 << 0),	// 자신
    TARGET_TEAM     = (1 << 1),	// 팀
    TARGET_ENEMY    = (1 << 2),	// 적
}


////////////////////////////////////////////////////////////////////
///서버 관련
///
public enum RewardType
{
    NONE,
    CRYSTAL,
    GOLD,
    FRIENDPOINT,
    AP
};

[System.Serializable]
public enum StageEventType
{
    NONE,
    ADD_EVENT_REWARD, //스테이지 추가 보상
    UNIT_EXP_DOUBLE, // 배틀 유닛 경험치 2배
    COIN_DOUBLE,
}

// 스테이지 등급
public enum StageRank
{
    /// <summary>
    /// Better ranks have larger values, from C = 1 to S = 4.
    /// </summary>
    None = 0,
    C,
    B,
    A,
    S,
}

////////////////////////////////////////////////////////////////////


public enum ServerType
{
    LannoviaDevServer,
    LannoviaQAServer, // 데모버전
    LannoviaAWSServer, // AWS서버
    StoreTestServer, // 스토어 테스트용 
    RealServer,
    StagingServer,
    QAServer,
}


public enum TutorialEvent
{
	GNBSceneLoad = 0,
	GameSceneLoad,
	Prologue,
	TutorialSave,
}

public enum MobPattern
{
	None = 0,
	StandBy,
	SlingShot,
	Active_01,
	Active_02,
	Active_03,
	Active_04,
	UltimateMove,
	UltimateStand,
}

public enum RoomJsonDataType
{
	/// <summary>
	/// Codes are explicit and grouped in ranges, so new messages can go in gaps without changing
	/// existing codes.
	/// </summary>
	RoomJsonData_EnterLoadingScene = 1,        // 로딩씬으로 이동
	RoomJsonData_EnterGameScene = 2,           // 게임씬 이동
	RoomJsonData_LoadGameScene  = 3,           // 로드 완료
	RoomJsonData_GameReady      = 11,          // 게임 준비 완료
	RoomJsonData_GameStart      = 12,          // 게임 시작
	RoomJsonData_GameEnterComplete = 20,       // 게임 입장 신청
	RoomJsonData_GameReplay_ToHost = 21,       // 호스트에게 리플레이 데이터
	RoomJsonData_GameReplay        = 22,       // 리플레이 데이터
	RoomJsonData_GameAttackEndData = 23,       // 유닛 공격 종료 후 결과 값 전송 

	RoomJsonData_GameNoAction   = 110,          // 유저 행동 동기화
	RoomJsonData_GameSkipTurn   = 111,          // 유저 턴 스킵
	RoomJsonData_GameUnitToucheArrow = 112,     // 유저 조준 화살표 동기화
	RoomJsonData_GameUnitUltimate    = 113,     // 유저 유닛 궁극기
	
	RoomJsonData_GameShootingMobUnit = 121,     // 몹유닛 발사 명령
	RoomJsonData_GameUseMobActiveSkill = 125,   // 액티브 스킬 발동
	
	RoomJsonData_GameCheckCompleteTurn = 150,		// 유저 턴 확인 체크
    RoomJsonData_GameNetworkUserStatus = 151,      // 유저 네트워크 접속 상태
    
    RoomJsonData_GamePause = 190,               // 일시 정지
    RoomJsonData_GameResume = 191,              // 계속하기
    
    RoomJsonData_EmojiMessage = 400,            // 이모지 메시지
    RoomJsonData_GameEnd = 500,                 // 게임 종료
    RoomJsonData_GameRevive = 501,                 // 게임 부활
    
    RoomJsonData_GameTest = 999,
}

/// <summary>
/// Byte-backed, so values must stay within 0-255.
/// </summary>
public enum PlatformType : byte
{
	account_none = 0  // 플랫폼 없음
}

/// <summary>
/// Byte-backed, so values must stay within 0-255.
/// </summary>
public enum PushPlatformType : byte
{
	push_none	= 0,	// 푸시사용 안함
	push_apple	= 1,	// APNS 사용
	push_google	= 2,	// GCM 사용
}

public enum NativeMessageType
{
	connect					= 0,        // a message not in the type|param1|param2|data form
	PushToken				= 100,      // pushToken
	GoogleAcountSign		= 110,      // google 계정연동
	GoogleAchievement		= 111,      // google achievement

	InAppPurchase			= 1000,     // 인앱 결제
	InviteEmail             = 1100,     // 초대 이메일
	InvitePhoneNumber       = 1200,     // 초대 문자
	LayerBackAction			= 2000,     // 레이어뒤로가기
}

public enum NovelType
{
	None    = 0,
	Show    = 1,
	Preparing = 2,
}
