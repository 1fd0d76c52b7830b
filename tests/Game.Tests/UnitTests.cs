/*
 * Drives the unit hub's screens through GameRun against the GameServerStub. Each test makes a new
 * account in the lobby, with extra units added by a setup callback, and taps its way through the
 * hub. It then checks both the stub's account (gold, units, decks) and the client's DataManager
 * view. A new account starts with three units and 10000 gold, so given units begin at Units[3] and
 * costs are read off that total. Steps turns unit oids into taps on the grid cell showing that
 * unit, which Cell looks up among the active reuse cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

/// The unit hub's screens, driven as the player taps them.
public class UnitTests
{
	static DataManager Data { get { return DataManager.Instance; } }

	/// A new account, its units given by setup, in the unit hub.
	static GameRun Hub(string nick, Action<Account> setup = null)
	{
		// Whatever setup adds to the account is already on the hub's lists when the tests open
		// them.
		GameRun run = GameRun.InLobby(nick, setup);
		// The notice and attendance popups shown on entry are closed before the unit tab is
		// tapped; Do returns the run, so the helper hands it back ready for more commands.
		return run.Do("wait 2", "tap ui_popup_notice/btn_ok", "tap ui_popup_attendance/btn_ok", "tap tab_unit", "wait 1");
	}

	static ApiUserUnit Give(Account acc, int charId, int level = 1, int exp = 0, int overLevel = 0)
	{
		// Each unit takes the next oid from the stub's counter, so oids grow in the order units
		// are given; the Acquire sort check and index lookups such as Units[3] rely on that order,
		// and exp is the unit's total experience.
		ApiUserUnit u = new ApiUserUnit { unit_oid = GameRun.Server.State.NextUnitOid++, user_oid = acc.Oid, unit_id = charId,
			unit_level = level, unit_total_exp = exp, level_upgrade = overLevel };
		acc.Units.Add(u);
		return u;
	}

	static Account Acc(GameRun run) { return GameRun.Server.State.Accounts[run.UserOid]; }
	static string Text(string path) { return GameRun.Find<UILabel>(path).text; }
	static string GameText(string key) { return Data.GetGameText(key); }

	/// The grid cell that shows the unit (cells are named after their place in the list).
	static string Cell(long oid)
	{
		// Only active slots on a reuse cell that hold a character count, so hidden cells and slots
		// outside the grid are passed over; First throws if the unit is not on screen.
		UIUnitSlot slot = UnityEngine.Object.FindObjectsOfType<UIUnitSlot>().First(s => s.gameObject.activeInHierarchy
			&& s.GetComponent<UIReuseCell>() != null && s.userCharacter != null && s.userCharacter.uid == oid);
		return "contents/" + slot.name;
	}

	/// Runs the player's commands; a unit oid among them is a tap on that unit's cell.
	static void Steps(GameRun run, params object[] steps)
	{
		// A long step is a unit oid, turned into a tap on its cell only when its turn comes, so
		// earlier steps can open the screen first; any other step must be a string command or the
		// cast throws.
		foreach (object step in steps)
			run.Do(step is long ? "tap " + Cell((long)step) : (string)step);
	}

	/// <summary>
	/// The list as the screen holds it after its sort and filter, which the sort and filter tests
	/// read back.
	/// </summary>
	static List<UserCharacter> Listed() { return GameRun.Find<UIUnitList>("ui_unit_list").UnitListData; }

	#region List, detail, team, sale and collection
	[Fact]
	public void ListShowsTheUnitsAndSortsByEachKeyBothWays()
	{
		// Three units given to an account that starts with three make the amount read 6.
		GameRun run = Hub("USort", a => { Give(a, 100230004, 5, 1600); Give(a, 100320004, 3, 700); Give(a, 100910001); });
		run.Do("tap ui_gnb_unit/btn_group/btn_06", "wait 1");
		Assert.Equal("6", Text("ui_unit_amount/amount"));
		// Level first, highest first; equal levels keep normal units before materials.
		Assert.Equal(new[] { 5, 3 }, Listed().Take(2).Select(u => u.level));
		Assert.Equal(CharacterType.Material, Listed().Last().char_type);
		string caption = Text("ui_info_bar/type");

		// Each sort mode maps to the field its order is checked on; Speed is checked on
		// attackDistance and Acquire on the oid, which grows with acquisition.
		var keys = new Dictionary<UnitSortMode, Func<UserCharacter, int>>
		{
			{ UnitSortMode.Level, u => u.level }, { UnitSortMode.HP, u => u.hp }, { UnitSortMode.Attack, u => u.attack },
			{ UnitSortMode.Speed, u => u.attackDistance }, { UnitSortMode.Acquire, u => (int)u.uid }, { UnitSortMode.No, u => u.index },
			{ UnitSortMode.Element, u => (int)u.property }, { UnitSortMode.Grade, u => (int)u.grade }, { UnitSortMode.Class, u => (int)u.job },
			{ UnitSortMode.Lucky, u => u.luck_point }, { UnitSortMode.AttackType, u => (int)u.attackType },
		};
		foreach (var key in keys)
			for (int by = 0; by < 2; ++by)
			{
				// The sort button is named by the mode's enum value; btn_check00 asks for
				// ascending and btn_check01 for descending.
				run.Do("tap btn_sort", "tap group_sort/" + (int)key.Key, "tap group_sort_by/btn_check0" + by, "tap btn_change");
				int[] values = Listed().Select(key.Value).ToArray();
				Assert.Equal(6, values.Length);
				// Comparing with a sorted copy passes only if the list was already in that order;
				// equal values may stand in any order.
				Assert.Equal(by == 0 ? values.OrderBy(v => v) : values.OrderByDescending(v => v), values);
			}
		// After the loop the last key, AttackType, is the one named on the sort button.
		Assert.Equal(GameText("text_attack_type"), Text("btn_sort/name"));
		// The last key shows the level again, under the level's caption and not the number's.
		Assert.Equal(caption, Text("ui_info_bar/type"));
	}

	[Fact]
	public void SortFiltersByElementAndGradeAndCancelKeepsTheOldSort()
	{
		GameRun run = Hub("UFilter", a => { Give(a, 100230004); Give(a, 100120002); });
		run.Do("tap ui_gnb_unit/btn_group/btn_06", "wait 1");
		// Element button 1 is FIRE (bit 1 << 1); ticking it clears ALL.
		run.Do("tap btn_sort", "tap group_element/btn_check01", "tap btn_change");
		// Count > 0 keeps All from passing on an empty list, and the next check shows some
		// non-fire units were left out.
		Assert.True(Listed().Count > 0 && Listed().All(u => u.property == CharacterElement.FIRE));
		Assert.True(Listed().Count < Data.GetUserCharacterList().Count);
		// btn_check00 is ALL, which brings every unit back.
		run.Do("tap btn_sort", "tap group_element/btn_check00", "tap btn_change");
		Assert.Equal(Data.GetUserCharacterList().Count, Listed().Count);

		// The grade mask is set straight on the static field, not through the popup; sort mode 8
		// is Grade, as the check after the cancel shows.
		UIPopupUnitSort.SortGradeBitMask = UnitSortGrade.R;
		run.Do("tap btn_sort", "tap group_sort/8", "tap btn_change");
		Assert.True(Listed().Count == 2 && Listed().All(u => u.grade == CharacterGrade.R));

		// Back cancels: the mode chosen in the popup is dropped.
		run.Do("tap btn_sort", "tap group_sort/1", "back");
		Assert.Equal(UnitSortMode.Grade, UIPopupUnitSort.SortMode);
		// The mask is static and outlives the test, so it is put back to ALL for the tests after
		// it.
		UIPopupUnitSort.SortGradeBitMask = UnitSortGrade.ALL;
	}

	[Fact]
	public void DetailAndIllustrationOpenAndTheLockIsSavedOnClose()
	{
		GameRun run = Hub("ULock");
		// Jun is one of the starting units, so this account needs no setup.
		long jun = Acc(run).Units.First(u => u.unit_id == 100210001).unit_oid;
		run.Do("tap ui_gnb_unit/btn_group/btn_06", "wait 1");
		// A cell shows a marker only where the slot sets one: none on Jun before its lock.
		Assert.DoesNotContain(new[] { "ui_slot_frame/ui_unlock", "ui_noti_used", "ui_ban", "ui_same" }, m => GameRun.Shows(Cell(jun) + "/" + m));
		Steps(run, jun);
		Assert.Equal("Jun", Text("ui_popup_unit_detail/ui_content/unit_name"));
		run.Do("tap ui_popup_unit_detail/btn_zoom");
		Assert.Equal("Jun", Text("ui_popup_unit_illust/panel_image/ui_name"));
		// back closes the illustration; the lock toggled in the detail reaches the server by the
		// time the popup is closed.
		run.Do("back", "tap ui_popup_unit_detail/btn_lock", "tap ui_popup_unit_detail/btn_close");
		Assert.False(GameRun.Shows("ui_popup_unit_detail"));
		Assert.True(Acc(run).Unit(jun).ishold);
		Assert.True(GameRun.Shows(Cell(jun) + "/ui_slot_frame/ui_unlock"));

		// A second toggle and close unlocks Jun again.
		Steps(run, jun, "tap ui_popup_unit_detail/btn_lock", "tap ui_popup_unit_detail/btn_close");
		Assert.False(Acc(run).Unit(jun).ishold);
	}

	[Fact]
	public void TeamSetPutsAUnitInTheNextTeamAndSavesIt()
	{
		GameRun run = Hub("UTeam", a => Give(a, 100220003));
		long nara = Acc(run).Units.Last().unit_oid;
		// btn_00 opens the teams and btn_right moves from team 1 to team 2.
		run.Do("tap ui_gnb_unit/btn_group/btn_00", "wait 1", "tap ui_team/btns/btn_right", "wait 1");
		Assert.Equal(GameText("team") + " 2", Text("ui_unit_team/ui_teamNum"));
		// Tapping the team's first slot opens the picker, and tapping Nara's cell puts her there.
		Steps(run, "tap teamset_01/ui_unit_group/ui_unit_slot_00", "wait 1", nara, "wait 1");
		Assert.Equal("Nara", GameRun.Find<UITeamSet>("teamset_01").GetTeamUnit(0).name);
		run.Do("back", "wait 1");
		// Decks[1] is team 2, whose first slot is stored as its leader.
		ApiUnitTeam team2 = Acc(run).Decks[1];
		Assert.True(team2.is_use);
		Assert.Equal(nara, team2.leader);
	}

	[Fact]
	public void TeamSetRefusesASecondCopyOfACharacterAndComparesBeforeAReplace()
	{
		GameRun run = Hub("UTwins", a => { Give(a, 100110001); Give(a, 100220003); });
		// Units[3] is a second copy of a character already in team 1, so putting it in the second
		// place is refused; Nara then goes there after the comparison popup.
		long copy = Acc(run).Units[3].unit_oid, nara = Acc(run).Units[4].unit_oid;
		Steps(run, "tap ui_gnb_unit/btn_group/btn_00", "wait 1", "tap teamset_00/ui_unit_group/ui_unit_slot_01", "wait 1", copy);
		Assert.Equal(GameText("text_same_unit"), GameRun.Find<UIPopupBase>("ui_popup_common_ok").PopupText);
		Steps(run, "tap ui_popup_common_ok/OnPopupOk", nara);
		Assert.True(GameRun.Shows("ui_popup_unit_compare/ui_unit_info_blue"));
		run.Do("tap ui_popup_unit_compare/OnPopupOk", "wait 1", "back", "wait 1");
		ApiUnitTeam team1 = Acc(run).Decks[0];
		// Only the second place changes: the leader and third place keep the first and third
		// starting units.
		Assert.Equal(new[] { Acc(run).Units[0].unit_oid, nara, Acc(run).Units[2].unit_oid }, new[] { team1.leader, team1.unit1, team1.unit2 });
	}

	[Fact]
	public void SellTwoUnitsForGoldButNotALockedOrTeamUnit()
	{
		GameRun run = Hub("USell", a => { Give(a, 100910001); Give(a, 100210002); Give(a, 100110002).ishold = true; });
		Account acc = Acc(run);
		// team is the first starting unit, which sits in team 1.
		long dummy = acc.Units[3].unit_oid, jun = acc.Units[4].unit_oid, locked = acc.Units[5].unit_oid, team = acc.Units[0].unit_oid;
		// Neither the locked unit nor the team unit can be picked, so the count stays at 0 of the
		// 10 allowed.
		Steps(run, "tap ui_gnb_unit/btn_group/btn_07", "wait 1", locked, team);
		Assert.Equal("0[3082C8]/10", Text("ui_unit_sell_info/total_select_value"));
		Steps(run, dummy, jun);
		// The dummy and Jun together sell for 500.
		Assert.Equal("500", Text("ui_unit_sell_info/total_coin_value"));
		run.Do("tap ui_unit_sell_bottom/btn_sale");
		Assert.Equal("500", Text("ui_popup_unit_sale/ui_coin_value"));
		run.Do("tap ui_popup_unit_sale/btn_ok");
		// 10000 starting gold plus 500 gives 10500, on the server and on the client alike.
		Assert.Equal(10500, acc.Gold);
		Assert.Equal(10500, AppManager.Instance.userInfo.game_money);
		// Six units less the two sold leave four.
		Assert.Equal(4, acc.Units.Count);
		Assert.DoesNotContain(Listed(), u => u.uid == dummy || u.uid == jun);
		Assert.Equal("0[3082C8]/10", Text("ui_unit_sell_info/total_select_value"));
	}

	[Fact]
	public void CollectionEmblemsAndATeamsEmblemOpen()
	{
		GameRun run = Hub("UCollect");
		// btn_05 opens the collection and btn_01 its emblem tab.
		run.Do("tap ui_gnb_unit/btn_group/btn_05", "wait 1", "tap ui_collection/btn_group/btn_01", "wait 1");
		UIGrid emblems = GameRun.Find<UIGrid>("ui_gnb_emblem/ui_list/ui_scroll/contents");
		Assert.Equal(3, emblems.transform.childCount);
		// The grid child named 2 opens the info of team 2, whose description is checked.
		run.Do("tap ui_gnb_emblem/ui_list/ui_scroll/contents/2", "wait 1");
		Assert.True(GameRun.Shows("ui_gnb_emblem_info"));
		Assert.Equal(Data.GetTeamDataById(2).description, Text("ui_gnb_emblem_info/emblem_des"));
	}
	#endregion

	#region Growth: upgrade, evolution, mutation and over-level
	[Fact]
	public void UpgradeWithTwoMaterialsRaisesLevelAndExperience()
	{
		GameRun run = Hub("UGrow", a => { Give(a, 100110002); Give(a, 100110002); });
		Account acc = Acc(run);
		// The second starting unit is the base, and the two given copies are its materials.
		long jun = acc.Units[1].unit_oid, m1 = acc.Units[3].unit_oid, m2 = acc.Units[4].unit_oid;
		Steps(run, "tap ui_gnb_unit/btn_group/btn_01", "wait 1", jun, "wait 1", "tap mat_slot_0", "wait 1", m1, m2);
		Assert.Equal("5", Text("ui_unit_sell_info/unit_amount_value2"));
		run.Do("tap ui_unit_upgrade_bottom/btn_sale");
		// R materials ask first, listing them.
		Assert.Equal(2, GameRun.Find<UIGrid>("ui_popup_unit_upgrade_check/mat_list/grid").transform.childCount);
		run.Do("tap ui_popup_unit_upgrade_check/OnPopupOk", "wait 1");
		// The two materials give 400 experience for 200 gold, so gold falls from 10000 to 9800.
		Assert.Equal("+400", Text("ui_material_unit/ui_exp"));
		Assert.Equal("200", Text("ui_material_unit/ui_coin"));
		run.Do("tap ui_material_unit/btn_upgrade", "tap ui_popup_OkCancel/OnPopupOk", "wait 5");

		// The result shown (success_01 to 03) is the experience factor the server rolled.
		int factor = Enumerable.Range(1, 3).First(i => GameRun.Shows("ui_popup_enchant_ani/success/success_0" + i));
		ApiUserUnit unit = acc.Unit(jun);
		// The base had no experience, so its total is exactly 400 times the factor, e.g. 800 for
		// success_02.
		Assert.Equal(400 * factor, unit.unit_total_exp);
		Assert.Equal(9800, acc.Gold);
		Assert.Null(acc.Unit(m1));
		Assert.Null(acc.Unit(m2));
		UserCharacter shown = Data.GetUserCharacterList().Single(u => u.uid == jun);
		Assert.Equal(unit.unit_level, shown.level);
		Assert.True(shown.level >= 5);
		// Five units less the two materials leave three in the client's list.
		Assert.Equal(3, Data.GetUserCharacterList().Count);

		run.Do("tap ui_popup_enchant_ani/ui_bg", "wait 3");
		Assert.Equal(GameText("upgrade_result"), Text("ui_popup_unit_upgrade/title"));
		// Only factor 2 is shown as a great success.
		Assert.Equal(factor == 2, GameRun.Shows("ui_popup_unit_upgrade/Great success"));
	}

	[Fact]
	public void UpgradeStopsAtTheLevelCapAndRefusesWithoutMaterial()
	{
		// The base is level 29 with 10100 total experience, and three level-1 material units are
		// given.
		GameRun run = Hub("UCap", a => { Give(a, 100210001, 29, 10100); Give(a, 100910001, 1); Give(a, 100910001, 1); Give(a, 100910001, 1); });
		Account acc = Acc(run);
		long baseOid = acc.Units[3].unit_oid;
		// Upgrading with no material picked brings up the select-material warning.
		Steps(run, "tap ui_gnb_unit/btn_group/btn_01", "wait 1", baseOid, "wait 1", "tap ui_material_unit/btn_upgrade");
		Assert.Equal(GameText("select_material"), GameRun.Find<UIPopupBase>("ui_popup_Ok").PopupText);
		run.Do("tap ui_popup_Ok/OnPopupOk", "tap mat_slot_0", "wait 1");
		// Each of the three material units is tapped into the selection.
		foreach (ApiUserUnit m in acc.Units.Where(u => u.unit_id == 100910001).ToList())
			Steps(run, m.unit_oid);
		run.Do("tap ui_unit_upgrade_bottom/btn_sale", "wait 1", "tap ui_material_unit/btn_upgrade", "tap ui_popup_OkCancel/OnPopupOk", "wait 2");
		// N's cap is level 30, which a total of 10150 reaches: the rest is lost.
		ApiUserUnit unit = acc.Unit(baseOid);
		Assert.Equal(30, unit.unit_level);
		Assert.Equal(10150, unit.unit_total_exp);
		UserCharacter shown = Data.GetUserCharacterList().Single(u => u.uid == baseOid);
		// The client's copy agrees with the server's: at level 30 the unit counts as maxed.
		Assert.True(shown.IsMaxLevel());
		Assert.Equal(30, shown.level);
	}

	[Fact]
	public void EvolveAUnitAtItsFinalLevelIntoItsNextForm()
	{
		// The base is level 30 with 10150 total, an N at its cap; two material units and a second
		// copy of its character are given.
		GameRun run = Hub("UEvolve", a => { Give(a, 100110001, 30, 10150); Give(a, 100910001); Give(a, 100910001); Give(a, 100110001); });
		Account acc = Acc(run);
		long baseOid = acc.Units[3].unit_oid;
		Steps(run, "tap ui_gnb_unit/btn_group/btn_03", "wait 1", baseOid, "wait 1");
		// Both of the two materials needed are held.
		Assert.Equal("2[7E9860]/2", Text("mat_amount_01/ui_amount_info/value"));
		run.Do("tap ui_evolution_upgrade/btn_upgrade", "tap ui_popup_common_with_icon/OnPopupOk", "wait 2", "tap ui_popup_enchant_ani/btn_skip", "wait 1");
		Assert.Equal("Agent Aiden of the Black Lambs.", Text("ui_popup_unit_evolutionillust/ui_box/ui_desc"));
		ApiUserUnit unit = acc.Unit(baseOid);
		// Evolution swaps the unit's id for the next form's and starts it again at level 1.
		Assert.Equal(100110002, unit.unit_id);
		Assert.Equal(1, unit.unit_level);
		// The evolution costs 2000 of the 10000 starting gold.
		Assert.Equal(8000, acc.Gold);
		// Seven units less three consumed (the two materials and the copy) leave four.
		Assert.Equal(4, acc.Units.Count);
		// The new form is marked as got in the collection.
		Assert.Equal(CollectionState.Get, acc.Collection[100110002]);
		Assert.Equal(100110002, Data.GetUserCharacterList().Single(u => u.uid == baseOid).char_id);
	}

	[Fact]
	public void MutateAUnitIntoItsChoice()
	{
		GameRun run = Hub("UMutant", a =>
		{
			// The base is level 50 with 80850 total experience and over-level 2, and six materials
			// follow it.
			Give(a, 100120003, 50, 80850, 2);
			foreach (int id in new[] { 100910001, 100910001, 100910001, 100920002, 100920002, 100120003 }) Give(a, id);
			a.Gold = 20000;
		});
		Account acc = Acc(run);
		long baseOid = acc.Units[3].unit_oid;
		Steps(run, "tap ui_gnb_unit/btn_group/btn_04", "wait 1", baseOid, "wait 1");
		// The first mutation choice offered is Mira.
		Assert.Equal("Mira", GameRun.Find<UIUnitSlot>("contents/Mutation_Unit0").userCharacter.name);
		run.Do("tap contents/Mutation_Unit0", "wait 1", "tap ui_mutation_upgrade/btn_upgrade", "tap ui_popup_common_with_icon/OnPopupOk", "wait 2",
			"tap ui_popup_enchant_ani/btn_skip", "wait 1");
		Assert.Equal(GameText("mutation_result"), Text("ui_popup_unit_upgrade/title"));
		Assert.Equal("280", Text("ui_popup_unit_upgrade/ui_unit_base/unit_info/remain_lv_exp"));
		run.Do("tap ui_popup_unit_upgrade/btn_ok", "wait 1");
		ApiUserUnit unit = acc.Unit(baseOid);
		Assert.Equal(100120004, unit.unit_id);
		// The mutation costs 10000 of the 20000 set in setup.
		Assert.Equal(10000, acc.Gold);
		// Ten units (three starting, seven given) less the six materials leave four.
		Assert.Equal(4, acc.Units.Count);
		// Back on the mutation list, with the new form's detail.
		Assert.Equal(GNBLayerMode.Unit_MutationList, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
		Assert.Equal(CharacterGrade.SSR, GameRun.Find<UIPopupUnitDetail>("ui_popup_unit_detail").userCharacter.grade);
	}

	[Fact]
	public void OverLevelAUnitAtItsCap()
	{
		// The base is an R at level 25 with 14400 total, at its cap, with two materials.
		GameRun run = Hub("UOver", a => { Give(a, 100110002, 25, 14400); Give(a, 100910001); Give(a, 100920002); });
		Account acc = Acc(run);
		long baseOid = acc.Units[3].unit_oid;
		Steps(run, "tap ui_gnb_unit/btn_group/btn_02", "wait 1", baseOid, "wait 1");
		Assert.Equal("40", Text("maxlevelInfo/nextLevel"));
		run.Do("tap ui_overlevel_upgrade/ui_material_unit/btn_upgrade", "tap ui_popup_common_with_icon/OnPopupOk", "wait 2", "tap ui_popup_enchant_ani/btn_skip", "wait 1");
		Assert.Equal("40", Text("ui_popup_unit_overlevelillust/max_level"));
		ApiUserUnit unit = acc.Unit(baseOid);
		Assert.Equal(1, unit.level_upgrade);
		// Over-level raises level_upgrade to 1 and the level from 25 to 26, and the cap becomes
		// 40.
		Assert.Equal(26, unit.unit_level);
		// 6000 of the 10000 starting gold is spent.
		Assert.Equal(4000, acc.Gold);
		// Six units less the two materials leave four.
		Assert.Equal(4, acc.Units.Count);
		Assert.Equal(40, Data.GetUserCharacterList().Single(u => u.uid == baseOid).GetCurrentMaxLevel());
	}

	[Fact]
	public void GrowthScreensRefuseUnitsThatMissTheirTerms()
	{
		// An SR at level 10 and an R at 25, at its cap, with no materials for either.
		GameRun run = Hub("URefuse", a => { Give(a, 100120003, 10, 4050); Give(a, 100120002, 25, 15500); });
		Account acc = Acc(run);
		long sr = acc.Units[3].unit_oid, r = acc.Units[4].unit_oid;
		// Evolution: the starting Aiden N is below its final level.
		Steps(run, "tap ui_gnb_unit/btn_group/btn_03", "wait 1", acc.Units[0].unit_oid, "wait 1");
		Assert.Equal(GameText("insufficient_level"), Text("ui_evolution_upgrade/btn_upgrade/Label"));
		run.Do("tap ui_evolution_upgrade/btn_upgrade");
		// The tap is refused: no confirmation popup opens.
		Assert.False(GameRun.Shows("ui_popup_common_with_icon"));
		// Mutation: the SR is below its level cap and has no materials.
		Steps(run, "back", "wait 1", "back", "wait 1", "tap ui_gnb_unit/btn_group/btn_04", "wait 1", sr, "wait 1", "tap contents/Mutation_Unit0", "wait 1");
		Assert.Equal(GameText("insufficient_level"), Text("ui_mutation_upgrade/btn_upgrade/Label"));
		// 0 of the 3 materials needed are held, shown in the warning color.
		Assert.Equal("[FF4200]0[-][01C7FF]/3[-]", Text("mat_amount_01/mat_unit_icon_00"));
		// Over-level: the R is at its cap, but the materials are missing.
		Steps(run, "back", "wait 1", "back", "wait 1", "back", "wait 1", "tap ui_gnb_unit/btn_group/btn_02", "wait 1", r, "wait 1");
		Assert.Equal(GameText("insufficient_material"), Text("ui_overlevel_upgrade/ui_material_unit/btn_upgrade/Label"));
		// Nothing is spent by any refusal: gold stays at the 10000 start and the R keeps
		// over-level 0.
		Assert.Equal(10000, acc.Gold);
		Assert.Equal(0, acc.Unit(r).level_upgrade);
	}
	#endregion

	#region Unit book
	/// The book's shown cells, in their order.
	static UIUnitSlot[] Book()
	{
		// Cells are ordered by their reuse cell's Index, since FindObjectsOfType returns them in
		// no set order.
		return UnityEngine.Object.FindObjectsOfType<UIUnitSlot>().Where(s => s.gameObject.activeInHierarchy && s.GetComponent<UIReuseCell>() != null)
			.OrderBy(s => s.GetComponent<UIReuseCell>().Index).ToArray();
	}

	/// <summary>
	/// First throws if the character has no shown cell.
	/// </summary>
	static UIUnitSlot BookSlot(int charId) { return Book().First(s => s.userCharacter.char_id == charId); }
	/// <summary>
	/// The frame sprite's name tells an owned unit from one not owned.
	/// </summary>
	static string Frame(int charId) { return BookSlot(charId).transform.FindChild("ui_slot_frame").GetComponent<UISprite>().spriteName; }

	[Fact]
	public void UnitBookFramesTheOwnedUnitsMarksTheRestAndFiltersByElement()
	{
		GameRun run = Hub("UBook");
		run.Do("tap ui_gnb_unit/btn_group/btn_05", "wait 1", "tap ui_collection/btn_group/btn_00", "wait 1");
		// The book lists exactly the characters with a nonzero collection_visible, in table order.
		Assert.Equal(Data.GetExCharacterList().Where(c => c.collection_visible != 0).Select(c => c.char_id), Book().Select(s => s.userCharacter.char_id));
		// Jun is a starting unit; Kai is not owned, and his cell opens nothing.
		Assert.Equal("unit book_frame", Frame(100210001));
		Assert.Equal("unit book_none", Frame(100320004));
		// Tapping an unowned cell opens no detail.
		run.Do("tap ui_unit_book/ui_list/ui_scroll/contents/" + BookSlot(100320004).name);
		Assert.False(GameRun.Shows("ui_popup_unit_detail"));
		run.Do("tap ui_unit_book/ui_list/ui_scroll/contents/" + BookSlot(100210001).name);
		Assert.Equal("Jun", Text("ui_popup_unit_detail/ui_content/unit_name"));

		// Element button 1 is FIRE.
		run.Do("tap ui_popup_unit_detail/btn_close", "tap btn_sort", "tap group_element/btn_check01", "tap btn_change");
		// With FIRE ticked, the cell count matches the visible fire characters in the table.
		Assert.Equal(Data.GetExCharacterList().Count(c => c.collection_visible != 0 && c.element == CharacterElement.FIRE), Book().Length);
		Assert.True(Book().All(s => s.userCharacter.property == CharacterElement.FIRE));
	}
	#endregion
}
