/*
 * Holds the game tables and the logged-in user's state for the rest of the app. LoadData must
 * finish before any lookup runs, because every table list stays null until then; each lookup scans
 * its list and gives the first match or null. User data arrives from the server through the Set
 * and Load methods and is kept by reference. The new-flags and novel progress live in encrypted
 * player prefs, are read by LoadUserCharacterList, and are saved as they change. Changes to units
 * and friends are announced through AppManager.OnChangeExecute.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's data hub: the game tables loaded from Resources/TableData with their lookups, and
/// the user's data that ApiManager and the screens store and read (characters, battle teams,
/// friends and helpers, selections, game start data, loot and the new-flags kept in the prefs).
/// </summary>
public class DataManager : Singleton<DataManager>
{
	/// <summary>
	/// A table's asset is this folder plus the row class's own name, so renaming a row class
	/// changes which asset it loads.
	/// </summary>
	const string TableDataPath = "TableData/";

	#region Game tables
	List<ExTeamData> teamList;
	List<ExCharacterData> characterList;
	List<ExCharacterResourceData> characterResourceList;
	List<ExCharacterStatData> characterStatList;
	List<ExBoostStatData> boostStatList;
	List<ExCharacterSoundData> characterSoundList;
	List<ExMobStatData> mobStatList;
	List<ExLoadingCharacterData> loadingCharacterList;

	List<ExAreaData> areaList;
	List<ExChapterData> chapterList;
	List<ExStageData> stageList;
	List<ExRoundData> roundList;
	List<ExMobEntry> mobEntryList;
	List<ExPattern> patternList;
	List<ExPosition> positionList;
	List<ExResBg> resBgList;

	List<ExActiveSkill> activeSkillList;
	List<ExUltimateSkill> ultimateSkillList;
	List<ExAbilitySkill> abilitySkillList;
	List<ExMobActiveSkill> mobActiveSkillList;
	List<ExMobUltimateSkill> mobUltimateSkillList;
	List<ExMobAbilitySkill> mobAbilitySkillList;
	List<ExActiveSkillInfo> activeSkillInfoList;
	List<ExUltimateSkillInfo> ultimateSkillInfoList;
	List<ExMobActiveSkillInfo> mobActiveSkillInfoList;
	List<ExMobUltimateSkillInfo> mobUltimateSkillInfoList;
	List<ExIconSkill> iconSkillList;
	List<ExEmblemData> emblemList;

	List<GameItemData> gameItemList;
	List<GameItemInfoData> gameItemInfoList;

	List<ExportUnitLevelStat> unitLevelStatList;
	List<ExportUnitGradeCost> unitGradeCostList;
	List<ExportUnitLevelExp> unitLevelExpList;
	List<ExportUnitUltimateLevelExp> unitUltimateLevelExpList;
	List<ExportUserRank> userRankList;
	List<ExportUnitEvolution> unitEvolutionList;
	List<ExportUnitMutation> unitMutationList;
	List<ExportUnitOverLevel> unitOverLevelList;

	List<ExportCutSceneTitle> cutSceneTitleList;
	List<ExportCutSceneWord> cutSceneWordList;
	List<ExportEmojiData> emojiList;
	List<ExportGameTip> gameTipList;
	Dictionary<string, ExportGameText> gameTextDic;
	List<ExportNovelTeam> novelTeamList;
	List<ExportNovelPerson> novelPersonList;

	GameSettings gameSettings;

	/// <summary>
	/// The text asset is unloaded once parsed, since only the list is kept; every table asset must
	/// exist, or json.text throws on the null.
	/// </summary>
	static List<T> LoadTable<T>()
	{
		TextAsset json = Resources.Load<TextAsset>(TableDataPath + typeof(T).Name);
		List<T> list = JsonHelper.DeserializeObject<List<T>>(json.text);
		Resources.UnloadAsset(json);
		return list;
	}

	/// <summary>
	/// Loads every table, a group a frame, then links areas to chapters to stages, each stage to
	/// the stage that unlocks it, and novel teams to their persons and pages.
	/// </summary>
	public IEnumerator LoadData()
	{
		// Each group is followed by a yield, so loading is spread over several frames rather than
		// stalling one.
		teamList = LoadTable<ExTeamData>();
		characterList = LoadTable<ExCharacterData>();
		characterResourceList = LoadTable<ExCharacterResourceData>();
		characterStatList = LoadTable<ExCharacterStatData>();
		boostStatList = LoadTable<ExBoostStatData>();
		characterSoundList = LoadTable<ExCharacterSoundData>();
		mobStatList = LoadTable<ExMobStatData>();
		loadingCharacterList = LoadTable<ExLoadingCharacterData>();
		yield return null;

		areaList = LoadTable<ExAreaData>();
		chapterList = LoadTable<ExChapterData>();
		stageList = LoadTable<ExStageData>();
		roundList = LoadTable<ExRoundData>();
		mobEntryList = LoadTable<ExMobEntry>();
		patternList = LoadTable<ExPattern>();
		positionList = LoadTable<ExPosition>();
		resBgList = LoadTable<ExResBg>();
		yield return null;

		activeSkillList = LoadTable<ExActiveSkill>();
		ultimateSkillList = LoadTable<ExUltimateSkill>();
		abilitySkillList = LoadTable<ExAbilitySkill>();
		mobActiveSkillList = LoadTable<ExMobActiveSkill>();
		mobUltimateSkillList = LoadTable<ExMobUltimateSkill>();
		mobAbilitySkillList = LoadTable<ExMobAbilitySkill>();
		activeSkillInfoList = LoadTable<ExActiveSkillInfo>();
		ultimateSkillInfoList = LoadTable<ExUltimateSkillInfo>();
		mobActiveSkillInfoList = LoadTable<ExMobActiveSkillInfo>();
		mobUltimateSkillInfoList = LoadTable<ExMobUltimateSkillInfo>();
		iconSkillList = LoadTable<ExIconSkill>();
		emblemList = LoadTable<ExEmblemData>();
		gameItemList = LoadTable<GameItemData>();
		gameItemInfoList = LoadTable<GameItemInfoData>();
		yield return null;

		unitLevelStatList = LoadTable<ExportUnitLevelStat>();
		unitGradeCostList = LoadTable<ExportUnitGradeCost>();
		unitLevelExpList = LoadTable<ExportUnitLevelExp>();
		unitUltimateLevelExpList = LoadTable<ExportUnitUltimateLevelExp>();
		userRankList = LoadTable<ExportUserRank>();
		unitEvolutionList = LoadTable<ExportUnitEvolution>();
		unitMutationList = LoadTable<ExportUnitMutation>();
		unitOverLevelList = LoadTable<ExportUnitOverLevel>();
		yield return null;

		cutSceneTitleList = LoadTable<ExportCutSceneTitle>();
		cutSceneWordList = LoadTable<ExportCutSceneWord>();
		emojiList = LoadTable<ExportEmojiData>();
		gameTipList = LoadTable<ExportGameTip>();
		// ToDictionary throws on a repeated name, so every game text key must be unique.
		gameTextDic = LoadTable<ExportGameText>().ToDictionary(a => a.name);
		// Sorted once here, so GetNovelTeamList returns the teams in the order of their no.
		novelTeamList = LoadTable<ExportNovelTeam>().OrderBy(a => a.no).ToList();
		novelPersonList = LoadTable<ExportNovelPerson>();
		// Pages are kept only inside their persons' lists, built below.
		List<ExportNovelPage> novelPageList = LoadTable<ExportNovelPage>();
		gameSettings = Resources.Load<GameSettings>("GameSettings");
		yield return null;

		// Linking runs only after every group has loaded, because areas, chapters and stages refer
		// to one another; e.g. a chapter whose stages have no 3, 1, 2 gets them as 1, 2, 3.
		for(int i = 0; i < areaList.Count; ++i)
		{
			ExAreaData area = areaList[i];
			area.chapterDataList = chapterList.Where(a => a.areaId == area.id).OrderBy(a => a.no).ToList();
		}
		for(int i = 0; i < chapterList.Count; ++i)
		{
			ExChapterData chapter = chapterList[i];
			chapter.stageDataList = stageList.Where(a => a.chapterId == chapter.id).OrderBy(a => a.no).ToList();
		}
		for(int i = 0; i < stageList.Count; ++i)
		{
			// Null when no stage has that id.
			stageList[i].unlockTarget = GetStageDataById(stageList[i].unlockStageId);
		}
		for(int i = 0; i < novelPersonList.Count; ++i)
		{
			ExportNovelPerson person = novelPersonList[i];
			person.exNovelPageList = novelPageList.Where(a => a.pidx == person.pidx).OrderBy(a => a.page).ToList();
		}
		for(int i = 0; i < novelTeamList.Count; ++i)
		{
			ExportNovelTeam team = novelTeamList[i];
			team.exNovelPersonList = novelPersonList.Where(a => a.team_id == team.team_id).OrderBy(a => a.no).ToList();
		}
	}
	#endregion

	#region Table lookups
	/// <summary>
	/// Like the lookups below, this uses List.Find: a linear scan giving the first matching row or
	/// null.
	/// </summary>
	public ExTeamData GetTeamDataById(int teamId)
	{
		return teamList.Find(a => a.id == teamId);
	}

	public List<ExTeamData> GetTeamDataList()
	{
		return teamList;
	}

	public ExCharacterData GetExportCharacter(int charId)
	{
		return characterList.Find(a => a.char_id == charId);
	}

	public List<ExCharacterData> GetExCharacterList()
	{
		return characterList;
	}

	public ExCharacterResourceData GetResourceDataByCharacterId(int charId)
	{
		return characterResourceList.Find(a => a.char_id == charId);
	}

	public ExCharacterStatData GetStatDataByCharacterId(int charId)
	{
		return characterStatList.Find(a => a.characterId == charId);
	}

	public ExBoostStatData GetBoostStatDataByCharacterId(int charId)
	{
		return boostStatList.Find(a => a.characterId == charId);
	}

	public ExCharacterSoundData GetSoundDataById(int resSound)
	{
		return characterSoundList.Find(a => a.id == resSound);
	}

	public ExMobStatData GetMobStatDataById(int mobId)
	{
		return mobStatList.Find(a => a.id == mobId);
	}

	/// <summary>
	/// A character picked at random from the loading table, shown while a battle loads.
	/// </summary>
	public int GetLoadingCharacterId()
	{
		// Random.Range with ints excludes its upper bound, so any row can be picked; the table
		// needs at least one row.
		return loadingCharacterList[Random.Range(0, loadingCharacterList.Count)].char_id;
	}

	public ExAreaData GetAreaData(SingleModeType mode, int no)
	{
		return areaList.Find(a => a.mode == mode && a.no == no);
	}

	public ExAreaData GetAreaDataById(int areaId)
	{
		return areaList.Find(a => a.id == areaId);
	}

	public List<ExAreaData> GetAreaDataListByMode(SingleModeType mode)
	{
		// Builds a new list on each call, so callers may change it freely.
		return areaList.Where(a => a.mode == mode).OrderBy(a => a.no).ToList();
	}

	public ExChapterData GetChapterDataById(int chapterId)
	{
		return chapterList.Find(a => a.id == chapterId);
	}

	public List<ExChapterData> GetChapterDataListByAreaId(int areaId)
	{
		return chapterList.Where(a => a.areaId == areaId).OrderBy(a => a.no).ToList();
	}

	public ExStageData GetStageDataById(int stageId)
	{
		return stageList.Find(a => a.id == stageId);
	}

	public List<ExStageData> GetStageDataListByChaperId(int chapterId)
	{
		return stageList.Where(a => a.chapterId == chapterId).OrderBy(a => a.no).ToList();
	}

	public ExRoundData GetRoundDataById(int roundId)
	{
		return roundList.Find(a => a.id == roundId);
	}

	public ExMobEntry GetExportMobEntry(int mobEntryId)
	{
		return mobEntryList.Find(a => a.id == mobEntryId);
	}

	public ExPattern GetExportPattern(int patternId)
	{
		return patternList.Find(a => a.id == patternId);
	}

	public ExPosition GetExportPosition(int positionId)
	{
		return positionList.Find(a => a.id == positionId);
	}

	public ExResBg GetResBgDataByResourceBgId(int resBgId)
	{
		return resBgList.Find(a => a.id == resBgId);
	}

	public ExActiveSkill GetExportActiveSkill(int skillId)
	{
		return activeSkillList.Find(a => a.Id == skillId);
	}

	public ExUltimateSkill GetExportUltimateSkillData(int skillId, int level)
	{
		// Ultimate skills have one row per level, so both the id and the level must match.
		return ultimateSkillList.Find(a => a.Id == skillId && a.Level == level);
	}

	public ExAbilitySkill GetExportAbilitySkill(int skillId)
	{
		return abilitySkillList.Find(a => a.Id == skillId);
	}

	public ExMobActiveSkill GetExportMobActiveSkillData(int skillId)
	{
		return mobActiveSkillList.Find(a => a.Id == skillId);
	}

	public ExMobActiveSkill GetExportMobActiveSkillDataByUid(int uid)
	{
		return mobActiveSkillList.Find(a => a.Uid == uid);
	}

	public ExMobUltimateSkill GetExportMobUltimateSkillData(int skillId)
	{
		return mobUltimateSkillList.Find(a => a.Id == skillId);
	}

	public ExMobAbilitySkill GetExportMobAbilitySkillData(int skillId)
	{
		return mobAbilitySkillList.Find(a => a.Id == skillId);
	}

	public ExActiveSkillInfo GetActiveSkillInfo(int skActInfoId)
	{
		return activeSkillInfoList.Find(a => a.id == skActInfoId);
	}

	public ExUltimateSkillInfo GetUltimateSkillInfo(int skUltInfoId)
	{
		return ultimateSkillInfoList.Find(a => a.id == skUltInfoId);
	}

	public ExMobActiveSkillInfo GetMobActiveSkillInfo(int skActInfoId)
	{
		return mobActiveSkillInfoList.Find(a => a.id == skActInfoId);
	}

	public ExMobUltimateSkillInfo GetMobUltimateSkillInfo(int skUltInfoId)
	{
		return mobUltimateSkillInfoList.Find(a => a.id == skUltInfoId);
	}

	public string GetIconSkillName(int iconId)
	{
		ExIconSkill icon = iconSkillList.Find(a => a.id == iconId);
		// Null when the icon id is not in the table.
		return icon == null ? null : icon.name;
	}

	/// <summary>
	/// A team has one emblem for each grade; the emblem's level is the grade's number.
	/// </summary>
	public ExEmblemData GetEmblemDataByTeamId(int teamId, CharacterGrade grade)
	{
		return emblemList.Find(a => a.teamId == teamId && a.Level == (int)grade);
	}

	public ExEmblemData GetEmblemDataByUid(int emblemUid)
	{
		return emblemList.Find(a => a.Uid == emblemUid);
	}

	/// <summary>
	/// Puts the team's emblem image on an emblem icon. With checkOwned, the icon is greyed while
	/// the user owns no character of the team.
	/// </summary>
	public void EmblemObjectSetting(GameObject obj, int teamId, bool checkOwned = false)
	{
		UITexture texture = obj.GetComponent<UITexture>();
		// The N emblem's image stands for the team. When the team has no N emblem, the texture is
		// left as it was, but the colour is still set.
		ExEmblemData emblem = GetEmblemDataByTeamId(teamId, CharacterGrade.N);
		if(emblem != null)
			texture.mainTexture = ResourceHelper.LoadEmblemImage(emblem.resource);
		bool owned = !checkOwned || userCharacterList.Exists(a => a.teamId == teamId);
		texture.color = owned ? Color.white : Color.gray;
	}

	public GameItemData GetGameItemDataById(int itemId)
	{
		return gameItemList.Find(a => a.id == itemId);
	}

	public List<GameItemInfoData> GetGameItemInfoDataListById(int gameItemInfoId)
	{
		// FindAll gives a new list, empty when no row matches.
		return gameItemInfoList.FindAll(a => a.id == gameItemInfoId);
	}

	public GameSettings GetGameSettings()
	{
		return gameSettings;
	}

	public ExportUnitLevelStat GetUnitLevelStat(int level, CharacterGrade grade, CharacterJob job)
	{
		return unitLevelStatList.Find(a => a.level == level && a.grade == grade && a.job == job);
	}

	public ExportUnitGradeCost GetUnitGradeCost(CharacterGrade grade)
	{
		return unitGradeCostList.Find(a => a.grade == grade);
	}

	public ExportUnitLevelExp GetUnitLevelExp(int level, CharacterGrade grade)
	{
		return unitLevelExpList.Find(a => a.level == level && a.grade == grade);
	}

	public ExportUnitUltimateLevelExp GetUnitUltimateLevelExp(int level, CharacterGrade grade)
	{
		return unitUltimateLevelExpList.Find(a => a.level == level && a.grade == grade);
	}

	public ExportUserRank GetUserRankLevel(int level)
	{
		return userRankList.Find(a => a.level == level);
	}

	public ExportUserRank GetUserRankLevelMax()
	{
		// The row with the highest level, or null for an empty table.
		return userRankList.OrderByDescending(a => a.level).FirstOrDefault();
	}

	public ExportUnitEvolution GetUnitEvolution(int evolutionId)
	{
		return unitEvolutionList.Find(a => a.evolution_id == evolutionId);
	}

	public List<ExportUnitMutation> GetUnitMutationList(int mutationId)
	{
		return unitMutationList.FindAll(a => a.mutation_id == mutationId);
	}

	public ExportUnitOverLevel GetUnitOverLevel(int overLevelId, int levelUpgrade)
	{
		return unitOverLevelList.Find(a => a.overlevel_id == overLevelId && a.level_upgrade == levelUpgrade);
	}

	public ExportCutSceneTitle GetCutSceneTitleData(int stageId, ExportCutSceneTitle.SceneType type)
	{
		return cutSceneTitleList.Find(a => a.stage_id == stageId && a.scene_type == type);
	}

	public List<ExportCutSceneWord> GetCutSceneWordListById(int cutsceneId)
	{
		return cutSceneWordList.Where(a => a.cutscene_id == cutsceneId).OrderBy(a => a.index).ToList();
	}

	public List<ExportEmojiData> GetEmojiDataList()
	{
		return emojiList;
	}

	public ExportGameTip GetRandomGameTipData()
	{
		return gameTipList[Random.Range(0, gameTipList.Count)];
	}

	/// <summary>
	/// An unknown key gives null, which callers check for.
	/// </summary>
	public string GetGameText(string key)
	{
		ExportGameText text;
		return gameTextDic.TryGetValue(key, out text) ? text.text : null;
	}

	public List<ExportNovelTeam> GetNovelTeamList()
	{
		return novelTeamList;
	}

	public ExportNovelPerson GetNovelPersonByIdx(int pidx)
	{
		return novelPersonList.Find(a => a.pidx == pidx);
	}
	#endregion

	#region User prefs
	/// <summary>
	/// Never gives null: a missing or empty pref, or JSON that reads as null, gives a new T.
	/// </summary>
	static T LoadPrefs<T>(string key) where T : new()
	{
		string json = AppManager.GetPlayerPrefsCrypt(key);
		T data = string.IsNullOrEmpty(json) ? default(T) : JsonHelper.DeserializeObject<T>(json);
		return data == null ? new T() : data;
	}

	static void SavePrefs<T>(string key, T data)
	{
		// Written as JSON through AppManager's encrypted prefs, the same key that LoadPrefs reads.
		AppManager.SetPlayerPrefsCrypt(key, JsonHelper.SerializeObject<T>(data));
	}

	public PrefsStageInfo PrefsStageDataLoad()
	{
		return LoadPrefs<PrefsStageInfo>("StageInfo");
	}

	/// <summary>
	/// Keeps the selected area, chapter and stage as the last ones of the selected mode.
	/// </summary>
	public void PrefsStageDataSave()
	{
		// Loading first keeps the other modes' saved stages; only the selected mode's entry and
		// the current mode change.
		PrefsStageInfo info = PrefsStageDataLoad();
		PrefsStageData data = new PrefsStageData();
		data.act_id = SelectedAreaId;
		data.chapter_id = SelectedChapterId;
		data.stage_id = SelectedStageId;
		info.stage_mode = SelectedMode;
		info.stage_data[SelectedMode] = data;
		SavePrefs("StageInfo", info);
	}

	/// <summary>
	/// Null until LoadAchievementList runs; after it, never null, since LoadPrefs makes empty
	/// dictionaries.
	/// </summary>
	public Dictionary<int, bool> AchievementDicList { get; set; }
	public Dictionary<string, bool> AchievementWeeklyDicList { get; set; }

	public void LoadAchievementList()
	{
		AchievementDicList = LoadPrefs<Dictionary<int, bool>>("AchievementDic");
		AchievementWeeklyDicList = LoadPrefs<Dictionary<string, bool>>("AchievementWeeklyDic");
	}

	public void SaveAchievementDic()
	{
		SavePrefs("AchievementDic", AchievementDicList);
		SavePrefs("AchievementWeeklyDic", AchievementWeeklyDicList);
	}

	/// <summary>
	/// Start empty so they can be used before a login; LoadUserPrefs replaces them with the user's
	/// own.
	/// </summary>
	List<long> newUnitUidList = new List<long>();
	PrefsNovelUserInfo novelUserInfo = new PrefsNovelUserInfo();
	Dictionary<long, NewFriendData> newFriendDic = new Dictionary<long, NewFriendData>();
	Dictionary<long, bool> newFriendRequestDic = new Dictionary<long, bool>();

	/// <summary>
	/// Reads the logged-in user's new-flags and novel progress; the unit list is the first data
	/// loaded after a login.
	/// </summary>
	void LoadUserPrefs()
	{
		newUnitUidList = LoadPrefs<List<long>>("NewUnit");
		novelUserInfo = LoadPrefs<PrefsNovelUserInfo>("NovelUserInfo");
		newFriendDic = LoadPrefs<Dictionary<long, NewFriendData>>("NewFriend");
		newFriendRequestDic = LoadPrefs<Dictionary<long, bool>>("NewFriendRequest");
	}

	void SaveFriendPrefs()
	{
		SavePrefs("NewFriend", newFriendDic);
		SavePrefs("NewFriendRequest", newFriendRequestDic);
		// Every friend prefs save also tells the listeners that friend data changed.
		AppManager.OnChangeExecute(ApiChangeEventType.NewFriendData);
	}
	#endregion

	#region Novels
	/// <summary>
	/// AddUserCharacter sets it when a new unit opens a novel; nothing here clears it.
	/// </summary>
	public bool CheckNewNovel { get; set; }

	/// <summary>
	/// Opens the novels of a character's person that were still locked; true if any opened.
	/// </summary>
	bool UnlockNovel(int personId)
	{
		bool unlocked = false;
		for(int i = 0; i < novelPersonList.Count; ++i)
		{
			ExportNovelPerson person = novelPersonList[i];
			// Several novel persons can share a person_id and each opens. One already recorded is
			// skipped, so owning a second unit of the same person keeps its page and new label.
			if(person.person_id != personId || novelUserInfo.dic_user.ContainsKey(person.pidx))
				continue;
			PrefsNovelUserParam param = new PrefsNovelUserParam();
			param.pidx = person.pidx;
			param.is_new = true;
			novelUserInfo.dic_user.Add(person.pidx, param);
			unlocked = true;
		}
		return unlocked;
	}

	public PrefsNovelUserParam GetNovelUserParam(int pidx)
	{
		PrefsNovelUserParam param;
		// TryGetValue leaves param null for a novel that is still locked.
		novelUserInfo.dic_user.TryGetValue(pidx, out param);
		return param;
	}

	public int GetNovelNewCount()
	{
		return novelUserInfo.dic_user.Values.Count(a => a.is_new);
	}

	public int GetNovelPage(int pidx)
	{
		PrefsNovelUserParam param = GetNovelUserParam(pidx);
		return param == null ? 0 : param.page;
	}

	/// <summary>
	/// True when the page changed and so wants saving.
	/// </summary>
	public bool SetNovelPage(int pidx, int page)
	{
		PrefsNovelUserParam param = GetNovelUserParam(pidx);
		// A locked novel has no record, so there is nothing to set.
		if(param == null || param.page == page)
			return false;
		param.page = page;
		return true;
	}

	/// <summary>
	/// Clears the novel's new label; true when it was set and so wants saving.
	/// </summary>
	public bool ReadNovelNewLabel(int pidx)
	{
		PrefsNovelUserParam param = GetNovelUserParam(pidx);
		if(param == null || !param.is_new)
			return false;
		param.is_new = false;
		return true;
	}

	/// <summary>
	/// The most recently read novel comes first.
	/// </summary>
	public void AddNovelPersonHistory(int pidx)
	{
		// Removing first keeps each novel once; e.g. history [5, 3, 7] and reading 3 gives [3, 5,
		// 7].
		novelUserInfo.history.Remove(pidx);
		novelUserInfo.history.Insert(0, pidx);
	}

	public List<int> GetNovelPersonHistoryList()
	{
		// The live list, not a copy.
		return novelUserInfo.history;
	}

	public void SaveNovelUserInfo()
	{
		SavePrefs("NovelUserInfo", novelUserInfo);
	}
	#endregion

	#region User characters
	List<UserCharacter> userCharacterList = new List<UserCharacter>();

	/// <summary>
	/// Characters the last game end brought that the user did not have before.
	/// </summary>
	public List<UserCharacter> newUnitList = new List<UserCharacter>();

	public void LoadUserCharacterList(List<ApiUserUnit> list)
	{
		// The prefs must be read before UnlockNovel writes into novelUserInfo; reading them
		// afterwards would replace the unlocks with the saved state.
		LoadUserPrefs();
		userCharacterList = list.Select(a => new UserCharacter(a)).ToList();
		for(int i = 0; i < userCharacterList.Count; ++i)
			UnlockNovel(userCharacterList[i].Origin.personId);
		// Drops new-flags of units the user no longer has; e.g. flags for uids 10 and 11 with only
		// 10 owned leave [10].
		newUnitUidList.RemoveAll(uid => GetUserCharacter(uid) == null);
		SavePrefs("NewUnit", newUnitUidList);
		SaveNovelUserInfo();
	}

	/// <summary>
	/// Adds a newly got character, marked new; its person's novels open.
	/// </summary>
	public UserCharacter AddUserCharacter(ApiUserUnit unit)
	{
		// Adds without checking for the uid; UpdateUserCharacterList looks the uid up before
		// calling.
		UserCharacter uc = new UserCharacter(unit);
		userCharacterList.Add(uc);
		newUnitUidList.Add(uc.uid);
		SavePrefs("NewUnit", newUnitUidList);
		if(UnlockNovel(uc.Origin.personId))
		{
			CheckNewNovel = true;
			SaveNovelUserInfo();
		}
		// Raised even when no novel opened, so unit badges refresh.
		AppManager.OnChangeExecute(ApiChangeEventType.NewUnitData);
		return uc;
	}

	/// <summary>
	/// Updates the characters the user has and adds the others, which make up newUnitList.
	/// </summary>
	public void UpdateUserCharacterList(List<ApiUserUnit> list)
	{
		// Cleared first, so newUnitList holds only the units of this call.
		newUnitList.Clear();
		for(int i = 0; i < list.Count; ++i)
		{
			UserCharacter uc = GetUserCharacter(list[i].unit_oid);
			if(uc != null)
				UpdateUserCharacterUnit(uc, list[i]);
			else
				newUnitList.Add(AddUserCharacter(list[i]));
		}
	}

	public void UpdateUserCharacterUnit(UserCharacter uc, ApiUserUnit unit)
	{
		uc.SetApiUserUnit(unit);
	}

	/// <summary>
	/// Removes the character from the user's list and from every team slot holding it.
	/// </summary>
	public void DeleteUserCharacter(long unitOid)
	{
		UserCharacter uc = GetUserCharacter(unitOid);
		if(uc == null)
			return;
		userCharacterList.Remove(uc);
		// battleTeamList is null until LoadBattleTeam, hence the check in the loop condition.
		for(int i = 0; battleTeamList != null && i < battleTeamList.Length; ++i)
		{
			int slot = battleTeamList[i].GetTeamPosition(uc);
			if(slot >= 0)
				battleTeamList[i].SetUserCharacter(slot, null);
		}
		// Saved only when the unit had a new-flag.
		if(newUnitUidList.Remove(unitOid))
			SavePrefs("NewUnit", newUnitUidList);
	}

	public void DeleteUserCharacterList(long[] unitOids)
	{
		for(int i = 0; i < unitOids.Length; ++i)
			DeleteUserCharacter(unitOids[i]);
	}

	public UserCharacter GetUserCharacter(long unitOid)
	{
		return userCharacterList.Find(a => a.uid == unitOid);
	}

	public List<UserCharacter> GetUserCharacterList()
	{
		return userCharacterList;
	}

	public List<UserCharacter> GetUserCharacterListById(int charId)
	{
		return userCharacterList.FindAll(a => a.char_id == charId);
	}

	public void ReadNewUnitData(long uid)
	{
		// An unknown or already read uid changes nothing and raises no event.
		if(!newUnitUidList.Remove(uid))
			return;
		SavePrefs("NewUnit", newUnitUidList);
		AppManager.OnChangeExecute(ApiChangeEventType.NewUnitData);
	}

	public bool IsNewUnitData(long uid)
	{
		return newUnitUidList.Contains(uid);
	}

	public int AmountNewUnitCount()
	{
		return newUnitUidList.Count;
	}
	#endregion

	#region Battle teams
	BattleTeam[] battleTeamList;
	BattleTeam battleTeamBackup;

	public int currentBattleTeam { get; set; }

	/// <summary>
	/// One team per deck in slot order; the deck in use becomes the current team.
	/// </summary>
	public void LoadBattleTeam(List<ApiUnitTeam> list)
	{
		// Team index is the position after sorting, not slotnum itself; e.g. slotnums 2, 0, 1 give
		// teams 0, 1, 2 for slotnums 0, 1, 2.
		List<ApiUnitTeam> decks = list.OrderBy(a => a.slotnum).ToList();
		battleTeamList = new BattleTeam[decks.Count];
		for(int i = 0; i < decks.Count; ++i)
		{
			BattleTeam team = new BattleTeam(i);
			team.SetUnitTeam(decks[i]);
			// Slot 0 is the leader and slots 1 and 2 the other units; an oid the user does not own
			// gives null, so the slot stays empty.
			team.SetUserCharacter(0, GetUserCharacter(decks[i].leader));
			team.SetUserCharacter(1, GetUserCharacter(decks[i].unit1));
			team.SetUserCharacter(2, GetUserCharacter(decks[i].unit2));
			battleTeamList[i] = team;
			// With several decks in use the last one wins; with none, currentBattleTeam keeps its
			// earlier value.
			if(decks[i].is_use)
				currentBattleTeam = i;
		}
	}

	public BattleTeam[] GetBattleTeamList()
	{
		return battleTeamList;
	}

	public BattleTeam GetBattleTeamIndex(int index)
	{
		return battleTeamList[index];
	}

	public BattleTeam GetCurrentBattleTeam()
	{
		// currentBattleTeam must be an index of the loaded teams.
		return battleTeamList == null ? null : battleTeamList[currentBattleTeam];
	}

	/// <summary>
	/// A unit oid of 0 empties the slot.
	/// </summary>
	public void SetUserCharacter(int teamIndex, int slot, long unitUid)
	{
		// An oid that matches no owned character gives null, which empties the slot.
		battleTeamList[teamIndex].SetUserCharacter(slot, GetUserCharacter(unitUid));
	}

	/// <summary>
	/// The helper goes with whichever team the user plays, so every team gets it.
	/// </summary>
	public void SetFriendCharacter(UserCharacter c)
	{
		for(int i = 0; battleTeamList != null && i < battleTeamList.Length; ++i)
			battleTeamList[i].SetFriendCharacter(c);
	}

	/// <summary>
	/// The team of the game being played: the room's units in multiplay.
	/// </summary>
	public BattleTeam GetBattleTeam()
	{
		return IsMultiPlay ? GetMultiBattleTeam() : GetCurrentBattleTeam();
	}

	/// <summary>
	/// The two units of each room player in room order, four slots in all.
	/// </summary>
	public BattleTeam GetMultiBattleTeam()
	{
		// A new team on each call, so changes to it are not kept. With two room players the four
		// slots fill 0 to 3; with one, slots 2 and 3 stay empty; a third player's units are left
		// out.
		BattleTeam team = new BattleTeam(currentBattleTeam);
		MultiRoomCharacter[] roomCharacters = RoomCharacterList;
		for(int i = 0, slot = 0; i < roomCharacters.Length && slot < 4; ++i)
		{
			team.SetUserCharacter(slot++, roomCharacters[i].characterUnit1);
			if(slot < 4)
				team.SetUserCharacter(slot++, roomCharacters[i].characterUnit2);
		}
		return team;
	}

	public void BackupCurrentBattleTeam()
	{
		// Copies whichever team GetBattleTeam picks, so in multiplay the room team is kept.
		battleTeamBackup = new BattleTeam(GetBattleTeam());
	}

	public BattleTeam GetBattleTeamBackupData()
	{
		return battleTeamBackup;
	}
	#endregion

	#region User info
	public ApiUserInfo BackupUserInfo { get; private set; }

	public void BackupCurrentUserInfo()
	{
		// A clone, so later changes to the live user info leave the backup as it was.
		BackupUserInfo = AppManager.Instance.userInfo.Clone();
	}

	public bool IsTutorialMode { get; set; }

	public List<ApiCollectionData> collectionList = new List<ApiCollectionData>();
	#endregion

	#region Friends and helpers
	List<ApiUserFriend> userFriendList = new List<ApiUserFriend>();
	List<ApiUserFriend> userFriendRequestList = new List<ApiUserFriend>();
	List<ApiUserFriend> userHelperList = new List<ApiUserFriend>();

	/// <summary>
	/// Friends not seen before are marked new.
	/// </summary>
	public void SetUserFriendList(List<ApiUserFriend> list)
	{
		// Keeps the caller's list itself, not a copy.
		userFriendList = list;
		for(int i = 0; i < list.Count; ++i)
		{
			// A friend already recorded keeps its flags, so one read before is not marked new
			// again.
			if(!newFriendDic.ContainsKey(list[i].friend_oid))
			{
				NewFriendData data = new NewFriendData();
				data.isNew = true;
				newFriendDic.Add(list[i].friend_oid, data);
			}
		}
		SaveFriendPrefs();
	}

	/// <summary>
	/// Requests not seen before are marked new.
	/// </summary>
	public void SetUserFriendRequestList(List<ApiUserFriend> list)
	{
		userFriendRequestList = list;
		for(int i = 0; i < list.Count; ++i)
		{
			if(!newFriendRequestDic.ContainsKey(list[i].friend_oid))
				newFriendRequestDic.Add(list[i].friend_oid, true);
		}
		SaveFriendPrefs();
	}

	public List<ApiUserFriend> GetUserFriendList()
	{
		return userFriendList;
	}

	public List<ApiUserFriend> GetUserFriendRequestList()
	{
		return userFriendRequestList;
	}

	public ApiUserFriend GetUserFriend(long userOid)
	{
		return userFriendList.Find(a => a.friend_oid == userOid);
	}

	/// <summary>
	/// The accepted request moves, in place, from the request list to the friend list.
	/// </summary>
	public void SetFriendRequestAgree(long friendOid)
	{
		// Moved even if the request is no longer listed; the request flag is dropped either way.
		ApiUserFriend friend = userFriendRequestList.Find(a => a.friend_oid == friendOid);
		if(friend != null)
		{
			userFriendRequestList.Remove(friend);
			friend.status = FriendStatus.Complete;
			userFriendList.Add(friend);
		}
		newFriendRequestDic.Remove(friendOid);
		if(!newFriendDic.ContainsKey(friendOid))
			newFriendDic.Add(friendOid, new NewFriendData());
		SaveFriendPrefs();
	}

	/// <summary>
	/// The friend's record, made empty when there is none yet.
	/// </summary>
	public NewFriendData GetNewFriendData(long friendOid)
	{
		NewFriendData data;
		// A missing record is added but not saved here; the callers that change it save it.
		if(!newFriendDic.TryGetValue(friendOid, out data))
		{
			data = new NewFriendData();
			newFriendDic.Add(friendOid, data);
		}
		return data;
	}

	public void FavoriteFriendData(long friendOid)
	{
		NewFriendData data = GetNewFriendData(friendOid);
		// Each call flips the favourite mark.
		data.MyFavorites = !data.MyFavorites;
		SaveFriendPrefs();
	}

	public bool IsNewFriendDicData(long friendOid)
	{
		NewFriendData data;
		return newFriendDic.TryGetValue(friendOid, out data) && data.isNew;
	}

	public bool IsNewFriendRequestData(long friendOid)
	{
		bool isNew;
		return newFriendRequestDic.TryGetValue(friendOid, out isNew) && isNew;
	}

	public void ReadNewFriendData(long friendOid)
	{
		GetNewFriendData(friendOid).isNew = false;
		SaveFriendPrefs();
	}

	public void ReadNewFriendRequestData(long friendOid)
	{
		// An oid with no request record gets none added.
		if(newFriendRequestDic.ContainsKey(friendOid))
			newFriendRequestDic[friendOid] = false;
		SaveFriendPrefs();
	}

	public void DeleteNewFriendData(long friendOid)
	{
		// Neither saves nor raises an event; the next SaveFriendPrefs writes the removal.
		newFriendDic.Remove(friendOid);
	}

	public void DeleteNewFriendRequestData(long friendOid)
	{
		newFriendRequestDic.Remove(friendOid);
	}

	public int AmountNewFriendCount()
	{
		// Counts only friends in the current list, so records of friends since removed are not
		// counted.
		return userFriendList.Count(a => IsNewFriendDicData(a.friend_oid));
	}

	public int AmountNewFriendRequestCount()
	{
		return userFriendRequestList.Count(a => IsNewFriendRequestData(a.friend_oid));
	}

	/// <summary>
	/// True when the user is neither a friend nor asking to be one, so a request can be offered.
	/// </summary>
	public bool IsNewFriendCheck(long userOid)
	{
		return GetUserFriend(userOid) == null && !userFriendRequestList.Exists(a => a.friend_oid == userOid);
	}

	public void SetUserHelperList(List<ApiUserFriend> list)
	{
		userHelperList = list;
	}

	public List<ApiUserFriend> GetUserHelperList()
	{
		return userHelperList;
	}

	public ApiUserFriend GetUserHelper(long userOid)
	{
		return userHelperList.Find(a => a.friend_oid == userOid);
	}

	/// <summary>
	/// A helper that was used is not offered again.
	/// </summary>
	public void RemoveUserHelperData(long userOid)
	{
		// RemoveAll drops every entry with that oid.
		userHelperList.RemoveAll(a => a.friend_oid == userOid);
	}

	/// <summary>
	/// A game resumed from its save gets back its helper and the helper's unit in the teams.
	/// </summary>
	public void CreateHelperDataFromSaveGame(GameSaveData data)
	{
		// Replaced by a list holding only the saved helper.
		userHelperList = new List<ApiUserFriend>();
		userHelperList.Add(new ApiUserFriend(data.helper));
		// Entries 0 to 2 are the team's units, so a fourth entry is the helper's unit.
		if(data.userUnitDataList.Count > 3)
			SetFriendCharacter(new UserCharacter(new ApiUserUnit(data.userUnitDataList[3])));
	}
	#endregion

	#region Stages and events
	public SingleModeType SelectedMode { get; set; }
	public GamePlayMode SelectedPlayMode { get; set; }
	public int SelectedAreaId { get; set; }
	public int SelectedChapterId { get; set; }
	public int SelectedStageId { get; set; }
	public ApiSpecialDungeon SelectedEventDungeon { get; set; }

	/// <summary>
	/// Every mode other than SingleMode counts as multiplay.
	/// </summary>
	public bool IsSinglePlay
	{
		get { return SelectedPlayMode == GamePlayMode.SingleMode; }
	}

	public bool IsMultiPlay
	{
		get { return SelectedPlayMode != GamePlayMode.SingleMode; }
	}

	/// <summary>
	/// The user hosts the game unless joining another's room.
	/// </summary>
	public bool IsHost
	{
		// True in single play as well.
		get { return SelectedPlayMode != GamePlayMode.MultiJoinMode; }
	}

	/// <summary>
	/// Marks the cleared stages with their ranks; an area that opens by it is marked newly
	/// unlocked.
	/// </summary>
	public void SetClearStageList(List<ApiClearStage> list)
	{
		// Locked areas are noted before the stages change, so only areas that go from locked to
		// unlocked get IsNewUnlock.
		List<ExAreaData> lockedAreaList = areaList.FindAll(a => !a.IsUnlock);
		for(int i = 0; i < list.Count; ++i)
		{
			ExStageData stage = GetStageDataById(list[i].stage_id);
			// A stage id missing from the tables is skipped.
			if(stage == null)
				continue;
			stage.IsClear = true;
			// The best rank is kept; e.g. stored 2 and a new clear of 1 leaves 2.
			if(list[i].stage_rank > stage.ClearRank)
				stage.ClearRank = list[i].stage_rank;
		}
		for(int i = 0; i < lockedAreaList.Count; ++i)
			lockedAreaList[i].IsNewUnlock = lockedAreaList[i].IsUnlock;
	}

	List<ApiSpecialDungeon> specialDungeonList;
	List<ApiSpecialDungeon> standardDungeonList = new List<ApiSpecialDungeon>();

	public void SetSpecialDungeonList(List<ApiSpecialDungeon> list)
	{
		for(int i = 0; i < list.Count; ++i)
			list[i].targetChapter = GetChapterDataById(list[i].chapter_id);
		specialDungeonList = list;
	}

	/// <summary>
	/// The special dungeons whose chapter is in the tables, by their sort index.
	/// </summary>
	public List<ApiSpecialDungeon> GetSpecialDungeonSortList()
	{
		if(specialDungeonList == null)
			return new List<ApiSpecialDungeon>();
		// A new filtered list; e.g. sort_idx 3, 1 with a known chapter and 2 with an unknown one
		// gives [1, 3].
		return specialDungeonList.Where(a => a.targetChapter != null).OrderBy(a => a.sort_idx).ToList();
	}

	/// <summary>
	/// The event list wants fetching when there is none yet or one of its events has closed.
	/// </summary>
	public bool CheckSpecialEventRefesh()
	{
		if(specialDungeonList == null)
			return true;
		System.DateTime now = Singleton<TimeManager>.Instance.Now;
		// Any event whose close time has passed asks for a refresh, even if others still run.
		return specialDungeonList.Exists(a => a.close_date < now);
	}

	public void SetStandardDungeonList(List<ApiSpecialDungeon> list)
	{
		standardDungeonList = list;
	}

	public List<ApiSpecialDungeon> GetStandardDungeonList()
	{
		return standardDungeonList;
	}

	bool IsEventRunning(ApiSpecialDungeon dungeon)
	{
		System.DateTime now = Singleton<TimeManager>.Instance.Now;
		// Both the start and close times count as running; no dungeon counts as none running.
		return dungeon != null && dungeon.start_date <= now && now <= dungeon.close_date;
	}

	/// <summary>
	/// A stage's AP cost, halved while the selected event with half stamina runs.
	/// </summary>
	public int NowEventAP(int bcCost)
	{
		if(IsEventRunning(SelectedEventDungeon) && SelectedEventDungeon.is_half_stamina)
			return bcCost / 2;
		return bcCost;
	}

	/// <summary>
	/// The badge sprite of the selected event while it runs, else null.
	/// </summary>
	public string NowEventType()
	{
		if(!IsEventRunning(SelectedEventDungeon))
			return null;
		return SelectedEventDungeon.is_half_stamina ? "quest_icon_event_half" : "quest_icon_event";
	}
	#endregion

	#region Game start and result
	public long GameDataIndex { get; set; }
	public List<ApiGameData> GameDataList { get; set; }
	public List<List<ApiLootData>> LootDataList { get; set; }
	public List<List<int>> LootGameItemDataList { get; set; }
	public ApiClearGameLootData ClearLootData { get; set; }
	public ApiBonusGameLootData BonusGameLootData { get; set; }
	public List<ApiBonusGameLootData> BonusGameLootDataList { get; set; }
	ApiGameClearResult lastClearResult;
	/// <summary>
	/// The last game's clear; it also marks its stage cleared, as the login's list does.
	/// </summary>
	public ApiGameClearResult LastClearResult {
		get { return lastClearResult; }
		set {
			lastClearResult = value;
			// A one-stage list goes through SetClearStageList, so areas opened by this clear are
			// marked newly unlocked.
			SetClearStageList(new List<ApiClearStage> { new ApiClearStage { stage_id = value.stage_id, stage_rank = value.stage_clear_rank } });
		}
	}
	public ApiChapterReward ChapterReward { get; set; }
	public ApiRelationshipReward RelationshipReward { get; set; }

	public int mvpUnitIndex;
	#endregion

	#region Multiplay
	public int multiChannelID;
	public ApiMultiRoomKey multiRoomKey;
	public MultiRoomSetting multiRoomSetting = new MultiRoomSetting();
	public List<long> disconnectedUserList = new List<long>();

	SocketCommon.MultiGameRoomStruct multiGameRoomInfo;
	List<NetworkUser> networkUserList = new List<NetworkUser>();

	public SocketCommon.MultiGameRoomStruct GetMultiGameRoomInfo()
	{
		return multiGameRoomInfo;
	}

	/// <summary>
	/// The room as the room server last sent it; its players are made again from it.
	/// </summary>
	public void SetMultiGameRoomInfo(SocketCommon.MultiGameRoomStruct room)
	{
		multiGameRoomInfo = room;
		// Dropping the cache makes RoomCharacterList build the players again from this room.
		roomCharacterList = null;
	}

	MultiRoomCharacter[] roomCharacterList;

	/// <summary>
	/// The players of the room, host first; made once a room, so their characters keep later
	/// updates.
	/// </summary>
	public MultiRoomCharacter[] RoomCharacterList
	{
		get
		{
			if(roomCharacterList == null)
			{
				List<MultiRoomCharacter> list = new List<MultiRoomCharacter>();
				// With no room or no player list the array is empty, and it is cached until the
				// next SetMultiGameRoomInfo.
				if(multiGameRoomInfo != null && multiGameRoomInfo.PlayerList != null)
				{
					foreach(SocketCommon.MultiGameRoomPlayerStruct player in multiGameRoomInfo.PlayerList)
						list.Add(new MultiRoomCharacter(player));
				}
				roomCharacterList = list.ToArray();
			}
			return roomCharacterList;
		}
	}

	public void BackupConnectedNetworkUserList(List<NetworkUser> list)
	{
		// A copy, so later changes to the caller's list leave it as it was.
		networkUserList = new List<NetworkUser>(list);
	}

	public List<NetworkUser> GetNetworkUserList()
	{
		return networkUserList;
	}
	#endregion

	public override void Init()
	{
		// Starts in single play in the standard mode.
		SelectedMode = SingleModeType.Standard;
		SelectedPlayMode = GamePlayMode.SingleMode;
	}
}
