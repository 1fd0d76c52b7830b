/*
 * Runs the stage side of a battle: it places mobs and plays their entrance, rolls and spawns field
 * items, hands the turn to the next unit, pushes overlapping units apart, and reports round, clear
 * and game-over state. Most methods read or write the shared `data` record, which links pairs of
 * calls that must run in order: PlaceMobs sets the default positions that EnterMobs animates
 * toward, and RollGameItemSpawn fills `data.gameItemSpawnData`, which SpawnGameItem then uses up.
 * LoadFence must run before SetAnimationFenceAttack, and LoadBG and TranslateBG both move the same
 * background object. In multiplayer, MakeNetworkUserList builds the user list that all later
 * lookups, connection lists and ownership changes depend on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using System.IO;
using System;
using System.Linq;
using System.Xml.Serialization;
using VELRALIX.Game;

public partial class GameManager : StateMachineBase
{
    #region User OID
    /// <summary>
    /// Set from the first entry of the network user list. It serves as the fallback owner for units
    /// whose owner is no longer connected.
    /// </summary>
    long HostUserOid { get { return _hostUserOid; } set { _hostUserOid = value; } }

    public long MyUserOid { get { return _myUserOid; } set { _myUserOid = value; } }
    #endregion

    /// <summary>
    /// Only a fresh stage assigns mob positions; a stage loaded from a save keeps the positions it
    /// was loaded with.
    /// </summary>
    IEnumerator PlaceMobs()
    {
        if (!IsLoadFromSaveFile)
        {
            List<Unit> activeUnitList = EntityManager.ActiveUnitList;
            // mobCount is a 1-based slot counter and is pre-incremented, so the first mob reads
            // slot 1. The break fires once the counter passes 5, so at most six mobs get a
            // position and any mobs after them keep their current one.
            for (int mobCount = 0, i = 0; i < activeUnitList.Count; i++)
            {
                Unit unit = activeUnitList[i];
                if (unit.IsMob)
                {
                    unit.DefulatCenterPosition = GameUtil.UserPositionToGamePosition(data.currentExportPositionData.GetMobPosition(++mobCount));
                    // Parks the mob off screen until EnterMobs moves it in.
                    unit.CenterPosition = new Vector3(-10, -10, 0);
                    if (mobCount > 5)
                        break;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// General mobs slide in first and bosses get a staged entrance afterward. Mob status UI is
    /// shown only after every entrance has finished.
    /// </summary>
    IEnumerator EnterMobs()
    {
        List<Unit> activeUnitList = EntityManager.ActiveUnitList;
        List<Unit> generalMobList = activeUnitList.Where(m => m.IsMob && !m.Mob.IsBoss).ToList();
        List<Unit> bossMobList = activeUnitList.Where(m => m.IsMob &&  m.Mob.IsBoss).ToList();

        float delay = 0;
        for (int i = 0; i < generalMobList.Count; i++)
        {
            Unit unit = generalMobList[i];
            // Each mob starts 7 units to the right of its default spot and faces left while it
            // walks in.
            unit.CenterPosition = unit.DefulatCenterPosition + new Vector3(7f, 0);
            unit.LookAtDirection = Vector3.left;
            // The start delay grows by 0.2 s per mob, so with three mobs they set off at 0, 0.2
            // and 0.4 s. Facing is read from the slot data with a 1-based index.
            unit.MoveTo(unit.DefulatCenterPosition, delay, data.currentExportPositionData.GetMobDirection(i + 1));
            unit.CheckAnimationDirection();
            delay += 0.2f;
        }

        // Gives the slide-in animations time to play before the boss sequence starts.
        yield return new WaitForSeconds(1.5f);

        // The boss track starts only if it isn't already playing, so a track that is already
        // running is not restarted.
        if (bossMobList.Count > 0)
        {
            CachedSoundManager.StopAll();
            if (false == Singleton<FGSoundManager>.Instance.IsPlaying(GetBGMNameBossBattle()))
                Singleton<FGSoundManager>.Instance.PlayBGM(GetBGMNameBossBattle(), true);

            ShowGroundRectBlack();
            yield return StartCoroutine(ShowUIAniBossWarning());
        }

        // Each boss takes about 4 s in turn: zoom and jump, 1 s wait, cut-in and shake, 2 s wait,
        // zoom back out, 1 s wait. Bosses never play in parallel.
        for (int i = 0; i < bossMobList.Count; i++)
        {
            Unit unit = bossMobList[i];

            unit.CenterPosition = unit.DefulatCenterPosition;
            Vector3 bossPosCenter = unit.DefulatCenterPosition;
            // Aims the zoom one unit below the boss's center.
            bossPosCenter.y--;
            CameraExtension.ZoomCamera(bossPosCenter, 2, 1, 1, Holoville.HOTween.EaseType.EaseInQuint, Holoville.HOTween.EaseType.EaseInQuint);
            unit.gameObject.SetActive(true);
            unit.ShowJump();
            unit.LookAtDirection = data.currentExportPositionData.GetMobDirection(i + 1);
            unit.CheckAnimationDirection();
            ShowBossHP(unit);
            yield return new WaitForSeconds(1f);

            StartCoroutine(ShowCutInBoss(unit));
            CameraExtension.Shake(0.5f, 0.1f, 0.06f);

            unit.PlaySound(Unit.UnitSoundEffectType.Boss);
            yield return new WaitForSeconds(2f);

            HideGroundRectBlack();
            CameraExtension.ZoomCamera(Vector3.zero, 1, 0.5f, 0.5f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);

            yield return new WaitForSeconds(1f);

            // Facing is set again after the cut-in, which leaves the boss facing its slot
            // direction.
            unit.LookAtDirection = data.currentExportPositionData.GetMobDirection(i + 1);
            unit.CheckAnimationDirection();
        }

        for (int i = 0; i < activeUnitList.Count; i++)
        {
            Unit unit = activeUnitList[i];
            if (unit.IsMob)
            {
                unit.Mob.ShowUIMobStatus();
            }
        }
    }



    /// <summary>
    /// Uses up a pending spawn that RollGameItemSpawn recorded. An item id of 0 counts as no item.
    /// </summary>
    void SpawnGameItem()
    {
        if (data.gameItemSpawnData != null && data.gameItemSpawnData.itemId != 0)
        {
            GameItemSpawnData itemSpawnData = data.gameItemSpawnData;
            GameItemData itemData = CachedDataManager.GetGameItemDataById(itemSpawnData.itemId);
            if (itemData != null)
            {
                GameItem item = EntityManager.CreateGameItem(itemData);
                // spawnIndex was drawn from the range 0 to spawnPositionList.Count, so it points
                // at an existing entry.
                item.transform.position = data.spawnPositionList[(int)(itemSpawnData.spawnIndex)];
                GameObject parentObject = GameObject.Find("Entities");
                item.transform.parent = parentObject.transform;
            }
            // Clears the pending spawn even when no item data was found, so a bad id is not
            // retried.
            data.gameItemSpawnData = null;
        }
    }

    /// <summary>
    /// One roll a user turn, from the stage's items on a random cell of the spawn grid;
    /// gameItemSpawnTurn keeps a resumed turn from rolling again.
    /// </summary>
    void RollGameItemSpawn()
    {
        if (data.gameItemSpawnTurn == data.currentTurn)
            return;

        data.gameItemSpawnTurn = data.currentTurn;
        // A null result means this roll spawns nothing, and the turn is still marked as rolled.
        GameItemData itemData = data.randomSelectGameItemData.GetItem();
        if (itemData != null)
        {
            data.gameItemSpawnData = new GameItemSpawnData();
            data.gameItemSpawnData.itemId = itemData.id;
            // The int overload of Random.Range excludes its upper bound. With 9 spawn positions,
            // for example, the index falls in 0–8.
            data.gameItemSpawnData.spawnIndex = UnityEngine.Random.Range(0, data.spawnPositionList.Count);
        }
    }

    /// <summary>
    /// The order matters: NextUnit must be read into ActiveUnit before it is replaced by the new
    /// active unit's own successor.
    /// </summary>
    void ChangeActiveUnit()
    {
        ActiveUnit = NextUnit;
        NextUnit = ActiveUnit.NextUnit;

        AttackUnit = ActiveUnit;
        AttackUnit.Attacker = true;
        // Clears the feedback the new attacker collected earlier, so only this turn's results are
        // kept.
        AttackUnit.feedbackData.Reset();
    }

    /// <summary>
    /// Moves overlapping units and walls apart a little each frame, for up to 150 frames, until
    /// nothing overlaps.
    /// </summary>
    IEnumerator ProcessPenetration()
    {
        List<Unit> activeUnitList = EntityManager.ActiveUnitList;

        bool contact = true;

        int loopCount = 0;

        float processPenetrationCheckTime = 0;

        while (true)
        {
            contact = false;
            // Every ordered pair is visited, so each overlapping pair is pushed twice per frame,
            // once from each side.
            for (int i = 0; i < activeUnitList.Count; i++)
            {
                Unit unitA = activeUnitList[i];

                for (int j = 0; j < activeUnitList.Count; j++)
                {
                    Unit unitB = activeUnitList[j];
                    if (unitA == unitB)
                        continue;

                    float distance = Vector3.Distance(unitA.CenterPosition, unitB.CenterPosition);

                    float unitARadius = unitA.Radius;
                    float unitBRadius = unitB.Radius;

                    if (distance <= (unitARadius) + (unitBRadius))
                    {
                        Vector3 dxy = unitA.CenterPosition - unitB.CenterPosition;

                        float penetrationDistance = unitARadius + unitBRadius - distance;
                        // Each unit takes half the overlap plus 0.01. For example, radii of 0.5
                        // and 0.5 at a distance of 0.8 give a penetration of 0.2 and a push of
                        // 0.11.
                        float moveToDistance = penetrationDistance * 0.5f + 0.01f;
                        contact = true;

                        float angleAB = Mathf.Atan2(dxy.y, dxy.x);
                        float angleBA = Mathf.Atan2(-dxy.y, -dxy.x);

                        // The push is clamped per axis (±0.018 on x, ±0.015 on y) and then lerped
                        // at 0.6. A 0.11 push along x therefore moves the unit only 0.0108 this
                        // visit, which is why many frames may be needed.
                        unitA.CenterPosition = Vector3.Lerp(unitA.CenterPosition, unitA.CenterPosition +
                                new Vector3(Mathf.Clamp((moveToDistance * (Mathf.Cos(angleAB))), -0.018f, 0.018f),
                                  Mathf.Clamp((moveToDistance * (Mathf.Sin(angleAB))), -0.015f, 0.015f), 0), 0.6f);

                        unitB.CenterPosition = Vector3.Lerp(unitB.CenterPosition, unitB.CenterPosition +
                                new Vector3(Mathf.Clamp((moveToDistance * (Mathf.Cos(angleBA))), -0.018f, 0.018f),
                                  Mathf.Clamp((moveToDistance * (Mathf.Sin(angleBA))), -0.015f, 0.015f), 0), 0.6f);
                    }
                }
            }


            // Wall contacts also keep the loop going, so a unit pressed against a wall holds the
            // loop open until the cap.
            contact |= ResolveWallCollisions();

            loopCount += 1;
            // The 150-frame cap ends the loop even if overlaps remain.
            if (contact == false || loopCount >= 150)
            {
                break;
            }
            processPenetrationCheckTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Starts three endless watcher coroutines and returns without waiting for them. They run until
    /// the owning behaviour stops them.
    /// </summary>
    IEnumerator StartCheck()
    {
        StartCoroutine(CheckEntitySorting());
        StartCoroutine(CheckInput());
        StartCoroutine(CheckDog());
        yield return null;
    }

    IEnumerator CheckEntitySorting()
    {
        while (true)
        {
            EntityManager.ComputeEntitySortingLayer();
            // Resumes after the frame has rendered, so the sorting computed here applies from the
            // next frame.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// On other platforms the coroutine ends at once and no back-key handling runs.
    /// </summary>
    IEnumerator CheckInput()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            while (true)
            {
                // Unity reports the Android back button as Escape. An open popup handles it first,
                // and pause opens only when the menu button is both visible and enabled.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    UIPopupBase popup = UIPopupBase.CurrentPopup();
                    if (popup != null)
                    {
                        popup.OnKeyBack();
                    }
                    else
                    {
                        if (uiData.uiMenuButton.gameObject.activeSelf && uiData.uiMenuButton.isEnabled)
                        {
                            GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));
                            ShowPopupPause();
                        }
                    }
                }
                yield return null;
            }
        }
    }

    IEnumerator CheckGC()
    {
        while (true)
        {
            // Forces a full collection on every 30th frame while checking each frame.
            if (Time.frameCount % 30 == 0)
                System.GC.Collect();
            yield return null;
        }
    }

    IEnumerator CheckDog()
    {
        bool dog = false;

        int oldUserHP = 0;
        while (true)
        {
            // oldUserHP only rises, so feedback.userHP records the highest HP seen rather than the
            // current value.
            if (Unit.UserHP > oldUserHP)
            {
                oldUserHP = Unit.UserHP;
                feedback.userHP = oldUserHP;
            }

            // HP above the maximum is clamped back down on the next 0.1 s poll.
            if (Unit.UserHP > Unit.UserMaxHP)
            {
                dog = true;
                Unit.UserHP = Unit.UserMaxHP;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Only the final round can clear the game, and it does so when that round ends.
    /// </summary>
    public bool IsGameClear()
    {
        if (IsFinalRound)
            return IsRoundEnd();

        return false;
    }

    public bool IsRoundEnd()
    {
        List<Unit> activeUnitList = EntityManager.ActiveUnitList;
        List<Unit> mobUnitList = EntityManager.MobUnitList;

        bool roundEnd = true;

        Unit unit;

        // In a boss round only bosses count: the round ends when no boss in the mob list is awake,
        // whatever the state of regular mobs.
        if (IsBossRound)
        {
            //Boss roundEnd
            for (int i = 0; i < mobUnitList.Count; i++)
            {
                unit = mobUnitList[i];
                if (unit.Mob.IsBoss && !unit.Sleep)
                {
                    roundEnd = false;
                    break;
                }
            }
        }
        else
        {
            // Otherwise the round ends when no active mob is alive. An empty list also counts as
            // ended.
            for (int i = 0; i < activeUnitList.Count; i++)
            {
                unit = activeUnitList[i];
                if (unit.IsMob)
                {
                    if (unit.IsAlive)
                    {
                        roundEnd = false;
                        break;
                    }
                }
            }
        }

        return roundEnd;
    }

    public bool IsGameEnd()
    {
        return Unit.UserHP <= 0;
    }

    /// <summary>
    /// The ready FX and sound play on every call. The skill area and window open only when showUI
    /// is set and the window isn't already in view.
    /// </summary>
    void UltimateSkillOn(Unit target, bool showUI, bool callMessage = false)
    {
        target.ShowFXReadySkill();

        if (showUI && uiUltimateSkillWindow.isUIView == false)
        {
            gameSkillArea.SetPosition(target.CenterPosition);
            gameSkillArea.SetSize(target.UltimateSkillData.size);
            gameSkillArea.SetSkillScopType(target.UltimateSkillData.scopeType);
            gameSkillArea.Show();
        }

        if (showUI)
        {
            if (uiUltimateSkillWindow.isUIView == false)
            {
                uiUltimateSkillWindow.gameObject.SetActive(true);
                uiUltimateSkillWindow.SetUnitData(ActiveUnit);
                uiUltimateSkillWindow.ShowUI();
            }
        }
        CachedSoundManager.PlayEFT(FGSoundDefine.UI_ULTIMATE_READY);

        // callMessage decides whether the state is sent to other players, and it is sent only in
        // multiplayer.
        if (IsMultiPlay && callMessage)
        {
            StartCoroutine(CachedGameSocketManager.CallGameUnitUltimate(target, true));
        }
    }

    /// <summary>
    /// Hides the FX, area and window without any condition.
    /// </summary>
    void UltimateSkillOff(Unit target, bool callMessage = false)
    {
        target.HideFXReadySkill();
        gameSkillArea.Hide();

        uiUltimateSkillWindow.HideUI();

        if (IsMultiPlay && callMessage)
        {
            StartCoroutine(CachedGameSocketManager.CallGameUnitUltimate(target, false));
        }
    }

    /// <summary>
    /// Numbers outside 1–27 fall back to the origin. Integer division gives the row and the last
    /// digit the column: 15 gives (-1, 0), 23 gives (1, 1), 7 gives (-3, -1).
    /// </summary>
    Vector3 GetBgPosition(int bgPositionNum)
    {
        if (bgPositionNum < 1 || bgPositionNum > 27)
        {
            return Vector3.zero;
        }

        float x = 0f;
        float y = bgPositionNum / 10 - 1;

        x = 4 - (bgPositionNum % 10);

        return new Vector3(x, y, 0);
    }


    void TranslateArea(Vector3 to)
    {
        Transform areaBackground = GameObject.Find("Backgrounds/BackgroundBattle").transform;
        Vector3 distance = to - areaBackground.position;
        // Stored so other code can know how far the play area moved.
        movedAreaDistance = distance;

        // The background tweens to the absolute target. Every entity tweens relatively by the same
        // delta, so over 0.9 s they all keep their place on the background.
        HOTween.To(areaBackground, 0.9f, new TweenParms().Prop("position", to));

        List<Entity> entityList = EntityManager.EntityList;
        for (int i = 0; i < entityList.Count; i++)
        {
            HOTween.To(entityList[i].transform, 0.9f, new TweenParms().Prop("position", distance, true));
        }
    }


    void TranslateBG(int round)
    {
        // The round is read from data.currentRound.
        ExRoundData roundInfo = GetRoundData(data.currentRound);
        Vector3 bgCenterPosition = GetBgPosition(roundInfo.bgPositionNum);
        TranslateArea(bgCenterPosition);
    }

    IEnumerator LoadBG()
    {
        SpriteRenderer bgRenderer = GameObject.Find("Backgrounds/BackgroundBattle").GetComponent<SpriteRenderer>();

        ExResBg resBgData = CachedDataManager.GetResBgDataByResourceBgId(data.stageData.resBgId);
        Texture2D tex2d = (Texture2D)ResourceHelper.LoadStageImage(resBgData.bgBack);
        // The sprite covers the whole texture and is pivoted at its center.
        bgRenderer.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        yield return null;
    }

    IEnumerator LoadFence()
    {
        GameObject backgrounds = GameObject.Find("Backgrounds");

        // The fence FX is parented to the backgrounds and its local transform reset. Its Animator
        // is kept for SetAnimationFenceAttack.
        FXData fx = Singleton<FXManager>.Instance.ActivateFX("ef_fence", true);
        fx.transform.parent = backgrounds.transform;
        fx.transform.localPosition = Vector3.zero;
        fx.transform.localScale = Vector3.one;

        fenceAnimator = fx.GetComponent<Animator>();

        yield return null;
    }

    public void SetAnimationFenceAttack(bool value)
    {
        fenceAnimator.SetBool("Attack", value);
    }

    /// <summary>
    /// Warms up each distinct character prefab used in rounds 1 through finalRound by making and at
    /// once destroying one instance. The name list keeps a prefab shared by several mobs from
    /// loading more than once.
    /// </summary>
    IEnumerator PreLoadCharacterPrefabs()
    {
        List<string> loadedCharacterList = new List<string>();
        for (int i = 1; i <= data.finalRound; i++)
        {
            ExMobEntry mobEntry = GetMobEntry(i);

            for (int j = 0; j < mobEntry.mobIdList.Length; j++)
            {
                int mobId = mobEntry.mobIdList[j];

                // A mob id of 0 marks an empty slot in the entry.
                if (mobId != 0)
                {
                    ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
                    ExCharacterData characterData = CachedDataManager.GetExportCharacter(mobStatData.characterId);

                    if (loadedCharacterList.Contains(characterData.resourceData.resCharacter) == false)
                    {
                        GameObject go = ResourceHelper.LoadCharacterUnit(characterData.resourceData.resCharacter);
                        GameObject instanceObject = UnityEngine.Object.Instantiate(go) as GameObject;
                        loadedCharacterList.Add(characterData.resourceData.resCharacter);
                        UnityEngine.Object.Destroy(instanceObject);
                    }
                }
            }
        }
        loadedCharacterList.Clear();
        // No yield happens before this, so all loading finishes on the first step of the
        // coroutine.
        yield break;
    }

    /// <summary>
    /// Loads the FX for every ultimate and active skill of each mob slot across all rounds. Skill
    /// ids with no data are skipped.
    /// </summary>
    IEnumerator PreLoadMobSkillFX()
    {
        for (int i = 1; i <= data.finalRound; i++)
        {
            ExMobEntry mobEntry = GetMobEntry(i);
            for (int j = 0; j < mobEntry.mobIdList.Length; j++)
            {
                int mobId = mobEntry.mobIdList[j];
                if (mobId != 0)
                {
                    ExMobStatData mobStatData = CachedDataManager.GetMobStatDataById(mobId);
                    ExCharacterData characterData = CachedDataManager.GetExportCharacter(mobStatData.characterId);


                    for (int k = 0; k < mobStatData.mobUltimateSkillIdList.Length; k++)
                    {
                        ExMobUltimateSkill ultimateSkill = CachedDataManager.GetExportMobUltimateSkillData(mobStatData.mobUltimateSkillIdList[k]);

                        if (ultimateSkill != null)
                        {
                            Singleton<FXManager>.Instance.LoadFXSingle(ultimateSkill.SkillInfo.fx);
                        }
                    }

                    for (int k = 0; k < mobStatData.mobActiveSkillIdList.Length; k++)
                    {
                        ExMobActiveSkill mobActive = CachedDataManager.GetExportMobActiveSkillData(mobStatData.mobActiveSkillIdList[k]);

                        if (mobActive != null)
                        {
                            Singleton<FXManager>.Instance.LoadFXSingle(mobActive.SkillInfo.fxName);
                        }
                    }
                }
            }
        }
        yield break;
    }

    IEnumerator MakeNetworkUserList()
    {
        if (IsMultiPlay)
        {
            MultiRoomCharacter[] roomCharacterList = CachedDataManager.RoomCharacterList;

            // Slot 0 becomes the host and every later filled slot a guest. OrderNo is the slot
            // index plus one, so empty slots leave gaps: filled slots 0 and 2 give OrderNo 1 and
            // 3.
            for (int i = 0; i < roomCharacterList.Length; i++)
            {
                if (roomCharacterList[i] != null && roomCharacterList[i].roomPlayer != null)
                {
                    NetworkUser networkUser = new NetworkUser(roomCharacterList[i]);
                    if (i == 0)
                    {
                        networkUser.IsHost = true;
                    }
                    else
                    {
                        networkUser.IsGuest = true;
                    }
                    networkUser.OrderNo = i + 1;
                    networkUserList.Add(networkUser);
                }
            }

            // The host oid comes from the first filled slot.
            HostUserOid = networkUserList[0].UserOid;

            for (int i = 0; i < CachedDataManager.disconnectedUserList.Count; i++)
            {
                // Users already known to be disconnected are marked before the battle starts.
                AddDisconnectedUser(CachedDataManager.disconnectedUserList[i]);
            }
        }
        yield return null;
    }

    public NetworkUser GetNetworkUser(long userOid)
    {
        // Linear search by oid, returning null when no user matches.
        NetworkUser networkUser = networkUserList.Find(delegate (NetworkUser u) { return u.UserOid == userOid; });
        return networkUser;
    }

    #region BGM
    string GetBGMNameBattle()
    {
        return data.stageData.BGMBattle;
    }

    string GetBGMNameBossBattle()
    {
        return data.stageData.BGMBoss;
    }

    string GetBGMNameClimaxBattle()
    {
        return data.stageData.BGMClimax;
    }

    void PlayBGM()
    {
        string bgmName;
        // In the final round the climax track takes over once the boss HP bar is at or below 30%.
        // At 0.25 it plays the climax track, at 0.31 the boss track.
        if (IsFinalRound)
        {
            if (uiData.uiBossHp.CurrentProgress <= 0.3f)
                bgmName = GetBGMNameClimaxBattle();
            else
                bgmName = GetBGMNameBossBattle();
        }
        else
        {
            bgmName = GetBGMNameBattle();
        }

        // A track that is already playing is left alone, so calling this every turn does not
        // restart the music.
        if (!CachedSoundManager.IsPlaying(bgmName))
        {
            CachedSoundManager.StopAll();
            CachedSoundManager.PlayBGM(bgmName, true);
        }
    }

    /// <summary>
    /// Each of the three stage tracks is faded only if it is playing.
    /// </summary>
    void FadeVolume(float time, float to)
    {
        if (CachedSoundManager.IsPlaying(GetBGMNameClimaxBattle()))
            CachedSoundManager.FadeToVolume(GetBGMNameClimaxBattle(), time, to);

        if (CachedSoundManager.IsPlaying(GetBGMNameBattle()))
        CachedSoundManager.FadeToVolume(GetBGMNameBattle(), time, to);

        if (CachedSoundManager.IsPlaying(GetBGMNameBossBattle()))
            CachedSoundManager.FadeToVolume(GetBGMNameBossBattle(), time, to);
    }
    #endregion



    #region Ability Skill FX
    void ShowFXUserAbilitySkill()
    {
        // User ability FX show only on the first round or when resuming from a save.
        if (IsFirstRound || IsLoadFromSaveFile)
        {
            for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
            {
                if (EntityManager.ActiveUnitList[i].IsUser)
                {
                    StartCoroutine(EntityManager.ActiveUnitList[i].ShowAbilitySkillFX());
                }
            }
        }
    }

    void ShowFXMobAbilitySkill()
    {
        for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
        {
            if (EntityManager.ActiveUnitList[i].IsMob)
            {
                StartCoroutine(EntityManager.ActiveUnitList[i].ShowAbilitySkillFX());
            }
        }
    }
    #endregion

    #region User Manage (Network)
    public int UserCount { get { return networkUserList.Count; } }

    public int ConnectedUserCount { get { return connectedNetworkUserList.Count; } }

    public int DisconnectedUserCount { get { return disconnectedNetworkUserList.Count; } }

    /// <summary>
    /// Only users not already in the disconnected list are added back. The list is kept sorted by
    /// OrderNo, which is slot order.
    /// </summary>
    void AddConnectedUser(long oid)
    {
        NetworkUser networkUser = GetNetworkUser(oid);
        if (networkUser != null && !disconnectedNetworkUserList.Contains(networkUser))
        {
            networkUser.Connected = true;

            if (!connectedNetworkUserList.Contains(networkUser))
            {
                connectedNetworkUserList.Add(networkUser);
                connectedNetworkUserList.Sort(
                    delegate (NetworkUser a, NetworkUser b)
                    {
                        if (a.OrderNo < b.OrderNo) return -1;
                        else if (a.OrderNo > b.OrderNo) return 1;
                        else return 0;
                    }
                );
            }
        }
    }

    void AddDisconnectedUser(long oid)
    {
        NetworkUser networkUser = GetNetworkUser(oid);
        if (networkUser != null)
        {
            networkUser.Connected = false;

            // The toast shows only the first time a user is marked disconnected.
            if (!disconnectedNetworkUserList.Contains(networkUser))
            {
                disconnectedNetworkUserList.Add(networkUser);

                UIToastMessage.ShowMessage(string.Format(CachedDataManager.GetGameText("game_socket_disconnected"), networkUser.Nickname), UIToastMessage.AlignMode.Bottom);
            }

            if (connectedNetworkUserList.Contains(networkUser))
            {
                connectedNetworkUserList.Remove(networkUser);
                connectedNetworkUserList.Sort(
                    delegate (NetworkUser a, NetworkUser b)
                    {
                        if (a.OrderNo < b.OrderNo) return -1;
                        else if (a.OrderNo > b.OrderNo) return 1;
                        else return 0;
                    }
                );
            }
        }
    }

    /// <summary>
    /// Collects, without duplicates, the owner of each user unit who is neither the host nor in the
    /// connected list.
    /// </summary>
    void GetNewDisconnectedUserList(out List<long> newDisconnectedUserList)
    {
        newDisconnectedUserList = new List<long>();
        for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
        {
            bool connected = EntityManager.UserUnitList[i].OwnerUserOid == HostUserOid;
            for (int j = 0; j < connectedNetworkUserList.Count; j++)
            {
                if (EntityManager.UserUnitList[i].OwnerUserOid == connectedNetworkUserList[j].UserOid)
                {
                    connected = true;
                    break;
                }
            }

            if (!connected)
            {
                long newDisconnectedUserOid = EntityManager.UserUnitList[i].OwnerUserOid;
                if (!newDisconnectedUserList.Contains(newDisconnectedUserOid))
                    newDisconnectedUserList.Add(newDisconnectedUserOid);
            }
        }
    }

    /// <summary>
    /// Units whose owner is neither the host nor connected are handed to the host. The status bar
    /// is then renamed from the new owner, so it shows the host's nickname.
    /// </summary>
    void ComputeMultiUserTurn()
    {
        for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
        {
            bool connected = false;
            // With an empty connected list this loop never runs, so every user unit, including
            // host-owned ones, goes through the reassignment below.
            for (int j = 0; j < connectedNetworkUserList.Count; j++)
            {
                if (EntityManager.UserUnitList[i].OwnerUserOid == HostUserOid || EntityManager.UserUnitList[i].OwnerUserOid == connectedNetworkUserList[j].UserOid)
                {
                    connected = true;
                    break;
                }
            }
            if (!connected)
            {
                EntityManager.UserUnitList[i].OwnerUserOid = HostUserOid;

                UIUserStatus uiBarUserStatus;
                if (GetUIUserStatus(EntityManager.UserUnitList[i], out uiBarUserStatus))
                {
                    NetworkUser networkUser = GetNetworkUser(EntityManager.UserUnitList[i].OwnerUserOid);
                    if (networkUser != null)
                    {
                        uiBarUserStatus.SetName(networkUser.Nickname);
                    }
                }
            }
        }
    }
    #endregion

    #region Network
    /// <summary>
    /// Each packet gets its own coroutine. It runs up to its first yield at once, and later steps
    /// of different packets may interleave.
    /// </summary>
    public void NetworkDelegate(SocketCommon.PacketBase pb)
    {
        StartCoroutine(ProcessPacket(pb));
    }

    #endregion
}
