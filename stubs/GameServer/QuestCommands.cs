// Stand-in for the game server's quest commands: cleared stages, event information, game start
// (stamina, rounds and loot drawn from the stage tables), game end (rank, experience, rewards),
// failed stage, resurrection and the side-story end.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		/// <summary>Gold paid per stamina point a cleared stage cost.</summary>
		const int GoldPerStamina = 100;
		/// <summary>Crystals for a resurrection.</summary>
		const int ReviveCost = 5;
		/// <summary>Crystals for clearing every stage of a chapter the first time.</summary>
		const int ChapterClearCrystals = 5;
		/// <summary>Percent chances: a mob drops a unit, a boss drops one, a lucky bonus unit.</summary>
		const int MobDropChance = 30;
		const int BossDropChance = 60;
		const int BonusChance = 20;

		void AddQuestCommands()
		{
			Add("EX_GET_CLEAR_STAGE", true, c => new JObject { { "clearstage_tbl", new JArray(c.User.Clears.Select(p =>
				ToJson(new ApiClearStage { stage_id = p.Key, stage_rank = p.Value }))) } });
			Add("EX_GET_EVENT_INFORMATION", true, c => new JObject {
				{ "gacha_event_new_tbl", new JArray(GachaEvents().Select(e => ToJson(e))) },
				{ "special_dungeon_tbl", new JArray(SpecialDungeons().Select(d => ToJson(d))) },
				{ "event_standard_dungeon_tbl", new JArray() },
				{ "enchant_event_tbl", ToJson(new ApiEnchantEvent { is_event = false, begin_date = Now.Date, end_date = Now.Date }) } });
			Add("EX_GAME_START", true, GameStart);
			Add("EX_GET_GAME_START_DATA", true, c =>
			{
				GameRun run = c.User.Playing;
				Require(run != null && run.Index == c.Long("gamedata_index") && run.StageId == c.Int("stage_id"), ApiErrorType.NotExistsGame, "No such game.");
				return GameData(run);
			});
			Add("EX_GAME_END", true, c => GameEnd(c, c.User.Playing));
			Add("EX_SET_FAILED_STAGE", true, c =>
			{
				c.User.Playing = null;
				return null;
			});
			Add("EX_GAME_RESURRECTION", true, c =>
			{
				Require(c.User.Playing != null, ApiErrorType.NotExistsGame, "No game to continue.");
				SpendCash(c.User, ReviveCost);
				return new JObject { { "user_tbl", UserTbl(c.User) } };
			});
			Add("EX_SUBSCENARIO_GAME_END", true, SubScenarioEnd);
		}

		/// <summary>This week's event summon (Monday to Sunday), while its pool has units.</summary>
		List<ApiGachaEvent> GachaEvents()
		{
			List<ApiGachaEvent> list = new List<ApiGachaEvent>();
			if (EventPool().Count == 0)
				return list;
			DateTime monday = Now.Date.AddDays(-(((int)Now.DayOfWeek + 6) % 7));
			list.Add(new ApiGachaEvent { is_event = true, gacha_kind = GachaKind.EXTRABATMANGACHA,
				event_banner_img = Url + "res/gacha_event.png", begin_date = monday, end_date = monday.AddDays(7).AddSeconds(-1) });
			return list;
		}

		/// <summary>
		/// The chapters of the special areas (not the tutorial's), open all of today and the next six days.
		/// </summary>
		List<ApiSpecialDungeon> SpecialDungeons()
		{
			List<ApiSpecialDungeon> list = new List<ApiSpecialDungeon>();
			foreach (ExChapterData ch in Tables.Chapters.OrderBy(x => x.areaId).ThenBy(x => x.no))
			{
				ExAreaData area = Tables.Area(ch.areaId);
				if (area == null || area.mode != SingleModeType.Special || area.id == TutorialManager.TutorialActId)
					continue;
				list.Add(new ApiSpecialDungeon { chapter_id = ch.id, resource_url = Url + "res/special_" + ch.id + ".png",
					start_date = Now.Date, close_date = Now.Date.AddDays(7).AddSeconds(-1), is_event = 1, sort_idx = ch.no });
			}
			return list;
		}

		/// <summary>Open when its unlock stage is cleared; a special area's stage also while its dungeon is open.</summary>
		void CheckStageOpen(Account acc, ExStageData stage)
		{
			Require(stage.unlockStageId == 0 || acc.Clears.ContainsKey(stage.unlockStageId), ApiErrorType.ImpossibleRequest, "That stage is locked.");
			ExAreaData area = Tables.Area(stage.AreaID);
			if (area != null && area.mode == SingleModeType.Special && area.id != TutorialManager.TutorialActId)
				Require(SpecialDungeons().Any(d => d.chapter_id == stage.chapterId && d.start_date <= Now && Now <= d.close_date),
					ApiErrorType.ImpossibleRequest, "That dungeon is closed.");
		}

		T PickOne<T>(IList<T> list)
		{
			return list[random.Next(list.Count)];
		}

		/// <summary>A random summonable character of the given grades and kind, or 0 when none is.</summary>
		int RandomUnitId(CharacterGrade min, CharacterGrade max, bool normalOnly)
		{
			List<ExCharacterData> pool = Summonable().Where(ch => ch.grade >= min && ch.grade <= max
				&& (!normalOnly || ch.char_type == CharacterType.Normal)).ToList();
			return pool.Count > 0 ? PickOne(pool).char_id : 0;
		}

		/// <summary>
		/// Draws the stage's rounds (a position and a mob entry of each round row) and their loot:
		/// a mob drops its own character when that can be owned, else a grade N unit.
		/// </summary>
		GameRun DrawGame(ExStageData stage)
		{
			List<ExRoundData> rounds = Tables.RoundsOfStage(stage.id);
			Require(rounds.Count > 0, ApiErrorType.NotExistsEssentialData, "That stage has no rounds.");
			GameRun run = new GameRun();
			run.Index = State.NextGameIndex++;
			run.StageId = stage.id;
			HashSet<int> ownable = new HashSet<int>(Summonable().Select(ch => ch.char_id));
			foreach (ExRoundData round in rounds)
			{
				ApiGameData data = new ApiGameData();
				data.roundId = round.id;
				data.positionId = round.positionIdList != null && round.positionIdList.Length > 0 ? PickOne(round.positionIdList) : 0;
				data.mobEntryId = round.mobEntryIdList != null && round.mobEntryIdList.Length > 0 ? PickOne(round.mobEntryIdList) : 0;
				run.Rounds.Add(data);

				List<ApiLootData> loot = new List<ApiLootData>();
				ExMobEntry entry = Tables.MobEntry(data.mobEntryId);
				for (int i = 0; entry != null && entry.mobIdList != null && i < entry.mobIdList.Length; ++i)
				{
					int mobId = entry.mobIdList[i];
					if (mobId == 0)
						continue;
					ExMobStatData mob = Tables.MobStat(mobId);
					int chance = loot.Count + 1 == entry.bossNo ? BossDropChance : MobDropChance;
					int unit = 0;
					if (random.Next(100) < chance)
						unit = mob != null && ownable.Contains(mob.characterId) ? mob.characterId : RandomUnitId(CharacterGrade.N, CharacterGrade.N, false);
					loot.Add(new ApiLootData { mobId = mobId, lootUnitId = unit });
				}
				run.Loot.Add(loot);
			}
			run.ClearLoot.general_loot = RandomUnitId(CharacterGrade.N, CharacterGrade.R, false);
			run.ClearLoot.rank_loot = RandomUnitId(CharacterGrade.R, CharacterGrade.SR, true);
			run.Bonus.item1 = random.Next(100) < BonusChance ? RandomUnitId(CharacterGrade.N, CharacterGrade.R, false) : 0;
			run.Bonus.item2 = random.Next(100) < BonusChance ? RandomUnitId(CharacterGrade.N, CharacterGrade.R, false) : 0;
			return run;
		}

		JObject GameData(GameRun run)
		{
			return new JObject {
				{ "gamedata_index", run.Index },
				{ "gamedata_tbl", new JArray(run.Rounds.Select(r => ToJson(r))) },
				{ "gameloot_tbl", new JArray(run.Loot.Select(l => new JArray(l.Select(x => ToJson(x))))) },
				{ "clear_gameloot_tbl", ToJson(run.ClearLoot) },
				{ "bonus_gameloot_tbl", ToJson(run.Bonus) } };
		}

		/// <summary>
		/// Checks the stage, the team and the unit slots, takes the stage's stamina and draws the game.
		/// </summary>
		JObject GameStart(Call c)
		{
			Account acc = c.User;
			ExStageData stage = Tables.Stage(c.Int("stage_id"));
			Require(stage != null, ApiErrorType.NotExistsData, "No such stage.");
			CheckStageOpen(acc, stage);
			Require(acc.Units.Count <= acc.UnitMax, ApiErrorType.OverflowData, "Your unit slots are over the limit.");
			GameRun run = DrawGame(stage);
			if (c.Has("deck_oid"))
			{
				ApiUnitTeam deck = OwnDeck(acc, c.Long("deck_oid"));
				run.DeckOid = deck.deck_oid;
				run.UnitOids.AddRange(new[] { deck.leader, deck.unit1, deck.unit2 }.Where(o => o != 0));
			}
			// The tutorial's scripted helper is no account; such a helper earns no friend points.
			if (c.Has("assistant_oid"))
			{
				run.HelperOid = c.Long("assistant_oid");
				run.HelperCharId = c.Has("assistunit_table_index") ? c.Int("assistunit_table_index") : 0;
			}
			SpendEnergy(acc, stage.bc_cost);
			acc.Playing = run;
			if (run.HelperCharId != 0 && !acc.Collection.ContainsKey(run.HelperCharId) && Tables.Character(run.HelperCharId) != null)
			{
				acc.Collection[run.HelperCharId] = CollectionState.Experience;
				acc.SyncCollection = true;
			}
			JObject reply = GameData(run);
			reply["user_tbl"] = UserTbl(acc);
			return reply;
		}

		/// <summary>The game's rule (GameManager.GetCurrentStageRank) on the clearing turn, one less
		/// than the one-based count it sends: S below the stage's S-rank turns, A within 4 more, B
		/// within 8 more, else C.</summary>
		static StageRank RankFor(ExStageData stage, int turns)
		{
			int turn = turns - 1;
			if (turn < stage.sRankClearTurn)
				return StageRank.S;
			if (turn < stage.sRankClearTurn + 4)
				return StageRank.A;
			if (turn < stage.sRankClearTurn + 8)
				return StageRank.B;
			return StageRank.C;
		}

		/// <summary>
		/// Records the clear at its best rank; the first time every stage of the chapter is cleared
		/// it pays the chapter reward.
		/// </summary>
		ApiChapterReward RecordClear(Account acc, ExStageData stage, StageRank rank)
		{
			StageRank old;
			if (!acc.Clears.TryGetValue(stage.id, out old) || old < rank)
				acc.Clears[stage.id] = rank;
			Progress(acc, "clear", 1);
			ApiChapterReward reward = new ApiChapterReward { li_unit = new ApiUserUnit[0] };
			List<ExStageData> chapter = Tables.StagesOfChapter(stage.chapterId);
			if (!acc.ChapterRewards.Contains(stage.chapterId) && chapter.All(s => acc.Clears.ContainsKey(s.id)))
			{
				acc.ChapterRewards.Add(stage.chapterId);
				reward.is_achieve = true;
				reward.reward_oid = (int)RewardType.CRYSTAL;
				reward.reward_value = ChapterClearCrystals;
				acc.Cash += ChapterClearCrystals;
			}
			return reward;
		}

		/// <summary>The units the tutorial's stage also gives, those its lobby lessons point at:
		/// character and level (a unit at its cap to over-level, one below its last level to raise,
		/// materials to enchant and evolve).</summary>
		static readonly int[,] TutorialUnits = { { 100110001, 29 }, { 100110002, 25 }, { 100320004, 1 }, { 100320004, 1 },
			{ 100110001, 1 }, { 100910001, 1 }, { 100910001, 1 }, { 100910001, 1 }, { 100920002, 1 } };

		/// <summary>
		/// Ends a cleared game: rank from the turns, user and unit experience from the stage (the
		/// MVP twice), gold for the stamina, friend points for the helper, and the units the mobs
		/// dropped, the clear loot (rank loot on S) and the lucky bonus.
		/// </summary>
		JObject GameEnd(Call c, GameRun run)
		{
			Account acc = c.User;
			Require(run != null, ApiErrorType.NotExistsGame, "No game to end.");
			ExStageData stage = Tables.Stage(run.StageId);
			long mvp = c.Long("mvp_unitoid");
			StageRank rank = RankFor(stage, c.Int("clear_turn_count"));
			acc.Playing = null;

			ApiChapterReward chapterReward = RecordClear(acc, stage, rank);
			AddUserExp(acc, stage.userExp);
			AddGold(acc, (long)stage.bc_cost * GoldPerStamina);
			List<ApiUserUnit> changed = new List<ApiUserUnit>();
			foreach (long oid in run.UnitOids)
			{
				ApiUserUnit unit = acc.Unit(oid);
				if (unit == null)
					continue;
				AddUnitExp(unit, oid == mvp ? stage.unitExp * 2 : stage.unitExp);
				changed.Add(unit);
			}
			Account helper = run.HelperOid != 0 ? Find(run.HelperOid) : null;
			if (helper != null)
			{
				FriendLink link;
				bool friend = acc.Friends.TryGetValue(helper.Oid, out link) && link.Status == FriendStatus.Complete;
				int points = friend ? Tables.Config.help_friend_point : Tables.Config.help_recommend_point;
				AddFriendPoint(acc, points);
				AddFriendPoint(helper, points);
			}

			List<int> won = run.Loot.SelectMany(l => l.Select(x => x.lootUnitId)).ToList();
			won.Add(run.ClearLoot.general_loot);
			if (rank == StageRank.S)
				won.Add(run.ClearLoot.rank_loot);
			won.Add(run.ClearLoot.event_loot);
			won.Add(run.Bonus.item1);
			won.Add(run.Bonus.item2);
			foreach (int id in won.Where(id => id != 0))
				changed.Add(NewUnit(acc, id));
			// The tutorial's stage also gives the units its lobby lessons point at, at their levels.
			if (stage.id == TutorialManager.TutorialStageId)
			{
				for (int i = 0; i < TutorialUnits.GetLength(0); ++i)
				{
					ApiUserUnit unit = NewUnit(acc, TutorialUnits[i, 0]);
					unit.unit_level = TutorialUnits[i, 1];
					unit.unit_total_exp = LevelStartExp(CharacterOf(unit).grade, unit.unit_level);
					changed.Add(unit);
				}
			}

			return new JObject {
				{ "user_tbl", UserTbl(acc) },
				{ "clear_result_tbl", ToJson(new ApiGameClearResult { stage_id = stage.id, stage_clear_rank = rank, mvp_unit = mvp }) },
				{ "chapt_reward_tbl", ToJson(chapterReward) },
				{ "unit_tbl", UnitList(changed) } };
		}

		/// <summary>A side story read to its end counts as its stage cleared, with the stage's user experience.</summary>
		JObject SubScenarioEnd(Call c)
		{
			Account acc = c.User;
			ExStageData stage = Tables.Stage(c.Int("stage_id"));
			Require(stage != null, ApiErrorType.NotExistsData, "No such stage.");
			ExAreaData area = Tables.Area(stage.AreaID);
			Require(area != null && area.mode == SingleModeType.Senario, ApiErrorType.WrongRequest, "That stage is not a side story.");
			Require(stage.unlockStageId == 0 || acc.Clears.ContainsKey(stage.unlockStageId), ApiErrorType.ImpossibleRequest, "That story is locked.");
			bool first = !acc.Clears.ContainsKey(stage.id);
			ApiChapterReward reward = RecordClear(acc, stage, StageRank.S);
			if (first)
				AddUserExp(acc, stage.userExp);
			return new JObject {
				{ "user_tbl", UserTbl(acc) },
				{ "chapt_reward_tbl", ToJson(reward) },
				{ "clear_result_tbl", ToJson(new ApiGameClearResult { stage_id = stage.id, stage_clear_rank = StageRank.S, mvp_unit = 0 }) } };
		}
	}
}
