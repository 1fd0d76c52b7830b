using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using VELRALIX.Game;
using System.Linq.Expressions;

public partial class GameManager : StateMachineBase
{
  public GameData data = new GameData();

  #region Event variables

  [SerializeField]
  private Unit attackUnit;

  [SerializeField]
  private Unit activeUnit;

  [SerializeField]
  private Unit nextUnit;

  #endregion

  #region for Prefab Assets

  private DataManager _cachedDataManager;
  private FGSoundManager _cachedSoundManager;
  private GameSocketManager _cachedGameSocketManager;
  private Camera _cachedMainCamera;

  private UIRoot _cachedUIRoot;
  private GameObject _cachedUIDefault;
  private GameObject _cachedUITopPanel;
  private GameObject _cachedUIBottomPanel;

  #endregion

  public Vector3 movedAreaDistance;

  private GameSaveData saveData;

  private long _hostUserOid;
  private long _myUserOid;

  public List<NetworkUser> networkUserList = new List<NetworkUser>();
  public List<NetworkUser> connectedNetworkUserList = new List<NetworkUser>();
  public List<NetworkUser> disconnectedNetworkUserList = new List<NetworkUser>();
  public List<NetworkUser> newDisconnectedNetworkUserList = new List<NetworkUser>();
  public List<NetworkUser> checkNetworkUserList = new List<NetworkUser>();

  private static bool applicationIsQuitting = false;

  private static GameManager instance;

  /// <summary>
  /// The GameManager of the Game scene: null outside it and once the application is quitting.
  /// </summary>
  public static GameManager Instance
  {
    get
    {
      if (applicationIsQuitting)
      {
        return null;
      }

      if (instance == null)
      {
        instance = FindObjectOfType<GameManager>();
      }

      return instance;
    }
  }

  void OnApplicationQuit()
  {
    applicationIsQuitting = true;
  }

  public GameManagerUIData uiData;
  public GameObject fenceGameObject;
  public Animator fenceAnimator;
  public UIUltimateSkillWindow uiUltimateSkillWindow;
  public UIPopupUnitDetail uiPopupUnitDetail;
  public UIEmojiControl uiEmojiControl;

  private GameObject fullRectBlack;

  public Dictionary<string, GameObject> goDic = new Dictionary<string, GameObject>();

  private Unit AttackUnit
  {
    get
    {
      return attackUnit;
    }
    set
    {
      attackUnit = value;
    }
  }

  public Unit ActiveUnit
  {
    get
    {
      return activeUnit;
    }
    set
    {
      activeUnit = value;
    }
  }

  private Unit NextUnit
  {
    get
    {
      return nextUnit;
    }
    set
    {
      nextUnit = value;
    }
  }

  /// <summary>
  /// Returns the user unit with the highest total accumulated damage, or null if there are no user
  /// units.
  /// </summary>
  public Unit GetMVPUnit()
  {
    List<Unit> unitList = EntityManager.UserUnitList;
    var orderedUnitList = unitList.OrderByDescending(u => u.feedbackData.TotalAccumulatedDamage);
    return orderedUnitList.FirstOrDefault();
  }

  void ToSaveData()
  {
    // Progress is saved only in single play outside the tutorial. In every other case this returns
    // without writing anything.
    if (IsSinglePlay == false)
      return;

    if (CachedDataManager.IsTutorialMode)
      return;

    List<Unit> userUnitList = EntityManager.UserUnitList;
    List<Unit> mobUnitList = EntityManager.MobUnitList;
    List<GameItem> gameItemList = EntityManager.GameItemList;
    List<SkillObject> gameShapeList = EntityManager.SkillObjectList;

    GameSaveData gsd = new GameSaveData();

    gsd.loaded = true;
    // loadedCode ties the save to this player by XOR-ing the game data index with the user oid.
    gsd.loadedCode = data.gameDataIndex ^ MyUserOid;
    gsd.userOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
    gsd.version = "1.0.4";
    gsd.saveVersion = "1.0.0";
    gsd.currentRound = data.currentRound;
    gsd.finalRound = data.finalRound;
    gsd.selectedStageId = data.stageData.id;
    gsd.currentTurn = data.currentTurn;
    gsd.currentTurnInRound = data.currentTurnInRound;
    gsd.userHP = Unit.UserHP;
    gsd.userMaxHP = Unit.UserMaxHP;
    gsd.currentTurnIndex = ActiveUnit.orderNo;
    gsd.currentTurnUnit = ActiveUnit.Uid;
    gsd.nextTurnIndex = NextUnit.orderNo;
    gsd.nextTurnUnit = NextUnit.Uid;
    gsd.GameDataIndex = data.gameDataIndex;
    gsd.gameDataList = data.gameDataList;
    gsd.lootDataList = data.lootDataList;
    gsd.lootGameItemDataList = data.lootGameItemDataList;

    // The unit at index 3, the fourth slot, is saved as the helper, so this expects at least four
    // user units.
    ApiUserFriend userHelper = CachedDataManager.GetUserHelper(userUnitList[3].UserOid);

    gsd.helper = new UserSaveData(userHelper);

    gsd.SaveUserUnitData(userUnitList);
    gsd.SaveMobUnitData(mobUnitList);
    gsd.SaveGameItemData(gameItemList);
    gsd.SaveGameShapeDataList(gameShapeList);
    gsd.gameItemSpawnTurn = data.gameItemSpawnTurn;
    GameSave.Save(gsd);
  }

  GameTurnType previousTurnType;

  GameTurnType currentTurnType;

  GameTurnType nextTurnType;

  GameExitType exitType;

  /// <summary>
  /// Setting the turn type keeps the one before it as PreviousTurnType.
  /// </summary>
  public GameTurnType CurrentTurnType
  {
    get
    {
      return currentTurnType;
    }
    set
    {
      previousTurnType = currentTurnType;
      currentTurnType = value;
    }
  }

  public GameTurnType PreviousTurnType
  {
    get
    {
      return previousTurnType;
    }
  }

  public bool IsUserTurn
  {
    get
    {
      return currentTurnType == GameTurnType.TurnTypeUser;
    }
  }

  // Another version's turn and exit types; GameManager.Collisions.cs holds the ones the code uses.
#if GAME_TYPES_OTHER_VERSION
  public enum GameTurnType
  {
    UserTurnStartTag = 0,
    UserInputWaitingState,
    AttackState,
    SkillAnimationState,
    AttackResultState,
    ExchangeState,
    UserTurnEndState,

    MobTurnStartState,
    MobBattlePreReadyState,
    MobBattleReadyState,
    MobBattleState,
    MobTurnEndState,

    UserTurnEndTag,
    GameOverState,
    GameClearState,
    NextRoundState,
    ClimaxState,
    WatingState,
    ReplayState,
    SkillCutInState
  }

  public enum GameExitType
  {
    Suspend = 0,
    GameExit,
    GameOver,
    GameClear
  }
#endif

  void AddEventListener()
  {
    GameEventManager.AddListener("BaseEventPause", PauseDelegate);
    GameEventManager.AddListener("BaseEventResume", ResumeDelegate);

    GameEventManager.AddListener("GameEventSetUserHP", SetUserHPDelegate);
    GameEventManager.AddListener("GameEventSetUserMaxHP", SetUserMaxHPDelegate);
    GameEventManager.AddListener("GameEventSetBossHP", SetBossHPDelegate);
    GameEventManager.AddListener("GameEventSetBossMaxHP", SetBossMaxHPDelegate);

    GameEventManager.AddListener("GameEventHit", HitDelegate);
    GameEventManager.AddListener("GameEventUnitDead", UnitDeadDelegate);

    GameEventManager.AddListener("GameEventSPChanged", SPChangedpDelegate);
    GameEventManager.AddListener("GameEventTeamSPUp", TeamSpUpDelegate);
  }

  /// <summary>
  /// This removes every listener registered by this object in one call.
  /// </summary>
  void RemoveEventListener()
  {
    GameEventManager.RemoveListener(this);
  }

  #region Define GameEvent

  public IEnumerator PauseDelegate(BaseEvent e)
  {
    Singleton<TimeManager>.Instance.TimePause();

    yield return null;
  }

  public IEnumerator ResumeDelegate(BaseEvent e)
  {
    Singleton<TimeManager>.Instance.TimeResume();

    yield return null;
  }

  public IEnumerator SetUserHPDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    uiData.uiUserHp.SetHp(ge.intParameter);

    yield return null;
  }

  public IEnumerator SetUserMaxHPDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    uiData.uiUserHp.SetMaxHp(ge.intParameter);

    yield return null;
  }

  public IEnumerator SetBossHPDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    int hp = ge.intParameter;

    uiData.uiBossHp.SetHp(ge.intParameter);

    // The slow-motion finish runs only once per clear. excuteSlowAction guards against repeated
    // zero-HP events.
    if (hp <= 0 && IsGameClear())
    {
      UIMenuButtonSetEnable(false);

      if (excuteSlowAction == false)
      {
        excuteSlowAction = true;

        Singleton<TimeManager>.Instance.StartTimeScaleAnimation();

        HideBossHP();

        Unit bossMobUnit = EntityManager.GetBossMobUnit();

        if (bossMobUnit != null)
        {
          bossMobUnit.PlaySound(Unit.UnitSoundEffectType.Defeat);
        }
      }
    }

    yield return null;
  }

  public IEnumerator SetBossMaxHPDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    uiData.uiBossHp.SetMaxHp(ge.intParameter);

    yield return null;
  }

  public IEnumerator HitDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    if (ge != null)
    {
      if (ge.eventName == "GameEventHit")
      {
        AttackUnit.feedbackData.RecordHitCount(1, ge.boolParameter);
        AttackUnit.feedbackData.RecordDamage(ge.intParameter);

        // The combo counter is shown only on the user's turn. Hits during the mob turn are still
        // recorded.
        if (IsUserTurn)
        {
          uiData.cachedUIHitCombo.SetHitCount(AttackUnit.feedbackData.AccumulatedHitCount);
        }
      }
    }

    yield return null;
  }

  /// <summary>
  /// A mob death credits the current AttackUnit with a multi-kill and adds the EnemyKill skill
  /// points from the game settings.
  /// </summary>
  public IEnumerator UnitDeadDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    if (ge != null)
    {
      Unit unit = ge.targetUnit;

      if (unit.IsMob)
      {
        AttackUnit.feedbackData.RecordMultiKill(1);

        AttackUnit.SetData(
          "IB_SP",
          AttackUnit.GetData("IB_SP") +
          DataManager.Instance.GetGameSettings().skillPointSettings.EnemyKill
        );
      }
    }

    yield return null;
  }

  public IEnumerator SPChangedpDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    if (ge != null)
    {
      SetUserSP(ge.targetUnit, ge.targetUnit.GetData("IB_SP"));
    }

    yield return null;
  }

  public IEnumerator TeamSpUpDelegate(BaseEvent e)
  {
    GameEvent ge = e as GameEvent;

    if (ge != null)
    {
      int spUpValue = e.intParameter;

      StartCoroutine(UserTeamSpUp(spUpValue));
    }

    yield return null;
  }

  #endregion

  #region for Prefab Assets

  public DataManager CachedDataManager
  {
    get
    {
      if (_cachedDataManager == null)
      {
        _cachedDataManager = Singleton<DataManager>.Instance;
      }

      return _cachedDataManager;
    }
  }

  public FGSoundManager CachedSoundManager
  {
    get
    {
      if (_cachedSoundManager == null)
      {
        _cachedSoundManager = Singleton<FGSoundManager>.Instance;
      }

      return _cachedSoundManager;
    }
  }

  public GameSocketManager CachedGameSocketManager
  {
    get
    {
      if (_cachedGameSocketManager == null)
      {
        _cachedGameSocketManager = Singleton<GameSocketManager>.Instance;
      }

      return _cachedGameSocketManager;
    }
  }

  public Camera CachedMainCamera
  {
    get
    {
      if (_cachedMainCamera == null)
      {
        _cachedMainCamera = Camera.main;
      }

      return _cachedMainCamera;
    }
  }

  UIRoot CachedUIRoot
  {
    get
    {
      if (_cachedUIRoot == null)
      {
        _cachedUIRoot = UIRoot.list[0];
      }

      return _cachedUIRoot;
    }
  }

  GameObject CachedUIDefault
  {
    get
    {
      if (_cachedUIDefault == null)
      {
        _cachedUIDefault = CachedUIRoot.gameObject.FindChildGameObject("UI Default");
      }

      return _cachedUIDefault;
    }
  }

  GameObject CachedUITopPanel
  {
    get
    {
      if (_cachedUITopPanel == null)
      {
        _cachedUITopPanel = CachedUIRoot.gameObject.FindChildGameObject("UI Top Panel");
      }

      return _cachedUITopPanel;
    }
  }

  GameObject CachedUIBottomPanel
  {
    get
    {
      if (_cachedUIBottomPanel == null)
      {
        _cachedUIBottomPanel = CachedUIRoot.gameObject.FindChildGameObject("UI Bottom Panel");
      }
      return _cachedUIBottomPanel;
    }
  }

  #endregion

  /// <summary>
  /// The steps are started as separate coroutines in this order. Each yields only once at the end,
  /// so each one runs up to its single yield in the order started. Saved data must reach
  /// DataManager before MakeGameStageDataList reads it.
  /// </summary>
  IEnumerator InitializeData()
  {
    StartCoroutine(LoadDataFromSaveFile());
    StartCoroutine(MakeNetworkUserList());

    StartCoroutine(MakeGameStageDataList());

    StartCoroutine(MakeGameItemDataList());
    StartCoroutine(MakeLootGameItemDataList());

    yield return null;
  }

  public GameSettings gameSettings;

  public bool excuteSlowAction = false;

  bool stiffenAction;

  public bool completeEnterUser;

  public bool IsBossRound = false;

  public bool playedClimaxUI;

  public GameTouchArrow touchArrow;

  public GameSkillArea gameSkillArea;

  [SerializeField]
  bool isTouchUI = false;

  public Wall[] walls;

  public float skillDelay1 = 0.5f;

  public float skillDelay2 = 0.3f;

  #region multi

  public bool IsSinglePlay = false;

  public bool IsMultiPlay = false;

  public bool IsHost = false;

  public bool IsGuest = false;

  public bool skipMyTurn = false;

  public bool checkMyTurnElapsedTime = false;

  public float myTurnElapsedTime = 0f;

  /// <summary>
  /// True when the player chose to resume the saved battle (GameSave.SaveGameMode). A save written
  /// before the battle began holds nothing to resume, and LoadDataFromSaveFile then turns this off.
  /// </summary>
  public bool IsLoadFromSaveFile { get; set; } = GameSave.SaveGameMode;

  /// <summary>
  /// A save whose loaded flag is false is treated as no save, and the game falls back to a fresh
  /// start. Otherwise DataManager and the round and turn counters are restored from it.
  /// </summary>
  IEnumerator LoadDataFromSaveFile()
  {
    if (IsLoadFromSaveFile)
    {
      GameSave.ResultLoad result = GameSave.Load(out saveData);

      if (saveData.loaded == false)
      {
        saveData.loaded = true;

        IsLoadFromSaveFile = false;
      }
      else
      {
        CachedDataManager.GameDataIndex = saveData.GameDataIndex;
        CachedDataManager.SelectedStageId = saveData.selectedStageId;
        CachedDataManager.GameDataList = saveData.gameDataList;
        CachedDataManager.LootDataList = saveData.lootDataList;
        CachedDataManager.LootGameItemDataList = saveData.lootGameItemDataList;

        data.gameItemSpawnTurn = saveData.gameItemSpawnTurn;

        data.currentRound = saveData.currentRound;
        data.finalRound = saveData.finalRound;
        data.currentTurn = saveData.currentTurn;
        data.currentTurnInRound = saveData.currentTurnInRound;
      }
    }

    yield return null;
  }

  public ApiFeedback feedback = new ApiFeedback();

  public RoomJsonReplay replay = new RoomJsonReplay();

  public RoomJsonAttackEndData attackEndData;

  public List<FGCollision> collisionList = new List<FGCollision>();

  public bool skip = false;

  public float waitTimeInWatingState = 0f;

  public bool ultimateSkillMode = false;

  public bool updateMove = false;

  public int tick = 0;

  public bool replayMode = false;

  public bool sendReplay = false;

  IEnumerator MakeGameStageDataList()
  {
    data.gameDataIndex = CachedDataManager.GameDataIndex;
    data.stageData = CachedDataManager.GetStageDataById(CachedDataManager.SelectedStageId);
    data.gameDataList = CachedDataManager.GameDataList;
    data.lootDataList = CachedDataManager.LootDataList;
    data.lootGameItemDataList = CachedDataManager.LootGameItemDataList;

    // Counters are reset only on a fresh start. When loading, LoadDataFromSaveFile has already set
    // them. gameItemSpawnTurn -1 means no item spawn has happened yet.
    if (IsLoadFromSaveFile == false)
    {
      data.currentRound = 1;
      data.finalRound = data.gameDataList.Count;
      data.currentTurn = 0;
      data.currentTurnInRound = 0;
      data.gameItemSpawnTurn = -1;
    }

    yield return null;
  }

  IEnumerator MakeGameItemDataList()
  {
    int rows = gameSettings.gameItemSpawnSettings.rows;
    int columns = gameSettings.gameItemSpawnSettings.columns;

    List<Vector2> spawnPositionList = new List<Vector2>();

    // The spawn grid spans 6.2 x 7.0 world units centred on the origin, with each point in the
    // middle of its cell. For example, with 4 columns xUnit is 1.55 and x runs -2.325, -0.775,
    // 0.775, 2.325.
    float xUnit = 6.2f / columns;
    float yUnit = 7.0f / rows;
    float startX = -3.1f + (xUnit * 0.5f);
    float startY = -3.5f + (yUnit * 0.5f);

    for (int i = 0; i < rows; ++i)
    {
      for (int j = 0; j < columns; ++j)
      {
        Vector2 position = new Vector2(startX + j * xUnit, startY + i * yUnit);

        spawnPositionList.Add(position);
      }
    }

    data.spawnPositionList = spawnPositionList;

    RandomSelect<GameItemData> randomSelectGameItemData = data.randomSelectGameItemData;
    List<GameItemInfoData> gameItemInfoDataList = CachedDataManager.GetGameItemInfoDataListById(data.stageData.gameItemInfoId);

    for (int i = 0; i < gameItemInfoDataList.Count; ++i)
    {
      randomSelectGameItemData.Add(gameItemInfoDataList[i].prob, CachedDataManager.GetGameItemDataById(gameItemInfoDataList[i].itemId));
    }

    yield return null;
  }

  /// <summary>
  /// Loot items are rolled once per run, one per non-zero mob slot in each round, and stored on
  /// DataManager. A list that is already present, from a save or DataManager, is kept as is. A
  /// failed roll stores id 0.
  /// </summary>
  IEnumerator MakeLootGameItemDataList()
  {
    if (data.lootGameItemDataList == null)
    {
      data.lootGameItemDataList = new List<List<int>>();

      for (int i = 0; i < data.finalRound; ++i)
      {
        data.lootGameItemDataList.Add(new List<int>());

        ExMobEntry mobEntry = GetMobEntry(i + 1);

        for (int j = 0; j < mobEntry.mobIdList.Length; ++j)
        {
          if (mobEntry.mobIdList[j] != 0)
          {
            GameItemData itemData = data.randomSelectGameItemData.GetItem();
            int id = itemData != null ? itemData.id : 0;

            data.lootGameItemDataList[i].Add(id);
          }
        }
      }

      CachedDataManager.LootGameItemDataList = data.lootGameItemDataList;
    }

    yield return null;
  }

  /// <summary>
  /// Rounds are 1-based. round 0 passes the guard but indexes -1, so callers pass round 1 or
  /// higher.
  /// </summary>
  private ExRoundData GetRoundData(int round)
  {
    if (round < 0 || round > data.finalRound)
    {
      return null;
    }

    return data.gameDataList[round - 1].roundData;
  }

  public bool IsFirstRound
  {
    get
    {
      return data.currentRound == 1;
    }
  }

  public bool IsFinalRound
  {
    get
    {
      return data.currentRound == data.finalRound;
    }
  }

  private ExMobEntry GetMobEntry(int round)
  {
    if (round < 0 || round > data.finalRound)
    {
      return null;
    }

    return data.gameDataList[round - 1].mobEntryData;
  }

  private ExPosition GetPositionData(int round)
  {
    if (round < 0 || round > data.finalRound)
    {
      return null;
    }

    return data.gameDataList[round - 1].positionData;
  }

  /// <summary>
  /// Both round and mobOrderNo are 1-based. This returns null when no loot list exists, when it is
  /// shorter than the round, or when the order number is out of range.
  /// </summary>
  private ApiLootData GetLootData(int round, int mobOrderNo)
  {
    if (round < 0 || round > data.finalRound)
    {
      return null;
    }

    if (data.lootDataList == null)
    {
      return null;
    }

    if (data.lootDataList.Count < round)
    {
      return null;
    }

    List<ApiLootData> lootDataList = data.lootDataList[round - 1];

    if (mobOrderNo < 1 || mobOrderNo > lootDataList.Count)
    {
      return null;
    }

    return lootDataList[mobOrderNo - 1];
  }

  /// <summary>
  /// Rank thresholds are relative to the stage's sRankClearTurn: below it is S, the next 4 turns
  /// are A, the next 4 are B, and the rest is C. For example, with sRankClearTurn 10, turns 0-9
  /// give S, 10-13 give A, 14-17 give B, and 18 onward give C.
  /// </summary>
  private StageRank GetCurrentStageRank()
  {
    if (data.currentTurn < data.stageData.sRankClearTurn)
    {
      return StageRank.S;
    }
    else if (data.currentTurn < data.stageData.sRankClearTurn + 4)
    {
      return StageRank.A;
    }
    else if (data.currentTurn < data.stageData.sRankClearTurn + 8)
    {
      return StageRank.B;
    }
    else
    {
      return StageRank.C;
    }
  }

  /// <summary>
  /// Returns how many turns remain before the rank drops one step. For C it is 0 because there is
  /// no lower rank. For example, with sRankClearTurn 10 and currentTurn 12 the rank is A, so this
  /// returns 10 + 4 - 12 = 2.
  /// </summary>
  private int GetCurrnetStageCount()
  {
    StageRank sr = GetCurrentStageRank();

    if (sr == StageRank.S)
    {
      return (data.stageData.sRankClearTurn - data.currentTurn);
    }
    else if (sr == StageRank.A)
    {
      return (data.stageData.sRankClearTurn + 4 - data.currentTurn);
    }
    else if (sr == StageRank.B)
    {
      return (data.stageData.sRankClearTurn + 8 - data.currentTurn);
    }
    else
    {
      return 0;
    }
  }

  #endregion

  IEnumerator MakeUser()
  {
    BattleTeam battleTeam = CachedDataManager.GetBattleTeam();

    if (IsLoadFromSaveFile)
    {
      for (int i = 0; i < saveData.userUnitDataList.Count; ++i)
      {
        UnitSaveData usd = saveData.userUnitDataList[i];
        ApiUserUnit userUnit = new ApiUserUnit(usd);
        UserCharacter uc = new UserCharacter(userUnit);

        StartCoroutine(
          EntityManager.CreateUserUnit(
            uc, i + 1,
            (u) =>
            {
              u.SetData("IB_SP", usd.sp);
              u.feedbackData = usd.feedback;
              EntityManager.AddActiveUnit(u);
            }
          )
        );
      }
    }
    else
    {
      List<UserCharacter> userCharacterList = battleTeam.ToUserCharacterList();

      for (int i = 0; i < userCharacterList.Count; ++i)
      {
        UserCharacter userCharacter = userCharacterList[i];

        if (userCharacter != null)
        {
          StartCoroutine(
            EntityManager.CreateUserUnit(userCharacter, i + 1, (u) =>
            {
              EntityManager.AddActiveUnit(u);
            })
          );
        }
      }
    }

    // The UI status binding assumes exactly four user units exist at this point.
    // EntityManager.UserUnitList[i] would throw if fewer were created.
    for (int i = 0; i < 4; ++i)
    {
      Unit unit = EntityManager.UserUnitList[i];
      UIUserStatus info;

      if (GetUIUserStatus(i, out info))
      {
        unit.User.SetUIUserStatus(info);
      }
    }

    Unit firstUnit = EntityManager.FisrtUnit;

    ExEmblemData exEmblemdata = DataManager.Instance.GetEmblemDataByTeamId(firstUnit.TeamId, firstUnit.Grade);

    firstUnit.CreateEmblemSkill(exEmblemdata);

    // Team HP is pooled. The maximum is the sum of every user unit's HPMax, and current HP starts
    // full unless a save overrides it below.
    Unit.UserMaxHP = 0;

    for (int i = 0; i < EntityManager.UserUnitList.Count; ++i)
    {
      Unit.UserMaxHP += EntityManager.UserUnitList[i].HPMax;
    }

    Unit.UserHP = Unit.UserMaxHP;

    // currentUnit starts at the last unit, so the first pass links last -> first. The user units
    // then form a closed ring through NextUnit.
    Unit prevUnit = null;
    Unit currentUnit = EntityManager.UserUnitList[EntityManager.UserUnitList.Count - 1];

    for (int i = 0; i < EntityManager.UserUnitList.Count; ++i)
    {
      prevUnit = currentUnit;
      currentUnit = EntityManager.UserUnitList[i];

      if (prevUnit != null)
      {
        prevUnit.NextUnit = currentUnit;
      }
    }

    ActiveUnit = EntityManager.UserUnitList[0];
    NextUnit = EntityManager.UserUnitList[0];

    // This runs after the defaults above, so a loaded save replaces the full HP and the first-unit
    // turn with the saved values.
    if (IsLoadFromSaveFile)
    {
      Unit.UserHP = saveData.userHP;
      ActiveUnit = EntityManager.GetUnitByUid(saveData.currentTurnUnit);
      NextUnit = EntityManager.GetUnitByUid(saveData.nextTurnUnit);
    }

    yield return null;
  }

  IEnumerator MakeMobs()
  {
    ExMobEntry mobEntry = GetMobEntry(data.currentRound);
    int currentRound = data.currentRound;

    // count only advances inside the creation callback, so zero entries in mobIdList do not use up
    // an orderNo. The orderNo passed in is the value of count when the loop reaches that entry.
    for (int i = 0, count = 0; i < mobEntry.mobIdList.Length; ++i)
    {
      int mobId = mobEntry.mobIdList[i];
      int mobPatternId = mobEntry.patternIdList[i];

      if (mobId != 0)
      {
        ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
        ExCharacterData exportCharacter = CachedDataManager.GetExportCharacter(mobStatData.characterId);

        StartCoroutine(
          EntityManager.CreateMobUnit(exportCharacter, mobStatData, count + 1, (u) =>
          {
            // The Uid encodes the round and the spawn order. For example, round 3 and the second
            // mob give 3*10000 + 1000 + 2 = 31002. count is captured by the lambda and bumped on
            // each callback, so the numbering follows callback order, not the index in mobIdList.
            u.Uid = currentRound * 10000 + 1000 + count + 1;
            u.LookAtDirection = new Vector3(1.0f, -1.0f, 0.0f);
            u.SetHP(u.HPMax);

            ExPattern pattern = CachedDataManager.GetExportPattern(mobPatternId);

            u.Mob.SetPattern(pattern.pattern);

            ApiLootData lootData = GetLootData(data.currentRound, u.orderNo);
            u.SetLootData(lootData);

            count++;
          })
        );
      }
    }

    List<Unit> mobUnitList = EntityManager.MobUnitList;

    int bossNo = mobEntry.bossNo;

    // bossNo is 1-based. If it points past the mobs actually created, the last mob becomes the
    // boss. A bossNo of 0 or less means no boss this round.
    if (bossNo > 0)
    {
      IsBossRound = true;

      int bossUnitIndex = 0;

      if (mobUnitList.Count >= bossNo)
      {
        bossUnitIndex = bossNo - 1;
      }
      else
      {
        bossUnitIndex = mobUnitList.Count - 1;
      }

      Unit bossUnit = mobUnitList[bossUnitIndex];

      bossUnit.Mob.Boss = true;
      bossUnit.ShowFXBossArea();
    }
    else
    {
      IsBossRound = false;
    }

    if (IsLoadFromSaveFile)
    {
      int aliveUnitCount = 0;

      for (int i = 0; i < mobUnitList.Count; ++i)
      {
        Unit unit = mobUnitList[i];

        UnitSaveData usd = saveData.mobUnitDataList[i];

        List<GameBuffSaveData> buffList = usd.buffList;

        unit.DefulatCenterPosition = usd.position;
        unit.CenterPosition = unit.DefulatCenterPosition;
        unit.Alive = usd.alive;

        if (unit.IsAlive == true)
        {
          unit.DefulatCenterPosition = usd.position;
          // Living mobs keep their saved spot as the default position but start off-field at (-10,
          // -10), so the entry movement can bring them in from there.
          unit.CenterPosition = new Vector3(-10f, -10f);

          unit.SetHP(usd.hp);

          unit.Mob.EnableMobUltimateSkill = usd.enableMobUltimateSkill;
          unit.Mob.EnableMobActiveSkill = usd.enableMobActiveSkill;

          unit.Mob.CurrentPaturnList = usd.currentPatternList;

          aliveUnitCount++;

          // At most 5 living mobs are active on the field at once. Any others wait in stand-by,
          // hidden, until they are brought in.
          if (aliveUnitCount <= 5)
          {
            unit.IsStandBy = false;
            EntityManager.AddActiveUnit(unit);
          }
          else
          {
            unit.IsStandBy = true;
            unit.gameObject.SetActive(false);
          }

          if (buffList != null)
          {
            for (int j = 0; j < buffList.Count; ++j)
            {
              GameBuff.Create(buffList[j]);
            }
          }
        }
        else
        {
          unit.DefulatCenterPosition = new Vector3(-10f, -10f);
          unit.CenterPosition = unit.DefulatCenterPosition;
          unit.IsStandBy = false;
          unit.gameObject.SetActive(false);
        }
      }
    }
    else
    {
      for (int i = 0; i < mobUnitList.Count; ++i)
      {
        Unit unit = mobUnitList[i];

        // Only the first 5 mobs take a position from the stage position data. The rest are parked
        // off-field at (-10, -10) as stand-by.
        if (i < 5)
        {
          unit.DefulatCenterPosition = GameUtil.UserPositionToGamePosition(data.currentExportPositionData.GetMobPosition(i + 1));
          unit.CenterPosition = unit.DefulatCenterPosition;
          unit.IsStandBy = false;
          EntityManager.AddActiveUnit(unit);
        }
        else
        {
          unit.DefulatCenterPosition = new Vector3(-10f, -10f);
          unit.CenterPosition = unit.DefulatCenterPosition;
          unit.IsStandBy = true;
          unit.gameObject.SetActive(false);
        }
      }
    }

    yield return null;
  }

  IEnumerator MakeGameItemsFromSave()
  {
    if (IsLoadFromSaveFile)
    {
      GameObject entities = GameObject.Find("Entities");

      for (int i = 0; i < saveData.gameItemDataList.Count; ++i)
      {

        GameItemSaveData gisd = saveData.gameItemDataList[i];
        GameItemData gameItemData = CachedDataManager.GetGameItemDataById(gisd.id);
        GameItem gameItem = EntityManager.CreateGameItem(gameItemData);
        gameItem.transform.parent = entities.transform;
        gameItem.CenterPosition = gisd.position;
      }
    }

    yield return null;
  }

  IEnumerator MakeShapesFromSave()
  {
    if (IsLoadFromSaveFile)
    {
      for (int i = 0; i < saveData.gameShapeDataList.Count; ++i)
      {
        GameShapeSaveData gssd = saveData.gameShapeDataList[i];

        // Only shape type 6006 is restored, as a land mine rebuilt from its stored etc data. Other
        // saved shapes are skipped.
        if (gssd.type == 6006)
        {
          LandMine landMine = EntityManager.Create<LandMine>().GetComponent<LandMine>();
          landMine.FromJson(gssd.etc);
        }
      }
    }

    yield return null;
  }

  IEnumerator PlaceUsers()
  {
    List<Unit> userUnitList = EntityManager.UserUnitList;

    for (int i = 0, userCount = 0; i < userUnitList.Count; ++i)
    {
      Unit unit = userUnitList[i];

      // When loading, each user unit's default position comes from the saved unit at the same
      // index. Otherwise it comes from the stage user positions, numbered from 1.
      if (IsLoadFromSaveFile)
      {
        unit.DefulatCenterPosition = saveData.userUnitDataList[i].position;
      }
      else
      {
        unit.DefulatCenterPosition = GameUtil.UserPositionToGamePosition(data.currentExportPositionData.GetUserPosition(++userCount));
      }
    }

    yield return null;
  }

  IEnumerator EnterUsers()
  {
    List<Unit> userUnitList = EntityManager.UserUnitList;

    int userCount = 0;
    float delay = 0f;

    // On the first entry units walk to their default spots one after another, 0.2 s apart. Later
    // entries shift each unit back by movedAreaDistance.
    if (completeEnterUser == false)
    {
      for (int i = 0; i < userUnitList.Count; ++i)
      {
        Unit unit = userUnitList[i];

        unit.MoveTo(unit.DefulatCenterPosition, delay, data.currentExportPositionData.GetUserDirection(++userCount));
        unit.LookAtDirection = unit.DefulatCenterPosition - unit.CenterPosition;

        unit.CheckAnimationDirection();

        delay += 0.2f;
      }

      completeEnterUser = true;
    }
    else
    {
      for (int i = 0; i < userUnitList.Count; ++i)
      {
        Unit unit = userUnitList[i];

        unit.MoveTo(unit.CenterPosition - movedAreaDistance, delay, unit.LookAtDirection);

        unit.LookAtDirection = (unit.CenterPosition - movedAreaDistance) - unit.CenterPosition;

        unit.CheckAnimationDirection();

        delay += 0.2f;
      }
    }

    yield return null;
  }

  protected override void OnAwake()
  {
    CurrentState = GameState.IntroState;
  }

  void OnDestroy()
  {
    RemoveEventListener();

    if (IsMultiPlay)
    {
      CachedGameSocketManager.RemovePacketHandler(NetworkDelegate);
    }
  }

  /// <summary>
  /// Loads what the battle needs: the play mode, the stage data, the team, the HUD and the checks
  /// that run all battle long. In multiplay everyone waits here until the room starts the game.
  /// </summary>
  IEnumerator IntroStateEnter()
  {
    IsSinglePlay = CachedDataManager.IsSinglePlay;
    IsMultiPlay = CachedDataManager.IsMultiPlay;
    IsHost = CachedDataManager.IsHost;
    IsGuest = !IsHost;
    MyUserOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
    gameSettings = CachedDataManager.GetGameSettings();
    walls = GameObject.Find("Walls").GetComponentsInChildren<Wall>();

    GameUtil.SetUIRoot(CachedUIRoot);
    GameUtil.SetWorldCamera(CachedMainCamera);
    GameUtil.SetUICamera(uiData.uiCamera);
    // Effects pooled by an earlier battle went with its scene.
    Singleton<FXManager>.Instance.Clear();
    Singleton<FXManager>.Instance.SetRootUI(CachedUIDefault);

    EntityManager.Initailize();
    AddEventListener();

    if (IsMultiPlay)
    {
      CachedGameSocketManager.AddPacketHandler(NetworkDelegate);
    }

    yield return StartCoroutine(InitializeData());
    // The save is read: the next battle starts new.
    GameSave.SaveGameMode = false;

    yield return StartCoroutine(LoadBG());
    yield return StartCoroutine(LoadFence());
    PreLoadUIPrefab();
    yield return StartCoroutine(PreLoadCharacterPrefabs());
    yield return StartCoroutine(PreLoadMobSkillFX());

    yield return StartCoroutine(MakeUser());
    yield return StartCoroutine(InitializeUIData());
    yield return StartCoroutine(StartCheck());

    if (IsMultiPlay)
    {
      yield return StartCoroutine(IsHost ? WaitGuestEnter() : WaitGameStart());

      // A guest that lost the room has gone to DisconnectedGuestState.
      if ((GameState)CurrentState != GameState.IntroState)
      {
        yield break;
      }
    }

    TutorialManager.SetEventMessage(TutorialEvent.GameSceneLoad);
    ChangeState(GameState.LoadRoundState);
  }

  /// <summary>
  /// After the saved round is made again: the items and mines that were on the field.
  /// </summary>
  IEnumerator LoadSaveGameStateEnter()
  {
    yield return StartCoroutine(MakeGameItemsFromSave());
    yield return StartCoroutine(MakeShapesFromSave());

    IsLoadFromSaveFile = false;

    ChangeState(GameState.ReadyState);
  }

  /// <summary>
  /// The field scrolls to the round's area, the team heals half of what it lost, the round's mobs
  /// are made and everyone walks in. A resumed battle makes its saved round.
  /// </summary>
  IEnumerator LoadRoundStateEnter()
  {
    data.currentExportPositionData = GetPositionData(data.currentRound);

    if (IsLoadFromSaveFile == false)
    {
      data.currentTurnInRound = 0;
    }

    StartCoroutine(UIUpdateRound());
    StartCoroutine(ShowUIAni(uiData.uiRound, true));

    TranslateBG(data.currentRound);
    yield return new WaitForSeconds(1f);

    yield return StartCoroutine(RecoveryUserHP());

    // The last round's mobs go back to the pool.
    EntityManager.ClearMobUnit();

    yield return StartCoroutine(MakeMobs());
    yield return StartCoroutine(PlaceMobs());
    yield return StartCoroutine(PlaceUsers());
    yield return StartCoroutine(EnterUsers());
    yield return StartCoroutine(EnterMobs());

    UIUpdateMobCount();
    ShowFXUserAbilitySkill();
    ShowFXMobAbilitySkill();
    PlayBGM();

    ChangeState(IsLoadFromSaveFile ? GameState.LoadSaveGameState : GameState.ReadyState);
  }

  public int errorCount = 0;

  public bool acceptHost = false;

  public bool gameStart = false;

  public bool readyGameStart = false;
}
