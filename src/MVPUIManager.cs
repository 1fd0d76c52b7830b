/*
 * Plays the post-battle result sequence as a chain of states: MVP and experience gains, mission
 * rank with coin and experience totals and newly obtained units, clear and lucky bonus rewards, an
 * optional level-up panel, friend requests, and finally the return to the main scene. OnAwake
 * captures before-and-after snapshots of the battle team and user info from DataManager, and each
 * panel shows the difference between them. Start sets StateIntro, and from there each state's
 * Enter coroutine either advances on its own or waits for a tap. The SKIP and NextState fields are
 * shared by every panel: a tap first fast-forwards the current animation, and a tap after
 * NextState is set moves to the next state. Panels slide in and out through AnimationEnter and
 * AnimationExit, and all timing runs on HOTween tweens and coroutine waits.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The private StateXEnter and StateXExit coroutines are never called from this class and carry the
/// names of the MVPUIState values assigned to CurrentState, so a state value and its coroutines are
/// kept matching by name.
/// </summary>
public class MVPUIManager : StateMachineBase {

    private UIRoot _root;
    /// <summary>
    /// Resolved lazily on first access by finding the scene object named "UI Root"; OnAwake reads
    /// it first, so that object must exist when this component wakes.
    /// </summary>
    public UIRoot root
    {
        get
        {
            if (_root == null)
            {
                _root = GameObject.Find("UI Root").GetComponent<UIRoot>();
            }
            return _root;
        }
    }

    /// <summary>
    /// Panel roots under the UI Root; OnAwake overwrites any inspector value by looking each one up
    /// by child name.
    /// </summary>
    public GameObject ui_game_result;
    public GameObject ui_mission_rank;
    public GameObject ui_quest_bonus;
    public GameObject ui_rank_up;
    public GameObject ui_friend;
    public GameObject ui_friend_multi;
    public GameObject ui_black;
    /// <summary>
    /// Touch-catching overlay that each state turns on once NextState is set and the skip handlers
    /// turn off when they advance.
    /// </summary>
    private GameObject TouchScreen;
    /// <summary>
    /// Bottom row of team slots; Initialize and StateTitleEnter index it 0 to 3, so it needs at
    /// least four entries.
    /// </summary>
    public UIUnitSlot[] playUnitSlots;
    /// <summary>
    /// One entry per play slot, built in OnAwake, holding that slot's exp bar and gain label for
    /// UpdateExpAndLevel.
    /// </summary>
    private ExpInfo[] expInfos;
    [SerializeField]
    private UserCharacter friend;
    public UITexture ui_textuer_character;
    /// <summary>
    /// Team before the battle, falling back to the current team when no backup exists; Initialize
    /// shows these characters so the exp bars start from the old values.
    /// </summary>
    [SerializeField]
    private BattleTeam battleTeamBackupData;
    /// <summary>
    /// Team after the battle; its characters are the targets the exp bars animate towards.
    /// </summary>
    [SerializeField]
    private BattleTeam battleTeamCurrentData;

    /// <summary>
    /// User info before the battle; when DataManager has no backup it is the same object as the
    /// current info, so every difference computed from it is zero and no level-up panel appears.
    /// </summary>
    [SerializeField]
    private ApiUserInfo userInfoBackupData;
    [SerializeField]
    private ApiUserInfo userInfoCurrentData;

    private DataManager dataManager;

    private GameObject unitSlotObj;

    /// <summary>
    /// Totals shown on the mission rank panel, filled in OnAwake.
    /// </summary>
    private ResultMissionData resultMissionData;

    /// <summary>
    /// Set in OnAwake when user_level rose; SkipQuestBonus uses it to choose between StateRankUp
    /// and NewFriendCheck.
    /// </summary>
    private bool isUserLevelUp;

    /// <summary>
    /// Other players' characters gathered by NewFriendCheck in multiplay, one per owner user_oid,
    /// each shown as a friend row in StateFriendMultiEnter.
    /// </summary>
    private List<UserCharacter> multiFriendInvite = new List<UserCharacter>();
    /// <summary>
    /// Set by MultiFriendRequest when any listed player is already a friend, which makes
    /// StateFriendMultiEnter wait 2 seconds for the relationship bars to fill.
    /// </summary>
    private bool isFriend = false;
    /// <summary>
    /// Set when the current panel's animation has finished; the next tap then advances the state
    /// instead of fast-forwarding.
    /// </summary>
    [SerializeField]
    private bool NextState;
    /// <summary>
    /// Fast-forward flag: set by a tap before NextState, it shortens the remaining waits and drops
    /// some tweens and sounds; cleared whenever a state advances.
    /// </summary>
    [SerializeField]
    private bool SKIP;
    /// <summary>
    /// Latched true by MultiFriendRequest once any relationship entry reports is_rspoint_achieve;
    /// it makes StateFriendMultiEnter show the reward popup before the confirm button.
    /// </summary>
    private bool RELATIONSHIP_REWARD;
    
    /// <summary>
    /// Looks up every panel, hooks their tap handlers, loads the slot prefab, captures the
    /// before-and-after snapshots, works out the MVP slot and prepares the exp widgets. It runs
    /// before Start, which depends on battleTeamBackupData and the exp widgets being ready.
    /// </summary>
    protected override void OnAwake ()
    {
        dataManager = Singleton<DataManager>.Instance;

        Transform tr = root.transform;

        ui_game_result = tr.FindChild("ui_game_result").gameObject;
        // The result panel ignores taps until StateIntroEnter has waited its half second and
        // re-enables this collider.
        ui_game_result.GetComponent<Collider2D>().enabled = false;
        ui_game_result.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipMVPUI));

        ui_mission_rank = tr.FindChild("ui_mission_rank").gameObject;
        ui_mission_rank.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipMissionRank));

        ui_quest_bonus = tr.FindChild("ui_quest_bonus").gameObject;
        ui_quest_bonus.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipQuestBonus));

        ui_rank_up = tr.FindChild("ui_rank_up").gameObject;
        ui_rank_up.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipRankUp));

        ui_friend = tr.FindChild("ui_friend").gameObject;
        ui_friend_multi = tr.FindChild("ui_friend_multi").gameObject;
        ui_black = tr.FindChild("ui_black").gameObject;

        ui_textuer_character = ui_game_result.transform.FindChild("ui_character_group/ui_mvp_character").GetComponent<UITexture>();

        // Prefab reused for every reward slot added under the quest bonus panel.
        unitSlotObj = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

        TouchScreen = tr.FindChild ("TouchScreen").gameObject;

        // A null backup falls back to the current battle team so later code always has a
        // pre-battle team to read.
        battleTeamBackupData = dataManager.GetBattleTeamBackupData();

        if (battleTeamBackupData == null) {
            battleTeamBackupData = dataManager.GetCurrentBattleTeam();
        }

        battleTeamCurrentData = dataManager.GetBattleTeam();

        friend = battleTeamCurrentData.GetFriendCharacter();

        resultMissionData = new ResultMissionData();
        userInfoBackupData = dataManager.BackupUserInfo;
        userInfoCurrentData = Singleton<AppManager>.Instance.userInfo;
        if (userInfoBackupData == null) {
            userInfoBackupData = Singleton<AppManager>.Instance.userInfo;
        }
        // Gains are current minus backup: total_exp going from 5000 to 5300 gives exp 300; coin
        // uses long arithmetic while exp is truncated to int.
        resultMissionData.exp = (int)userInfoCurrentData.total_exp - (int)userInfoBackupData.total_exp;
        resultMissionData.coin = (long)userInfoCurrentData.game_money - (long)userInfoBackupData.game_money;
        resultMissionData.missionCleard[0] = false;
        resultMissionData.missionCleard[1] = false;
        resultMissionData.missionCleard[2] = false;
        resultMissionData.missionCleard[3] = false;

        // Index 3 is the default MVP slot; it is replaced only when LastClearResult names an
        // mvp_unit uid found in the player's own character list.
        dataManager.mvpUnitIndex = 3;
        if (dataManager.LastClearResult != null) {
            resultMissionData.stageRank = dataManager.LastClearResult.stage_clear_rank;
            // Main 캐랙터가 MVP가 아니면 4번째 자리의 캐랙터가 MVP다.
            for (int i = 0; i < battleTeamCurrentData.GetMyUserCharacterList().Count; i++) {
                // The first own character whose uid equals mvp_unit gives the slot index.
                if (battleTeamCurrentData.GetMyUserCharacterList () [i].uid == dataManager.LastClearResult.mvp_unit) {
                    dataManager.mvpUnitIndex = i;
                    break;
                }
            }
        }

        // The MVP portrait is loaded now but starts hidden at zero scale.
        UserCharacter mvpUnit = battleTeamCurrentData.GetUserCharacter(dataManager.mvpUnitIndex);
        ui_textuer_character.mainTexture = ResourceHelper.LoadCharacterImage(mvpUnit.resImage);
        ui_textuer_character.transform.localScale = Vector3.zero;

        // The double-exp badge goes on the MVP slot; in single play slot 3 never gets it, so when
        // no own unit matched and the index stayed at 3 no badge is shown.
        if (dataManager.IsMultiPlay) {
            playUnitSlots [dataManager.mvpUnitIndex].transform.FindChild ("ui_expx2").gameObject.SetActive (true);
        } else {
            if (dataManager.mvpUnitIndex != 3) {
                playUnitSlots [dataManager.mvpUnitIndex].transform.FindChild ("ui_expx2").gameObject.SetActive (true);
            }
        }
            
        FGSoundManager.Instance.StopAll();
        FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_REWORD);
        isUserLevelUp = false;

        if (userInfoCurrentData.user_level > userInfoBackupData.user_level) {
            isUserLevelUp = true;
        }

        // Caches each slot's exp bar and its "get" label and hides every slot's friend marker;
        // UpdateExpAndLevel later shows the marker only for other players' characters.
        int count = playUnitSlots.Length;
        expInfos = new ExpInfo[count];
        for (int i = 0; i < count; i++) {
            ExpInfo info = new ExpInfo();
            info.exp = playUnitSlots [i].transform.FindChild ("ui_slot_frame/ui_exp").GetComponent<UIProgressBar> ();
            info.getExp = info.exp.transform.FindChild("get").GetComponent<UILabel> ();
            expInfos [i] = info;
            playUnitSlots [i].transform.FindChild ("ui_slot_frame/friend").gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Fills the slots before entering StateIntro, so the intro and title states find the
    /// pre-battle characters in place.
    /// </summary>
    void Start ()
    {
        Initialize ();

        Singleton<AppManager>.Instance.GoogleAchieveHandle ();

        CurrentState = MVPUIState.StateIntro;
    }

    /// <summary>
    /// Shows the pre-battle characters in the first four slots with level info and wires taps: a
    /// short tap skips the MVP panel, a long tap opens unit details. In single play slot 3 shows no
    /// info line.
    /// </summary>
    private void Initialize ()
    {
        for (int i = 0; i < 4; i++) {
            UserCharacter userCharacter = battleTeamBackupData.GetUserCharacter (i);

            playUnitSlots [i].infoType = UIUnitSlot.InfoType.Level;
            if (dataManager.IsMultiPlay == false && i == 3) {
                playUnitSlots[i].infoType = UIUnitSlot.InfoType.None;
            }
            playUnitSlots [i].SetUserCharacter (userCharacter, true);
            playUnitSlots [i].onClick = OnClickMVPUnit;
            playUnitSlots [i].onLongClick = OnClickUnitDetail;
        }
    }

    #region Intro
    /// <summary>
    /// Keeps taps off for half a second, then enters StateTitle and only then enables the result
    /// panel's collider.
    /// </summary>
    private IEnumerator StateIntroEnter()
    {
        yield return new WaitForSeconds(0.5f);
        CurrentState = MVPUIState.StateTitle;
        ui_game_result.GetComponent<Collider2D> ().enabled = true;
    }
    #endregion

    #region MVP

    /// <summary>
    /// Turns on the MVP effects, plays one random MVP voice line, then animates all four exp bars
    /// at once and waits for them. count reaches 4 when every slot has either finished its
    /// UpdateExpAndLevel chain or had no current character; only then, after 0.3 seconds more, is
    /// NextState set and the touch overlay shown.
    /// </summary>
    private IEnumerator StateTitleEnter()
    {
        int count = 0;

        Transform ef_mvp = ui_game_result.transform.FindChild("ui_center_group/ui_center_group/mvp_01/ef_result_mvp_popub");
        ef_mvp.gameObject.SetActive(true);
        // ef_mvp is reassigned to the loop effect, so the fade-in below runs over the loop
        // effect's children only.
        ef_mvp = ui_game_result.transform.FindChild("ui_center_group/ui_center_group/mvp_01/ef_result_mvp_Loop");
        ef_mvp.gameObject.SetActive(true);

        // MVP 이펙트 보이기
        for (int i = 0; i < ef_mvp.childCount; i++)
        {
            // Fades each effect child's alpha to 1 over 0.3 seconds.
            HOTween.To(ef_mvp.GetChild(i).GetComponent<UIWidgetAlpha>(), 0.3f, new TweenParms().Prop("alpha", 1));
        }

        UserCharacter uc = battleTeamCurrentData.GetUserCharacter (dataManager.mvpUnitIndex);

        if (uc.soundData != null) {
            // Empty and null names are dropped first; Random.Range with int bounds excludes the
            // upper bound, so any remaining name can be chosen, and nothing plays when none
            // remain.
            string[] names = battleTeamCurrentData.GetUserCharacter (dataManager.mvpUnitIndex).soundData.soundMVP.Where (s => !string.IsNullOrEmpty (s)).ToArray ();
            if (names.Length > 0) {
                FGSoundManager.Instance.PlayOneChanel (names [Random.Range (0, names.Length)]);
            }
        }

        for (int i = 0; i < 4; i++)
        {
            UserCharacter currentUsercharacter = battleTeamCurrentData.GetUserCharacter(i);

            if (currentUsercharacter != null) {
                // The callback runs once per slot, when its chain ends, which may be after several
                // level-up passes.
                UpdateExpAndLevel(playUnitSlots[i], expInfos[i], currentUsercharacter, () => {
                    count++;
                });
            } else {
                count++;
            }
        }

        // Polled once per frame until every slot has reported.
        while(count < 4)
        {
            yield return null;
        }
        // After all bars finish, the panel waits 0.3 seconds before accepting the advancing tap.
        yield return new WaitForSeconds (0.3f);
        NextState = true;
        TouchScreen.SetActive (true);
    }

    /// <summary>
    /// Tapping a team slot counts as tapping the result panel.
    /// </summary>
    private void OnClickMVPUnit(UIUnitSlot item)
    {
        SkipMVPUI();
    }

    /// <summary>
    /// Ignored outside StateTitle. Before NextState it jumps the result Animator to the end of the
    /// idle clip, sets SKIP and completes running HOTween tweens; after NextState it disables the
    /// panel's collider and overlay, clears the flags and moves to StateMissionRank.
    /// </summary>
    private void SkipMVPUI()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateTitle)
            return;

        FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
        if (NextState)
        {
            ui_game_result.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive (false);
            CurrentState = MVPUIState.StateMissionRank;
        }
        else
        {
            // Layer 0 at normalized time 1 puts the Animator at the end of the idle clip.
            ui_game_result.GetComponent<Animator>().Play("Result Animation Idle", 0, 1f);
            SKIP = true;
            HOTween.Complete ();
        }
    }

    /// <summary>
    /// Slides the character and center groups 640 units left with relative tweens, plays the Out
    /// clip and hides the panel when it ends.
    /// </summary>
    private IEnumerator StateTitleExit()
    {
        Transform ui_character_group = ui_game_result.transform.FindChild("ui_character_group");
        HOTween.To(ui_character_group, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-640f, 0f, 0f), true).Ease(EaseType.EaseOutCubic));
        Transform ui_center_group = ui_game_result.transform.FindChild("ui_center_group");
        HOTween.To(ui_center_group, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-640f, 0f, 0f), true).Ease(EaseType.EaseOutCubic));
        Animator ani = ui_game_result.GetComponent<Animator>();
        ani.Play("Result Animation Out");
        yield return null;
        // The preceding yield null gives the Animator a frame to switch to the Out state, so the
        // length read here is that clip's rather than the previous state's.
        yield return new WaitForSeconds(ani.GetCurrentAnimatorStateInfo(0).length);
        ui_game_result.SetActive(false);
    }

    #endregion

    #region Rank

    /// <summary>
    /// Builds the mission rank panel: removes units already shown as rewards from the new unit
    /// list, starts the coin and exp counters, names the stage, reveals the rank and then pops in
    /// one slot per remaining new unit. Taps are accepted after the first second; a tap before
    /// NextState sets SKIP, which the later waits and the slot loop check each time they run.
    /// </summary>
    private IEnumerator StateMissionRankEnter()
    {
        yield return new WaitForSeconds(0.5f);
        
        ui_mission_rank.SetActive(true);
        AnimationEnter(ui_mission_rank.transform);

        Transform ui_mission_rankTransform = ui_mission_rank.transform;
        GameObject goWindow = ui_mission_rankTransform.FindChild("window").gameObject;
        GameObject goTop = ui_mission_rankTransform.FindChild("top").gameObject;

        Transform windowTransform = goWindow.transform;
        
        #region 중복 유닛 삭제
        // Collects the character ids granted as rewards elsewhere in the result flow, so they are
        // not also listed as new units here.
        List<int> removeIndex = new List<int>();
        int chapterGold = 0;

        // 클리어 보상으로 받은 유닛
        removeIndex.Add(dataManager.ClearLootData.general_loot);
        // The rank loot only counts on an S rank, the same condition under which
        // StateQuestBonusEnter shows it.
        if (resultMissionData.stageRank == StageRank.S) {
            removeIndex.Add (dataManager.ClearLootData.rank_loot);
        }
        removeIndex.Add(dataManager.ClearLootData.event_loot);
        // 럭키 보너스로 받은 유닛
        if (dataManager.IsMultiPlay) {
            // Multi
            for (int i = 0; i < dataManager.BonusGameLootDataList.Count; i++) {
                removeIndex.Add (dataManager.BonusGameLootDataList [i].item1);
                removeIndex.Add (dataManager.BonusGameLootDataList [i].item2);
            }
            // 릴레이션십 보상 유닛
            if (dataManager.RelationshipReward.li_unit != null) {
                for (int i = 0; i < dataManager.RelationshipReward.li_unit.Length; i++) {
                    removeIndex.Add (dataManager.RelationshipReward.li_unit [i].unit_id);
                }
            }
        } else {
            // Single
            removeIndex.Add(dataManager.BonusGameLootData.item1);
            removeIndex.Add(dataManager.BonusGameLootData.item2);
        }
        // 챕터리워드로 받은 유닛
        if (dataManager.ChapterReward.li_unit != null) {
            for (int i = 0; i < dataManager.ChapterReward.li_unit.Length; i++) {
                removeIndex.Add (dataManager.ChapterReward.li_unit [i].unit_id);
            }
        }

        // 보상으로 받은 캐릭터는 신규리스트에서 제거
        for (int i = 0; i < removeIndex.Count; i++) {
            // An id of 0 means no reward and removes nothing.
            if (removeIndex [i] == 0) {
                continue;
            }

            // Each reward id removes at most one matching entry, since the loop stops at the first
            // match: rewards 105, 0, 0 against new units 105, 105, 200 leave 105, 200.
            for (int k = 0; k < dataManager.newUnitList.Count; k++) {
                if (removeIndex [i] == dataManager.newUnitList [k].char_id) {
                    dataManager.newUnitList.Remove (dataManager.newUnitList [k]);
                    
                    break;
                }
            }
        }
        // 챕터리워드로 골드를 받은 경우 체크
        if (dataManager.ChapterReward.reward_oid == 2) {
            // Gold from the chapter reward and, in multiplay, from relationship rewards is summed
            // into chapterGold, reward id 2 being the gold case as the comments here state.
            chapterGold += dataManager.ChapterReward.reward_value;
        }
        // 멀티 릴레이션십으로 골드를 받은 경우 체크
        if (dataManager.IsMultiPlay) {
            for (int i = 0; i < dataManager.RelationshipReward.li_relationship.Length; i++) {
                if (dataManager.RelationshipReward.li_relationship [i].rspoint_reward_oid == 2) {
                    chapterGold += dataManager.RelationshipReward.li_relationship [i].rspoint_reward_value;
                }
            }
        }
        #endregion

        #region 캐릭터 획득
        // More than ten new units turns on the drag panel, and tapping its first child also counts
        // as a panel tap.
        if (dataManager.newUnitList.Count > 10) {
            GameObject dragPanel = windowTransform.FindChild ("list/Drag Panel").gameObject;
                dragPanel.SetActive (true);
            FGEventListener.Get (dragPanel.transform.GetChild (0).gameObject).onClick = SkipMissionRank;
        } else {
            windowTransform.FindChild ("list/Drag Panel").gameObject.SetActive (false);
        }
        #endregion
        #region 코인,경험치 연출
        HOTweenLabelCounter totalCounterCoin = windowTransform.FindChild("total_coin").GetComponent<HOTweenLabelCounter>();
        HOTweenLabelCounter totalCounterExp = windowTransform.FindChild("total_exp").GetComponent<HOTweenLabelCounter>();
        // coin is narrowed to int for the counter.
        totalCounterCoin.to = (int)resultMissionData.coin;
        totalCounterCoin.Play();
        totalCounterExp.to = resultMissionData.exp;
        totalCounterExp.Play();
        // The exp counting sound loops for as long as the coin counter runs.
        FGSoundManager.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, totalCounterCoin.duration);
        #endregion

        #region 스테이지 이름 표시
        if (dataManager.LastClearResult != null) {
            UILabel stageName = goTop.transform.FindChild ("title1").GetComponent<UILabel> ();
            stageName.text = dataManager.GetStageDataById (dataManager.LastClearResult.stage_id).name;
        }
		#endregion

        // Taps on the panel are ignored for its first second.
        yield return new WaitForSeconds(1f);
        ui_mission_rank.GetComponent<Collider2D>().enabled = true;

        #region 랭크 표시
        GameObject rank_group = windowTransform.FindChild("rank_group").gameObject;
        rank_group.SetActive(true);
        UISprite spriteRank = rank_group.transform.FindChild("rank_ani/rank_01").GetComponent<UISprite>();
        // Both rank sprites show the same rank; only rank_02 gets the relative scale tween below,
        // which subtracts 1 from each axis over 0.3 seconds.
        spriteRank.spriteName = SpriteNameHelper.GetStageRankName(resultMissionData.stageRank);
        spriteRank.MakePixelPerfect();
        spriteRank = rank_group.transform.FindChild("rank_ani/rank_02").GetComponent<UISprite>();
        spriteRank.spriteName = SpriteNameHelper.GetStageRankName(resultMissionData.stageRank);
        spriteRank.MakePixelPerfect();
        // 회전
        HOTween.To(spriteRank.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(-1f, -1f, -1f), true).Ease(EaseType.EaseOutCubic));
        rank_group.transform.FindChild("rank_ani").gameObject.SetActive(true);
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_RESULT_RANK);
		#endregion
        
        #region 캐릭터 획득 연출
        // Two waits: 1 second in total normally, 0.2 seconds when skipping, with SKIP read again
        // at each wait.
        yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.5f);
        yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.5f);
        
        UIGrid grid = windowTransform.FindChild("list").GetComponentInChildren<UIGrid>();
        GameObject ui_unit_slot_prefab = ResourceHelper.LoadPrefab ("prefabs/Unit/ui_unit_slot");
        // Slots start at zero scale; when skipping they are set to 0.8 at once, otherwise each
        // grows to 0.8 over 0.3 seconds with a sound before the next begins. SKIP is checked per
        // slot, so a tap midway makes the remaining slots appear at once; grid.Reposition runs
        // after each slot to lay out the new child.
        for (int i = 0; i < dataManager.newUnitList.Count; i++) {
            GameObject go = Instantiate(ui_unit_slot_prefab) as GameObject;
                        
            go.name = "ui_unit_slot";
            UIUnitSlot unitSlot = go.GetComponent<UIUnitSlot>();
            unitSlot.infoType = UIUnitSlot.InfoType.None;
            unitSlot.SetUserCharacter(dataManager.newUnitList[i], true);
            unitSlot.onClick = SkipMissionRankSlot;
            unitSlot.onLongClick = OnClickUnitDetail;

            Transform unitSlotTransform = unitSlot.transform;
            unitSlotTransform.parent = grid.transform;

            unitSlotTransform.localScale = Vector3.zero;

            if (SKIP == true)
            {
                unitSlotTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                grid.Reposition();
            }
            else
            {
            FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            HOTween.To(unitSlotTransform, 0.3f, new TweenParms()
                .Prop("localScale", new Vector3(0.8f, 0.8f, 0.8f))
                .Ease(EaseType.EaseInOutCubic));
            grid.Reposition();
            yield return new WaitForSeconds(0.3f);
            }
        }
        yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.3f);
        NextState = true;
        TouchScreen.SetActive (true);
        #endregion
    }

    /// <summary>
    /// Same two-step tap rule as SkipMVPUI for StateMissionRank: before NextState it sets SKIP and
    /// completes running HOTween tweens; after it, the panel closes and the state advances to
    /// StateQuestBonus.
    /// </summary>
    private void SkipMissionRank()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateMissionRank)
            return;

        FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
        if (NextState)
        {
            ui_mission_rank.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive (false);
            CurrentState = MVPUIState.StateQuestBonus;
        }
        else
        {
            SKIP = true;
            HOTween.Complete();
        }
    }

    /// <summary>
    /// A tap on a new-unit slot counts as a panel tap.
    /// </summary>
    private void SkipMissionRankSlot(UIUnitSlot item)
    {
        SkipMissionRank();
    }

    /// <summary>
    /// A long tap on any slot in this flow opens its detail view.
    /// </summary>
    private void OnClickUnitDetail(UIUnitSlot item)
    {
        FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);
        item.ShowUnitDetail(false);
    }

    /// <summary>
    /// Slides the panel out; AnimationExit deactivates it half a second later.
    /// </summary>
    private IEnumerator StateMissionRankExit()
    {
        AnimationExit(ui_mission_rank.transform);
        yield return null;
    }
    #endregion

    # region 퀘스트보너스

    /// <summary>
    /// Shows clear rewards (general, S-rank, event) one after another, then the lucky bonus rows.
    /// Each reward slot waits 0.5 seconds, or 0.1 when SKIP is set, and a reward id of 0 shows
    /// nothing and costs no wait. NextState is set 0.3 seconds after the last lucky bonus row has
    /// been started.
    /// </summary>
    private IEnumerator StateQuestBonusEnter()
    {
        yield return new WaitForSeconds(0.5f);        

        ui_quest_bonus.SetActive(true);
        AnimationEnter(ui_quest_bonus.transform);

        Transform questBonusWindow = ui_quest_bonus.transform.FindChild("window");
        
        yield return new WaitForSeconds(1f);
        ui_quest_bonus.GetComponent<Collider2D>().enabled = true;
        Transform tempTrans;
        UIUnitSlot unitSlot = null;

        // Taps are enabled just above, so a tap during the reward reveals shortens every wait that
        // follows it.
        if (dataManager.ClearLootData.general_loot != 0) {
            tempTrans = questBonusWindow.transform.FindChild ("quest_rewards").FindChild ("general");
            unitSlot = NGUITools.AddChild (tempTrans.gameObject, unitSlotObj).GetComponent<UIUnitSlot> ();
            ClearRewardSlotSetting (unitSlot, dataManager.ClearLootData.general_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;
            if (!SKIP) {
                FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            }
            yield return new WaitForSeconds (SKIP == true ? 0.1f : 0.5f);
        }
        if (resultMissionData.stageRank == StageRank.S && dataManager.ClearLootData.rank_loot != 0) {
            tempTrans = questBonusWindow.transform.FindChild ("quest_rewards").FindChild ("rank");
            tempTrans.gameObject.SetActive (true);
            unitSlot = NGUITools.AddChild (tempTrans.gameObject, unitSlotObj).GetComponent<UIUnitSlot> ();
            ClearRewardSlotSetting (unitSlot, dataManager.ClearLootData.rank_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;
            if (!SKIP) {
                FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            }
            yield return new WaitForSeconds (SKIP == true ? 0.1f : 0.5f);
        }
        if (dataManager.ClearLootData.event_loot != 0) {
            tempTrans = questBonusWindow.transform.FindChild ("quest_rewards").FindChild ("event");
            tempTrans.gameObject.SetActive(true);
            unitSlot = NGUITools.AddChild(tempTrans.gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
            ClearRewardSlotSetting(unitSlot, dataManager.ClearLootData.event_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;
            if (!SKIP) {
                FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            }
            yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.5f);
        }

        List<NetworkUser> userList = dataManager.GetNetworkUserList();
        // In multiplay each connected user gets a row named after the slot holding that user's
        // unit, slot index j giving "{j+1}p" so slot 0 is "1p", and that row's loot is
        // BonusGameLootDataList[j]. For user i the slide delay is i * 0.1 seconds (0.1 when
        // skipping), and the loop then waits that same delay before the next user; disconnected
        // users still count in i.
        tempTrans = questBonusWindow.FindChild("lucky_bonus");
        if (dataManager.IsMultiPlay) { //멀티
            for (int i = 0; i < userList.Count; i++) {
                if (userList[i].IsConnected) {
                    float delay = SKIP == true ? 0.1f : i * 0.1f;
                    for (int j = 0; j < playUnitSlots.Length; j++) {
                        // A slot matches when its unit's owner user_oid equals the network user's
                        // UserOid.
                        if (playUnitSlots[j].userCharacter.UserUnit.user_oid == userList[i].UserOid) {
                            unitSlot = NGUITools.AddChild(tempTrans.FindChild(string.Format("{0}p/unitslot", j + 1)).gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
                            unitSlot.infoType = UIUnitSlot.InfoType.None;
                            unitSlot.SetUserCharacter(playUnitSlots[j].userCharacter, true);
                            LuckyBonusSlotSetting(tempTrans.FindChild(string.Format("{0}p", j + 1)), dataManager.BonusGameLootDataList[j], delay, userList[i]);
                            break;
                        }
                    }
                    unitSlot.onClick = SkipQuestBonusSlot;
                    unitSlot.onLongClick = OnClickUnitDetail;
                    yield return new WaitForSeconds(delay);
                    FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_MUTATION_RESULT);
                }
            }
        } else { //싱글
            // Single play always uses row "1p" with the first team slot, the player's own nickname
            // and that unit's level, and no delay.
            unitSlot = NGUITools.AddChild(tempTrans.FindChild("1p/unitslot").gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
            unitSlot.infoType = UIUnitSlot.InfoType.None;
            unitSlot.SetUserCharacter(playUnitSlots[0].userCharacter, true);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;
            tempTrans.FindChild("1p/name").GetComponent<UILabel>().text = (string)Singleton<AppManager>.Instance.userInfo.nickname;
            tempTrans.FindChild("1p/level").GetComponent<UILabel>().text = playUnitSlots[0].userCharacter.level.ToString();
            LuckyBonusSlotSetting(tempTrans.FindChild("1p"), dataManager.BonusGameLootData, 0f);
            FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_MUTATION_RESULT);
        }
        yield return new WaitForSeconds(0.3f);
        NextState = true;
        TouchScreen.SetActive (true);
    }

    /// <summary>
    /// Before NextState a tap only sets SKIP, shortening the waits still to come; after it, the
    /// state goes to StateRankUp when the user level rose, otherwise NewFriendCheck chooses the
    /// next state.
    /// </summary>
    private void SkipQuestBonus()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateQuestBonus)
            return;

        FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_quest_bonus.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive (false);

            if (isUserLevelUp) {
                CurrentState = MVPUIState.StateRankUp; 
            } else {
                NewFriendCheck ();
            }
        }
        else
        {
            SKIP = true;
        }
    }

    private void SkipQuestBonusSlot(UIUnitSlot item)
    {
        SkipQuestBonus();
    }

    /// <summary>
    /// Shows the reward character built from export data for a non-zero id, starting at 1.5 scale
    /// and settling to 1 over 0.3 seconds; an id of 0 leaves the slot empty.
    /// </summary>
    private void ClearRewardSlotSetting(UIUnitSlot _unitslot, int _rewardUnitIndex)
    {
        if (_rewardUnitIndex != 0)
        {
            ExCharacterData exportCharacterData = dataManager.GetExportCharacter(_rewardUnitIndex);

            _unitslot.infoType = UIUnitSlot.InfoType.None;
            _unitslot.SetUserCharacter(new UserCharacter(exportCharacterData), true);
            _unitslot.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            _unitslot.onLongClick = OnClickUnitDetail;

            HOTween.To(_unitslot.transform, 0.3f, new TweenParms()
                .Prop("localScale", Vector3.one)
                .Ease(EaseType.EaseOutCubic));
        }
    }

    /// <summary>
    /// Activates one player row, fills name and level from the network user when one is given, and
    /// slides the row 640 units left after _delayTime. Only when that slide completes are the row's
    /// loot slots created, one per non-zero item, each shrinking from 1.5 to 1. tweenTime is fixed
    /// from SKIP at call time: 0.3 seconds normally, 0.1 when skipping.
    /// </summary>
    private void LuckyBonusSlotSetting(Transform _playerObj, ApiBonusGameLootData _lootData, float _delayTime, NetworkUser playerData = null)
    {
        float tweenTime = SKIP == true ? 0.1f : 0.3f;

        // 해당 플레이어 활성화
        _playerObj.gameObject.SetActive(true);

        if (playerData != null) {
            _playerObj.FindChild ("name").GetComponent<UILabel> ().text = playerData.Nickname;
            _playerObj.FindChild ("level").GetComponent<UILabel> ().text = playerData.RoomPlayerUnit1.unit_level.ToString ();
            // The local player's label icon gets a different tint from other players'.
            if (playerData.UserOid == (long)Singleton<AppManager>.Instance.userInfo.user_oid)
            {
                // 플레이어(본인)
                _playerObj.transform.FindChild("ui_bg/labelIcon").GetComponent<UISprite>().color = new Color(0f, 192f / 255f, 255f / 255f);
            } else {
                // 다른 사람
                _playerObj.transform.FindChild("ui_bg/labelIcon").GetComponent<UISprite>().color = new Color(107f / 255f, 119f / 255f, 134f / 255f);
            }
        }

        // Relative slide: localPosition moves 640 units left from wherever the row currently sits.
        HOTween.To(_playerObj, tweenTime, new TweenParms()
            .Prop("localPosition", new Vector3(-640f, 0f, 0f), true)
            .Delay(_delayTime)
            .Ease(EaseType.EaseOutCubic)
            .OnComplete(delegate {
                // 보상 캐릭터 슬롯 표시
                if (_lootData.item1 != 0) {
                    UIUnitSlot item1Unitslot = NGUITools.AddChild (_playerObj.FindChild ("reward/item1").gameObject, unitSlotObj).GetComponent<UIUnitSlot> ();
                    ExCharacterData item1ExportCharacterData = dataManager.GetExportCharacter (_lootData.item1);

                    item1Unitslot.infoType = UIUnitSlot.InfoType.None;
                    item1Unitslot.SetUserCharacter (new UserCharacter(item1ExportCharacterData), true);
                    item1Unitslot.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
                    item1Unitslot.onClick = SkipQuestBonusSlot;
                    item1Unitslot.onLongClick = OnClickUnitDetail;
                    HOTween.To (item1Unitslot.transform, tweenTime, new TweenParms () 
                        .Prop ("localScale", Vector3.one)
                        .Ease (EaseType.EaseOutCubic));
                }
                if (_lootData.item2 != 0) {
                    UIUnitSlot item2Unitslot = NGUITools.AddChild (_playerObj.FindChild ("reward/item2").gameObject, unitSlotObj).GetComponent<UIUnitSlot> ();
                    item2Unitslot.infoType = UIUnitSlot.InfoType.None;
                    ExCharacterData item2ExportCharacterData = dataManager.GetExportCharacter (_lootData.item2);

                    item2Unitslot.SetUserCharacter (new UserCharacter(item2ExportCharacterData), true);
                    item2Unitslot.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
                    item2Unitslot.onClick = SkipQuestBonusSlot;
                    item2Unitslot.onLongClick = OnClickUnitDetail;

                    // item2 takes 0.1 seconds longer than item1, 0.4 against 0.3, unless SKIP is
                    // set when the slide finishes.
                    if (!SKIP) {
                        tweenTime += 0.1f;
                    }
                    HOTween.To (item2Unitslot.transform, tweenTime, new TweenParms ()
                        .Prop ("localScale", Vector3.one)
                        .Ease (EaseType.EaseOutCubic));
                }
            }));
    }

    private IEnumerator StateQuestBonusExit()
    {
        AnimationExit(ui_quest_bonus.transform);
        yield return null;
    }

    #endregion

    #region 레벨 업

    /// <summary>
    /// Hides the effect and contents, brings in the level-up panel after 0.5 seconds, then after
    /// another 0.5 shows three rows: user level, bc_max and friend_count_max, each as the new value
    /// plus the increase. Rows fade in over 0.5 seconds with delays of 0, 0.5 and 1 second, while
    /// each row's first child is raised 10 and, unless SKIP, tweened back down 10.
    /// </summary>
    private IEnumerator StateRankUpEnter()
    {
        GameObject goWindow = ui_rank_up.transform.FindChild("window").gameObject;
        Transform windowTransform = goWindow.transform;        
        GameObject rankUpObj = windowTransform.FindChild("ef_result_rankup_popub").gameObject;
        rankUpObj.SetActive(false);
        Transform contentsTransform = windowTransform.FindChild("contents");
        contentsTransform.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        ui_rank_up.SetActive(true);
        AnimationEnter(ui_rank_up.transform);

        yield return new WaitForSeconds(0.5f);
        rankUpObj.SetActive(true);
        ui_rank_up.GetComponent<Collider2D>().enabled = true;

        contentsTransform.gameObject.SetActive(true);
        UIWidget widgetContent1 = contentsTransform.FindChild("content_1").GetComponent<UIWidget>();
        UIWidget widgetContent2 = contentsTransform.FindChild("content_2").GetComponent<UIWidget>();
        UIWidget widgetContent3 = contentsTransform.FindChild("content_3").GetComponent<UIWidget>();

        UILabel labelNum1 = widgetContent1.transform.FindChild("label_num").GetComponent<UILabel>();
        UILabel labelNum2 = widgetContent2.transform.FindChild("label_num").GetComponent<UILabel>();
        UILabel labelNum3 = widgetContent3.transform.FindChild("label_num").GetComponent<UILabel>();

        // user_level 12 against a backup of 10 gives "12 [FD4F2A](+2)[-]", where the bracket tags
        // colour the increase in NGUI markup.
        string format = "{0} [FD4F2A](+{1})[-]";
        labelNum1.text = string.Format(format, userInfoCurrentData.user_level, userInfoCurrentData.user_level - userInfoBackupData.user_level);
        labelNum2.text = string.Format(format, userInfoCurrentData.bc_max, userInfoCurrentData.bc_max - userInfoBackupData.bc_max);
        labelNum3.text = string.Format(format, userInfoCurrentData.friend_count_max, userInfoCurrentData.friend_count_max - userInfoBackupData.friend_count_max);

        widgetContent1.alpha = 0f;
        widgetContent2.alpha = 0f;
        widgetContent3.alpha = 0f;

        HOTween.To(widgetContent1, 0.5f, new TweenParms()
            .Prop("alpha", 1f));
        HOTween.To(widgetContent2, 0.5f, new TweenParms()
            .Prop("alpha", 1f)
            .Delay(0.5f));
        HOTween.To(widgetContent3, 0.5f, new TweenParms()
            .Prop("alpha", 1f)
            .Delay(1f));

        // Raised first so the relative -10 tween below returns each child to where it started.
        widgetContent1.transform.GetChild(0).localPosition += new Vector3(0, 10f, 0);
        widgetContent2.transform.GetChild(0).localPosition += new Vector3(0, 10f, 0);
        widgetContent3.transform.GetChild(0).localPosition += new Vector3(0, 10f, 0);

        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            HOTween.To(widgetContent1.transform.GetChild(0), 0.4f, new TweenParms()
                .Prop("localPosition", new Vector3(0, -10f, 0), true)
                .Ease(EaseType.EaseOutCubic));
        }
        yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.5f);
        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            HOTween.To(widgetContent2.transform.GetChild(0), 0.4f, new TweenParms()
                .Prop("localPosition", new Vector3(0, -10f, 0), true)
                .Ease(EaseType.EaseOutCubic));
        }
        yield return new WaitForSeconds(SKIP == true ? 0.1f : 0.5f);
        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_GACHAR_CRYSTAL);
            HOTween.To(widgetContent3.transform.GetChild(0), 0.4f, new TweenParms()
                .Prop("localPosition", new Vector3(0, -10f, 0), true)
                .Ease(EaseType.EaseOutCubic));
        }
        yield return new WaitForSeconds(SKIP == true ? 0.2f : 0.5f);

        NextState = true;
        TouchScreen.SetActive (true);
    }

    private IEnumerator StateRankUpExit()
    {
        AnimationExit(ui_rank_up.transform);
        yield return null;
    }

    /// <summary>
    /// Before NextState it sets SKIP, completes tweens and forces every contents row to full alpha
    /// with its first child at local position zero; after NextState it closes the panel and hands
    /// over to NewFriendCheck.
    /// </summary>
    private void SkipRankUp()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateRankUp)
            return;

        FGSoundManager.Instance.PlayEFT (FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_rank_up.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive (false);
            NewFriendCheck ();
        }
        else
        {
            SKIP = true;
            HOTween.Complete();
            Transform t = ui_rank_up.transform.FindChild("window/contents").transform;
            for (int i = 0; i < t.childCount; i++) {
                UIWidget item = t.GetChild (i).GetComponent<UIWidget> ();
                item.alpha = 1;
                item.transform.GetChild (0).localPosition = Vector3.zero;
            }
        }
    }
    #endregion

    #region 등록

    /// <summary>
    /// Single-play helper panel: shows the helper character, its owner's nickname and level from
    /// the helper data, and the points for this help, taking help_friend_point when the status is
    /// Complete and help_recommend_point otherwise. Missing helper data shows placeholder text and
    /// zero points. The yes and no buttons appear only after 1.5 seconds.
    /// </summary>
    private IEnumerator StateFriendEnter()
    {
        yield return new WaitForSeconds(0.5f);
        
        ui_friend.SetActive(true);

        GameObject goFriendWindow = ui_friend.transform.FindChild("window").gameObject;

        // 유닛 이미지 부분 세팅
        UIUnitSlot unitSlot = goFriendWindow.transform.FindChild("ui_unit_slot").GetComponent<UIUnitSlot>();
        UILabel labelFriendName = goFriendWindow.transform.FindChild("friend_name").GetComponent<UILabel>();
        UIMainStatGage statGage = goFriendWindow.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
        UILabel friendpoint = goFriendWindow.transform.FindChild("friendPoint").GetComponent<UILabel>();
        UISprite attacktype = goFriendWindow.transform.FindChild("attacktype").GetComponent<UISprite>();

        attacktype.spriteName = friend.GetAttackTypeImgName();
        unitSlot.infoType = UIUnitSlot.InfoType.Level;
        unitSlot.SetUserCharacter(friend, true);
        unitSlot.onLongClick = OnClickUnitDetail;
        statGage.SetUserCharacter(friend, false);

        UILabel labelRank = goFriendWindow.transform.FindChild("Rank").GetComponent<UILabel>();

        ApiUserFriend apiUserFriend = Singleton<DataManager>.Instance.GetUserHelper(friend.UserUnit.user_oid);
        if (apiUserFriend != null)
        {
            labelFriendName.text = apiUserFriend.nickname;
            labelRank.text = string.Format("{0}", apiUserFriend.user_level);
            if (apiUserFriend.status == FriendStatus.Complete)
            {
                friendpoint.text = Singleton<AppManager>.Instance.appConfig.help_friend_point.ToString();
            }
            else
            {
                friendpoint.text = Singleton<AppManager>.Instance.appConfig.help_recommend_point.ToString();
            }
        }
        else
        {
            labelFriendName.text = "Helper Data is Null";
            labelRank.text = string.Format("{0:N0}", 0);
            friendpoint.text = "0";
        }
        AnimationEnter(ui_friend.transform);

        yield return new WaitForSeconds(1.5f);
        
        Transform windowTrans = ui_friend.transform.FindChild("window");
        // 네
        GameObject btnYes = windowTrans.FindChild("btn_yellow").gameObject;
        btnYes.SetActive(true);
        // Yes disables itself and sends a friend request. An API error shows the error popup and
        // an HTTP status error returns silently, leaving the state unchanged in both cases; only
        // on success does the Ok popup's callback move to StateGoLobby.
        btnYes.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            btnYes.GetComponent<UIButton>().enabled = false;
            Singleton<ApiManager>.Instance.ShowProgress = true;
            StartCoroutine(Singleton<ApiManager>.Instance.ApiSetFriendRequest(friend.UserUnit.user_oid,
                new VoidHttpResult(result =>
                {
                    Singleton<ApiManager>.Instance.ShowProgress = false;
                    if (result.isApiError)
                    {
                        Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
                        return;
                    }
                    else if (result.isHttpStatusError)
                    {
                        return;
                    }
                    else
                    {
                        if (result.isSuccess)
                        {
                            UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
                            popup.SetButtonType(UIPopupButtonType.Ok);
                            popup.SetIcon(UIPopupCommonWithIcon.IconType.Friend);
                            popup.PopupTextKey = "game_friend_request";
                            popup.onPopupMessage = (popupBase) =>
                            {
                                CurrentState = MVPUIState.StateGoLobby;
                                UIPopupBase.Pop(popupBase);
                            };
                        }
                    }
                })));
        }));
        // 아니오
        GameObject btnNo = windowTrans.FindChild("btn_red").gameObject;
        btnNo.SetActive(true);
        // No disables the yes button and goes straight to StateGoLobby.
        btnNo.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            btnYes.GetComponent<UIButton>().enabled = false;
            CurrentState = MVPUIState.StateGoLobby;

        }));

        yield return null;
    }

    private IEnumerator StateFriendExit()
    {
        AnimationExit(ui_friend.transform);
        yield return null;

    }
    #endregion

    #region 멀티 교류
    /// <summary>
    /// Fills one friend row per collected player and places the confirm button below the last row.
    /// The button is shown at once unless a relationship reward is pending, in which case it
    /// appears only after the reward popup returns Ok.
    /// </summary>
    private IEnumerator StateFriendMultiEnter()
    {
        yield return new WaitForSeconds (0.5f);

        ui_friend_multi.SetActive (true);
        // Rows are named by list index from friend_0 upwards.
        for (int i = 0; i < multiFriendInvite.Count; i++) {
            MultiFriendRequest (ui_friend_multi.transform.FindChild(string.Format("window/friend_{0}",i)), multiFriendInvite [i]);
        }
        AnimationEnter (ui_friend_multi.transform);
        // 확인
        GameObject btn_confirm = ui_friend_multi.transform.FindChild("window/btn_confirm").gameObject;
        // y = 280 - (count - 1) * 200: one row puts it at 280, two at 80, three at -120.
        btn_confirm.transform.localPosition = new Vector3 (0, 280 - (multiFriendInvite.Count - 1) * 200);
        btn_confirm.GetComponent<UIButton> ().onClick.Add (new EventDelegate(() => 
            {
                CurrentState = MVPUIState.StateGoLobby;
            }));

        // Lets the relationship bars finish their 1 second delay and 1 second tween before the
        // popup appears.
        if (isFriend == true) {
            yield return new WaitForSeconds (2f);
        }
        if (RELATIONSHIP_REWARD == true) {
            UIPopupRelationship popup = UIPopupBase.Push ("ui_popup_relationship") as UIPopupRelationship;
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitleKey = "relationship_reward";
            popup.SetRewardList (dataManager.RelationshipReward.li_relationship);
            popup.onPopupMessage = (popupBase) => {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
                    btn_confirm.SetActive (true);
                }
                UIPopupBase.Pop (popupBase);
            };
        } else {
            btn_confirm.SetActive (true);
        }
    }

    private IEnumerator StateFriendMultiExit()
    {
        AnimationExit(ui_friend_multi.transform);
        yield return null;
    }

    /// <summary>
    /// Fills one friend row for another player's character, taking the nickname from the room
    /// character whose Oid matches the unit's owner. A player who is not yet a friend gets a
    /// request button that greys out, disables itself and sends the request, with the same result
    /// handling as the single-play button but no state change. An existing friend gets the
    /// relationship bar and reward icon instead.
    /// </summary>
    private void MultiFriendRequest(Transform friendObj, UserCharacter friendCharacter){ 
        friendObj.gameObject.SetActive (true);
        UIUnitSlot unitslot = friendObj.transform.FindChild ("ui_unit_slot").GetComponent<UIUnitSlot> ();
        UILabel name = friendObj.transform.FindChild ("friend_name").GetComponent<UILabel> ();
        UIMainStatGage statGage = friendObj.transform.FindChild ("ui_stat_gage").GetComponent<UIMainStatGage> ();
        UISprite rewardIcon = friendObj.transform.FindChild ("reward_icon").GetComponent<UISprite> ();

        // 동료 닉네임 Receive
        for (int i = 0; i < dataManager.RoomCharacterList.Length; i++) {
            // Null room entries are skipped; if no entry matches, the name label keeps its
            // previous text.
            if (dataManager.RoomCharacterList [i] != null && dataManager.RoomCharacterList [i].Oid == friendCharacter.UserUnit.user_oid) {
                name.text = dataManager.RoomCharacterList [i].NickName;
                break;
            }
        }
        UIButton btnYes = friendObj.FindChild ("btn_friend").GetComponent<UIButton>();
        // 등록 경험치
        UIProgressBar progress = friendObj.FindChild ("ui_friend_point").GetComponent<UIProgressBar>();
        if (dataManager.GetUserFriend (friendCharacter.UserUnit.user_oid) == null) {
            // 등록하기 버튼 event bind
            btnYes.gameObject.SetActive (true);
            progress.gameObject.SetActive (false);
            btnYes.onClick.Add(new EventDelegate(() => {
                btnYes.enabled = false;
                btnYes.GetComponent<UISprite>().color = Color.gray;
                Singleton<ApiManager>.Instance.ShowProgress = true;
                StartCoroutine(Singleton<ApiManager>.Instance.ApiSetFriendRequest(friendCharacter.UserUnit.user_oid, new VoidHttpResult(result => {
                    Singleton<ApiManager>.Instance.ShowProgress = false;
                    if (result.isApiError) {
                        Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
                        return;
                    }
                    if (result.isHttpStatusError) {
                        return;
                    }
                    if (result.isSuccess) {
                        UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
                        popup.SetButtonType(UIPopupButtonType.Ok);
                        popup.SetIcon(UIPopupCommonWithIcon.IconType.Friend);
                        popup.PopupTextKey = "game_friend_request";
                        popup.onPopupMessage = (popupBase) => {
                            UIPopupBase.Pop(popupBase);
                        };
                    }
                })));
            }));
        } else {
            isFriend = true;
            btnYes.gameObject.SetActive (false);
            progress.gameObject.SetActive (true);
            // rspoint is divided by 100 for the bar, so 40 gives 0.4 and 100 fills it.
            progress.value = dataManager.GetUserFriend (friendCharacter.UserUnit.user_oid).rspoint/100f;
            // Only the first relationship entry for this friend is used. A bar not yet full tweens
            // to the new rspoint after 1 second and shows the success mark only if it ends at
            // exactly 1; a bar already full shows the success and get marks at once.
            for (int i = 0; i < dataManager.RelationshipReward.li_relationship.Length; i++) {
                if (dataManager.RelationshipReward.li_relationship [i].friend_oid == friendCharacter.UserUnit.user_oid) {
                    if (progress.value != 1f) {
                        HOTween.To (progress, 1f, new TweenParms ().Prop ("value", dataManager.RelationshipReward.li_relationship [i].rspoint/100f).Delay (1f).OnComplete (delegate() {
                            if (progress.value == 1f) {
                                progress.transform.FindChild ("sucess").gameObject.SetActive (true);
                            }
                        }));
                    } else {
                        progress.transform.FindChild ("sucess").gameObject.SetActive (true);
                        rewardIcon.transform.FindChild ("get").gameObject.SetActive (true);
                    }
                    // Once any friend's entry has is_rspoint_achieve, RELATIONSHIP_REWARD stays
                    // true for the remaining rows.
                    if (RELATIONSHIP_REWARD == false) {
                        RELATIONSHIP_REWARD = dataManager.RelationshipReward.li_relationship [i].is_rspoint_achieve;
                    }
                    // Known reward types show a matching icon; any other value is treated as a
                    // character id, the icon is hidden and a 0.6-scale unit slot of that character
                    // is added under it.
                    switch ((RewardType)dataManager.RelationshipReward.li_relationship [i].rspoint_reward_oid) {
                    case RewardType.CRYSTAL:
                        rewardIcon.enabled = true;
                        rewardIcon.spriteName = "icon_crystal";
                        rewardIcon.MakePixelPerfect ();
                        break;
                    case RewardType.GOLD:
                        rewardIcon.enabled = true;
                        rewardIcon.spriteName = "icon_gold_l";
                        rewardIcon.MakePixelPerfect ();
                        break;
                    case RewardType.FRIENDPOINT:
                        rewardIcon.enabled = true;
                        rewardIcon.spriteName = "icon_f-point";
                        rewardIcon.MakePixelPerfect ();
                        break;
                    case RewardType.AP:
                        rewardIcon.enabled = true;
                        rewardIcon.spriteName = "icon_ap";
                        rewardIcon.MakePixelPerfect ();
                        break;
                    default:
                        rewardIcon.enabled = false;
                        ExCharacterData exportCharacterData = Singleton<DataManager>.Instance.GetExportCharacter (dataManager.RelationshipReward.li_relationship [i].rspoint_reward_oid);
                        UIUnitSlot subSoultUnitSlot = UIUnitSlot.AddUnitSlot (rewardIcon.transform);
                        subSoultUnitSlot.transform.localScale = new Vector3 (0.6f, 0.6f);
                        subSoultUnitSlot.infoType = UIUnitSlot.InfoType.None;
                        subSoultUnitSlot.SetUserCharacter (new UserCharacter (exportCharacterData), true);
                        break;
                    }
                    break;
                }
            }
        }
        // 등록 캐릭터 정보 표시
        unitslot.infoType = UIUnitSlot.InfoType.Level;
        unitslot.SetUserCharacter (friendCharacter, true);
        unitslot.onLongClick = OnClickUnitDetail;
        statGage.SetUserCharacter (friendCharacter, false);
    }
    #endregion

    #region Exit
    /// <summary>
    /// Fades the reward BGM, waits half a second and loads the main scene; unlike StateGoLobbyEnter
    /// it shows no popups or black fade.
    /// </summary>
    private IEnumerator StateExitEnter()
    {
        yield return null;

        // CrossFade가 가능하면 적용한다.
        int audio_id = Singleton<FGSoundManager>.Instance.GetPlayingID(FGSoundDefine.BGM_REWORD);
        Singleton<FGSoundManager>.Instance.FadeToVolume(audio_id, 0.5f, 0, 0f);
                
        yield return new WaitForSeconds(0.5f);

        LoadMainGNBScene();
    }
    #endregion

    #region GoLobby
    /// <summary>
    /// Shows the chapter reward popup and then the new novel popup when due, each fully awaited,
    /// then fades the BGM, fades the black cover in over 1 second after a 0.5 second delay, and
    /// loads the main scene once those 1.5 seconds have passed.
    /// </summary>
    private IEnumerator StateGoLobbyEnter()
    {
        if (dataManager.ChapterReward.is_achieve) {
            // 챕터 리워드 보상 팝업
            yield return StartCoroutine (ChapterRewardPopup ());
        }
        if (dataManager.CheckNewNovel) {
            // 신규 야담 체크
            yield return StartCoroutine(NewNovelPopup());
        }
        // CrossFade가 가능하면 적용한다.
        int audio_id = Singleton<FGSoundManager>.Instance.GetPlayingID(FGSoundDefine.BGM_REWORD);
        Singleton<FGSoundManager>.Instance.FadeToVolume(audio_id, 0.5f, 0, 0f);
        ui_black.SetActive(true);
        UISprite spriteRectBlack = ui_black.GetComponentInChildren<UISprite>();
        spriteRectBlack.alpha = 0;
        HOTween.To(spriteRectBlack, 1f, new TweenParms().Prop("alpha", 1f).Delay(0.5f));

        yield return new WaitForSeconds(1.5f);

        LoadMainGNBScene();
    }

    /// <summary>
    /// Only an Ok message sets NextStep and ends the wait; the popup is popped on any message.
    /// </summary>
    private IEnumerator ChapterRewardPopup() {
        bool NextStep = false;
        UIPopupRelationship popup = UIPopupBase.Push ("ui_popup_relationship") as UIPopupRelationship;
        popup.popupTween = UIPopupTween.Tween;
        popup.PopupTitleKey = "chapter_reward";
        popup.SetRewardItem (dataManager.ChapterReward);
        popup.onPopupMessage = (popupBase) => {
            if(popupBase.popupParam.msg == UIPopupMsg.Ok) {
                NextStep = true;
            }
            UIPopupBase.Pop(popupBase);
        };
        while (!NextStep) {
            yield return null;
        }
        yield return null;
    }

    private IEnumerator NewNovelPopup() {
        bool NextStep = false;
        // Cleared before the popup is pushed, so the same new novel is announced once.
        dataManager.CheckNewNovel = false;
        UIPopupNewNovel novelPopup = UIPopupBase.Push ("ui_popup_new_novel") as UIPopupNewNovel;
        novelPopup.popupTween = UIPopupTween.None;
        novelPopup.onPopupMessage = (popupBase) => {

            NextStep = true;
            UIPopupBase.Pop(popupBase);
        };
        while (!NextStep) {
            yield return null;
        }
        yield return null;
    }
#endregion

    /// <summary>
    /// Animates one slot's exp bar from the pre-battle character held by the slot to
    /// finalUserCharacter and calls finish once when done. The gain label is the difference in
    /// exp_now_total: 1200 before and 1500 after shows "[+300]". Another player's unit shows its
    /// friend marker instead of the bar, labelled GUEST unless the friendship is Complete; a
    /// max-level unit fills the bar; otherwise the bar moves to finalUserCharacter.expRatio, or,
    /// when the total reaches the slot's exp_max_total, fills, raises the slot's character and
    /// calls this method again.
    /// </summary>
    public void UpdateExpAndLevel(UIUnitSlot _unitslot, ExpInfo _expInfo, UserCharacter finalUserCharacter, OnFinish finish)
    {
        _expInfo.getExp.text = string.Format("[+{0:N0}]", finalUserCharacter.exp_now_total - _unitslot.userCharacter.exp_now_total);
        // 다른 유저의 캐릭터인 경우
        if (finalUserCharacter.UserUnit.user_oid != (long)Singleton<AppManager>.Instance.userInfo.user_oid) {
            // A unit whose owner user_oid differs from the local user's is treated as another
            // player's.
            _unitslot.transform.FindChild("ui_slot_frame/friend").gameObject.SetActive(true);
            _unitslot.transform.FindChild("ui_slot_frame/ui_exp").gameObject.SetActive(false);
            _unitslot.infoType = UIUnitSlot.InfoType.None;
            _unitslot.SetUserCharacter(finalUserCharacter, true);

            ApiUserFriend friend = dataManager.GetUserFriend(finalUserCharacter.UserUnit.user_oid);
            if (friend == null || friend.status != FriendStatus.Complete) {
                _unitslot.transform.FindChild("ui_slot_frame/friend").GetComponent<UILabel>().text = "[b]GUEST";
            }

            finish();
            return;
        }

        // 최고레벨인 경우
        if (_unitslot.userCharacter.IsMaxLevel())
        {
            // A max-level unit just shows a full bar and ends the chain.
            _expInfo.exp.value = 1.0f;
            finish();
            return;
        }

        // 레벨 업 되는 경우
        if (_unitslot.userCharacter.exp_max_total <= finalUserCharacter.exp_now_total)
        {
            // With exp_max_total 1400 and a final total of 1500 the bar fills over 1 second, then
            // the slot's character is set to 1400, restat and redrawn, and after the level-up
            // flash and a 0.6 second pause the method runs again against the updated character.
            HOTween.To(_expInfo.exp, 1.0f, new TweenParms()
                .Prop("value", 1.0f)
                .OnComplete(delegate
            {
                // The slot character takes exp_max_total as both its exp_now_total and its unit's
                // total exp before its stats are recomputed and the slot redrawn.
                _unitslot.userCharacter.exp_now_total = _unitslot.userCharacter.exp_max_total;
                _unitslot.userCharacter.UserUnit.unit_total_exp = _unitslot.userCharacter.exp_max_total;
                _unitslot.userCharacter.SetCurrentUnitStat();
                _unitslot.ApplyUintData();
                UISprite levelUp = _expInfo.exp.transform.FindChild("level up").GetComponent<UISprite>();
                Sequence seq = new Sequence();
                // When the level-up sprite is still visible from an earlier pass, its fade tween
                // is killed and its animation restarted; otherwise activating it shows it. Either
                // way it fades out over 1 second after a 1 second delay and is then deactivated.
                seq.AppendCallback(delegate() { 
                    if (levelUp.gameObject.activeInHierarchy)
                    {
                        // 활성화 된 상태로 Update 해야하는 경우
                        HOTween.Kill(levelUp);
    
                        levelUp.alpha = 1f;
                        levelUp.GetComponent<Animation>().Play("level up_ani");
                    }
                    else
                    {
                        levelUp.gameObject.SetActive(true);
                    }
                    HOTween.To(levelUp, 1.0f, new TweenParms().Prop("alpha", 0f).Delay(1f).OnComplete(delegate() {
                        levelUp.gameObject.SetActive(false);
                    } ));
                });
                // 0.5 seconds after the flash starts the bar resets to 0, and 0.1 seconds later
                // the next pass begins.
                seq.AppendInterval(0.5f);
                seq.AppendCallback(delegate () {
                    _expInfo.exp.value = 0.0f;
                });
                seq.AppendInterval(0.1f);
                seq.AppendCallback(delegate () {
                    UpdateExpAndLevel(_unitslot, _expInfo, finalUserCharacter, finish);
                });
                seq.Play();
            }));
        }
        // 레벨업이 안되는 경우
        else
        {
            // No level boundary left: the bar moves to the final ratio and the chain ends.
            HOTween.To(_expInfo.exp, 1.0f, new TweenParms()
                .Prop("value", finalUserCharacter.expRatio)
                .OnComplete(delegate
            {
                finish();
            }));
        }
    }
    /// <summary>
    /// Picks the state after the bonus or level-up panels. Single play outside tutorial mode goes
    /// to StateFriend when the helper's owner passes IsNewFriendCheck. Multiplay collects every
    /// slot's character whose owner is not the local user, skipping owners already collected, and
    /// goes to StateFriendMulti if any were found. Every other case goes to StateGoLobby.
    /// </summary>
    private void NewFriendCheck () {
        if (dataManager.IsMultiPlay == false && dataManager.IsTutorialMode == false && dataManager.IsNewFriendCheck (friend.UserUnit.user_oid)) {
            CurrentState = MVPUIState.StateFriend;
        } else if (dataManager.IsMultiPlay == true) {
            for (int i = 0; i < playUnitSlots.Length; i++) {
                if (((long)Singleton<AppManager>.Instance.userInfo.user_oid) != playUnitSlots[i].userCharacter.UserUnit.user_oid) {
                    // isOverlap stays true only when no collected character has this owner's
                    // user_oid, and only then is the character added, so two slots of the same
                    // other player give one entry.
                    bool isOverlap = true;
                    for (int j = 0; j < multiFriendInvite.Count; j++) {
                        if(multiFriendInvite[j].UserUnit.user_oid == playUnitSlots[i].userCharacter.UserUnit.user_oid) {
                            isOverlap = false;
                        }
                    }
                    // 중복 체크
                    if (isOverlap) {
                        multiFriendInvite.Add (playUnitSlots [i].userCharacter);
                    }
                }
            }
            if (multiFriendInvite.Count > 0) {
                CurrentState = MVPUIState.StateFriendMulti;
            } else {
                CurrentState = MVPUIState.StateGoLobby;
            }
        } else {
            CurrentState = MVPUIState.StateGoLobby;
        }
    }

    /// <summary>
    /// The layer mode is a static field set before the load, so it is already in place when the
    /// main scene starts.
    /// </summary>
    void LoadMainGNBScene()
    {
        MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
        Application.LoadLevel(SceneMode.MainGNB.ToString());
    }

    /// <summary>
    /// The gain label and exp progress bar of one play slot, both under ui_slot_frame/ui_exp.
    /// </summary>
    public class ExpInfo
    {
        public UILabel getExp;
        public UIProgressBar exp;
    }
    /// <summary>
    /// Slide-in used by every panel except the result panel. Optional top_bar, title1 and title2
    /// under "top" start turned 90 degrees about X and rotate flat; the window fades from 0 to 1
    /// alpha while moving back from a 640 offset to where it was; an optional background fades from
    /// 0.01 to 0.5. Every tween waits 0.2 seconds and runs 0.6 seconds.
    /// </summary>
    private void AnimationEnter(Transform targetTransform)
    {
        Transform ui_mission_rank_top = targetTransform.FindChild("top");
        // 타이틀 애니메이션
        if (ui_mission_rank_top)
        {
            Transform ui_top_bar = ui_mission_rank_top.FindChild("top_bar");
            Transform ui_title1 = ui_mission_rank_top.FindChild("title1");
            Transform ui_title2 = ui_mission_rank_top.FindChild("title2");
            if (ui_top_bar)
            {
                ui_top_bar.localRotation = Quaternion.Euler(90f, 0f, 0f);
                HOTween.To(ui_top_bar, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(Vector3.zero))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
            if (ui_title1)
            {
                ui_title1.localRotation = Quaternion.Euler(90f, 0f, 0f);
                HOTween.To(ui_title1, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(Vector3.zero))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
            if (ui_title2)
            {
                ui_title2.localRotation = Quaternion.Euler(90f, 0f, 0f);
                HOTween.To(ui_title2, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(Vector3.zero))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
        }

        GameObject goWindow = targetTransform.FindChild("window").gameObject;
        UIWidget widgetWindow = goWindow.GetComponent<UIWidget>();
        // A UIWidget is added when the window has none so its alpha can be tweened; AnimationExit
        // reads the same component.
        if (widgetWindow == null)
        {
            widgetWindow = goWindow.AddComponent<UIWidget>();
        }

        // 창 애니메이션
        widgetWindow.alpha = 0f;
        HOTween.To(widgetWindow, 0.6f, new TweenParms().Prop("alpha", 1)
            .Delay(0.2f)
            .Ease(EaseType.EaseOutCubic));

        // Shifted 640 right first, so the relative -640 tween returns it to its original spot.
        goWindow.transform.localPosition += new Vector3(640f, 0f, 0f);
        HOTween.To(goWindow.transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3(-640f, 0f, 0f), true)
            .Delay(0.2f)
            .Ease(EaseType.EaseOutCubic));

        Transform ui_mission_rank_bg = targetTransform.FindChild("background");
        // 배경 애니메이션
        if (ui_mission_rank_bg)
        {
            UISprite spriteRectBG = ui_mission_rank_bg.GetComponent<UISprite>();
            spriteRectBG.alpha = 0.01f;

            HOTween.To(spriteRectBG, 0.6f, new TweenParms()
                .Prop("alpha", 0.5f)
                .Delay(0.2f)
                .Ease(EaseType.EaseOutCubic));
        }
    }

    /// <summary>
    /// Reverse of AnimationEnter: titles rotate to -90 degrees about X, the window fades out and
    /// moves a further 640 left, the background fades to 0.01, and the panel is deactivated 0.5
    /// seconds later through SetActive.
    /// </summary>
    private void AnimationExit(Transform targetTransform)
    {
        Transform ui_mission_rank_top = targetTransform.FindChild("top");
        // 타이틀 애니메이션
        if (ui_mission_rank_top)
        {
            Transform ui_top_bar = ui_mission_rank_top.FindChild("top_bar");
            Transform ui_title1 = ui_mission_rank_top.FindChild("title1");
            Transform ui_title2 = ui_mission_rank_top.FindChild("title2");
            if (ui_top_bar)
            {
                HOTween.To(ui_top_bar, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(-90f, 0f, 0f))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
            if (ui_title1)
            {
                HOTween.To(ui_title1, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(-90f, 0f, 0f))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
            if (ui_title2)
            {
                HOTween.To(ui_title2, 0.6f, new TweenParms()
                    .Prop("localRotation", Quaternion.Euler(-90f, 0f, 0f))
                    .Delay(0.2f)
                    .Ease(EaseType.EaseOutCubic));
            }
        }

        GameObject goWindow = targetTransform.FindChild("window").gameObject;
        UIWidget widgetWindow = goWindow.GetComponent<UIWidget>();
        // 창 애니메이션
        HOTween.To(widgetWindow, 0.6f, new TweenParms().Prop("alpha", 0)
            .Delay(0.2f)
            .Ease(EaseType.EaseOutCubic));
        HOTween.To(goWindow.transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3(-640f, 0f, 0f), true)
            .Delay(0.2f)
            .Ease(EaseType.EaseOutCubic));

        Transform ui_mission_rank_bg = targetTransform.FindChild("background");
        UISprite spriteRectBG;
        // 배경 애니메이션
        if (ui_mission_rank_bg)
        {
            spriteRectBG = ui_mission_rank_bg.GetComponent<UISprite>();

            HOTween.To(spriteRectBG, 0.6f, new TweenParms()
                .Prop("alpha", 0.01f)
                .Delay(0.2f)
                .Ease(EaseType.EaseOutCubic));
        }

        SetActive(targetTransform);
    }

    /// <summary>
    /// Runs the deactivation on a coroutine so the exit tweens keep playing meanwhile.
    /// </summary>
    private void SetActive(Transform _obj)
    {
        StartCoroutine(Obj_ActiveFalse(_obj));
    }
    private IEnumerator Obj_ActiveFalse(Transform _obj)
    {
        yield return new WaitForSeconds(0.5f);

        _obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Result sequence states in the order of the usual path; StateRankUp, StateFriend and
    /// StateFriendMulti are passed over when their conditions fail.
    /// </summary>
    private enum MVPUIState
    {
        StateIntro,
        StateTitle,
        StateMissionRank,
        StateQuestBonus,
        StateRankUp,
        StateFriend,
        StateFriendMulti,
        StateExit,
        StateGoLobby
    }

    /// <summary>
    /// Per-result totals; missionCleard has four flags, all cleared in OnAwake.
    /// </summary>
    private class ResultMissionData
    {
        #region param
        public long coin;
        public int exp;
        public bool[] missionCleard = new bool[4];
        public StageRank stageRank;
        #endregion
    }
    /// <summary>
    /// Completion callback passed through every pass of UpdateExpAndLevel.
    /// </summary>
    public delegate void OnFinish();
}
