using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The stories (novels), the Prologue scene and the new player's tutorial.
/// </summary>
public class TutorialTests : System.IDisposable
{
	/// <summary>Each test fails on an error the engine logged on its way.</summary>
	public void Dispose() { Assert.Empty(EngineLoop.Errors); }

	const string Npc = "ui_tutorial/ui_npc_window/ui_npc_desc";
	/// <summary>The tap on the screen that the guide waits for after a line.</summary>
	const string Next = "tap ui_tutorial/ui_panel_bg/ui_background";

	static GameServerStub.Account Account(GameRun run) { return GameRun.Server.State.Accounts[run.UserOid]; }

	/// <summary>The tutorial's line of a mode's step, from its word table.</summary>
	static string Word(TutorialManager.TutorialMode mode, int step, int no)
	{
		List<ExportTutorialWord> words = JsonHelper.DeserializeObject<List<ExportTutorialWord>>(ResourceHelper.LoadJsonData("ExportTutorialWord"));
		return words.Single(w => w.mode == (int)mode && w.step == step && w.no == no).word;
	}

	/// <summary>Waits until the guide has typed the line out.</summary>
	static bool Says(GameRun run, string line)
	{
		return run.Until(() => GameRun.Shows(Npc) && GameRun.Find<UILabel>(Npc).text == line, 20f);
	}

	/// <summary>A new account whose server level is set to the given one, restarted to the lobby.</summary>
	static GameRun Restarted(string nickname, TutorialManager.TutorialMode level)
	{
		GameRun first = GameRun.NewAccount(nickname);
		first.UntilScene("Prologue");
		Account(first).Tutorial = (int)level;
		GameRun run = new GameRun(first.DataRoot).TapTitle();
		Assert.True(run.UntilScene("MainGNB"));
		return run;
	}

	/// <summary>A finger on the unit now playing, pulled back away from the nearest mob and lifted.</summary>
	static void Shoot()
	{
		Unit unit = GameManager.Instance.ActiveUnit;
		if (!EntityManager.ActiveUnitList.Any(m => m.IsMob && m.IsAlive && !m.Sleep))
		{
			EngineLoop.Step();
			return;
		}
		BattleTests.Pull(unit, BattleTests.NearestMob(unit).CenterPosition, 2f);
	}

	/// <summary>
	/// Plays the battle as its guide asks until stop holds: each line and hint tapped on, each
	/// lesson's popup closed, a shot whenever the player's turn is left free; gives the popups closed.
	/// </summary>
	static List<string> FollowGuide(GameRun run, System.Func<bool> stop)
	{
		List<string> popups = new List<string>();
		FGEventListener screen = GameRun.Find<FGEventListener>("ui_tutorial/ui_panel_bg/ui_background");
		float end = Time.time + 300f;
		while (!stop() && Time.time < end)
		{
			string popup = new[] { "ui_popup_attacktype", "ui_popup_property" }.FirstOrDefault(p => GameRun.Shows("ui_tutorial/" + p));
			if (popup != null)
			{
				popups.Add(popup);
				run.Do("tap ui_tutorial/OnClickPopupOk");
			}
			else if (screen.onClick != null || screen.onPress != null) run.Do(Next);
			else if ((GameManager.GameState)GameManager.Instance.CurrentState == GameManager.GameState.UserTurnState && !screen.GetComponent<UISprite>().enabled)
			{
				EngineLoop.Run(1f);
				if (!screen.GetComponent<UISprite>().enabled && screen.onPress == null) Shoot();
			}
			else EngineLoop.Step();
		}
		return popups;
	}

	/// <summary>
	/// Follows the lobby's guide until stop: each line tapped on, each focus pressed, and what the
	/// player watches in between (an upgrade's animation, an illustration) passed.
	/// </summary>
	static void Lead(GameRun run, System.Func<bool> stop)
	{
		float end = Time.time + 120f;
		while (!stop() && Time.time < end)
		{
			FGEventListener focus = GameRun.Find<FGEventListener>(Focus), screen = GameRun.Find<FGEventListener>("ui_tutorial/ui_panel_bg/ui_background");
			string illust = new[] { "overlevelillust", "evolutionillust" }.FirstOrDefault(p => GameRun.Shows("ui_popup_unit_" + p));
			if (screen != null && screen.onClick != null) run.Do(Next);
			else if (illust != null) run.Do("wait 2", "tap ui_popup_unit_" + illust, "wait 1");
			else if (GameRun.Shows("ui_popup_enchant_ani/btn_skip") && !GameRun.Shows("ui_popup_unit_upgrade")) run.Do("wait 1", "tap ui_popup_enchant_ani/btn_skip", "wait 1");
			else if (focus != null && focus.onClick != null) run.Do("tap " + Focus);
			else EngineLoop.Step();
		}
	}

	const string Focus = "ui_tutorial/ui_panel_mask/ui_focus";

	static bool Mode(TutorialManager.TutorialMode mode, GameRun run) { return Account(run).Tutorial == (int)mode; }

	[Fact]
	public void ANewAccountPlaysTheTutorialFromThePrologueThroughEveryLessonToItsEnd()
	{
		// Another player, for the helper list.
		GameServerStub.Account mentor = new GameServerStub.Account { Oid = GameRun.Server.State.NextUserOid++, Nickname = "TMentor" };
		mentor.Units.Add(new ApiUserUnit { unit_oid = GameRun.Server.State.NextUnitOid++, user_oid = mentor.Oid, unit_id = 100120002, unit_level = 1 });
		GameRun.Server.State.Accounts[mentor.Oid] = mentor;
		GameRun run = GameRun.NewAccount("TRookie");
		Assert.True(run.UntilScene("Prologue"));
		Assert.True(run.UntilScene("MainGNB"));
		// The intro's first step talks in the lobby, then sends the player into the tutorial's stage.
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.IntroMode, 1, 1)));
		Assert.True(DataManager.Instance.IsTutorialMode);
		run.Do("wait 0.5", Next);
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.IntroMode, 1, 2)));
		run.Do("wait 0.5", Next);
		Assert.True(run.UntilScene("Game"));
		Assert.Equal(TutorialManager.TutorialStageId, DataManager.Instance.SelectedStageId);

		// The battle's scene event starts the second step at the player's first turn.
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.IntroMode, 2, 1)));
		Assert.False(GameManager.Instance.uiData.uiMenuButton.gameObject.activeSelf);
		List<string> lessons = FollowGuide(run, () => GameRun.Shows("ui_tutorial/ui_panel_mask"));
		Assert.Equal(new[] { "ui_popup_attacktype", "ui_popup_property" }, lessons);
		// The skill lesson's focus stands on a portrait: pressing it readies that unit's skill.
		Assert.Equal(-1, Account(run).Tutorial);
		run.Do("tap " + Focus);
		Assert.True(GameManager.Instance.uiData.uiUserStatusList[3].Owner.IsUltimateSkillOn);
		// The boss round's lines, then the clear saves the intro; its cut scene and the result lead to the lobby.
		FollowGuide(run, () => (GameManager.GameState)GameManager.Instance.CurrentState == GameManager.GameState.ExitState);
		Assert.True(GameManager.Instance.IsBossRound);
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_cutscene/ui_bg/ui_bg")));
		while (GameRun.Shows("ui_popup_cutscene/ui_bg/ui_bg")) run.Do("tap ui_popup_cutscene/ui_bg/ui_bg");
		Assert.True(run.UntilScene("GameResult"));
		Assert.True(Mode(TutorialManager.TutorialMode.IntroMode, run));
		run.Do("wait 3", "tap ui_game_result", "wait 3", "tap ui_game_result", "wait 6", "tap ui_mission_rank", "wait 3", "tap ui_mission_rank", "wait 3", "tap ui_quest_bonus");
		// The popups of what the stage opened are answered on the way.
		while (run.Until(() => UIPopupBase.CurrentPopup() != null || Application.loadedLevelName != "GameResult", 5f) && UIPopupBase.CurrentPopup() != null)
			run.Do("tap " + UIPopupBase.CurrentPopup().PopupTag + "/OnPopupOk");
		Assert.True(run.UntilScene("MainGNB"));
		// The clear gave the units the lessons point at, after the loot (TableData/TutorialUnit.json: Aiden N
		// at 29, Aiden R at its cap, two Kai SSR, an Aiden N, three dummies and a power core).
		GameServerStub.Account acc = Account(run);
		List<ApiUserUnit> given = acc.Units.Skip(acc.Units.Count - 9).ToList();
		Assert.Equal(new[] { 29, 25 }, given.Take(2).Select(u => u.unit_level));
		Assert.Equal(acc.Units.Count, DataManager.Instance.GetUserCharacterList().Count);

		// The draw: the tab, the premium draw and its question under the focus; the server saves the mode with the draw.
		int units = acc.Units.Count;
		Lead(run, () => GameRun.Shows("ui_popup_gacha"));
		Assert.True(Mode(TutorialManager.TutorialMode.GachaMode, run));
		Assert.Equal(units + 1, acc.Units.Count);
		long drawn = acc.Units.Last().unit_oid;
		run.Do("drag ui_popup_gacha/UserInteraction 0 -300", "wait 5", "tap ui_popup_gacha_illust", "tap ui_popup_gachalist/OnPopupCancel");
		if (GameRun.Shows("ui_popup_new_novel")) run.Do("tap ui_popup_new_novel/OnPopupOk");
		// Back on the main layer, the next mode's lesson begins.
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.TeamSettingMode, 1, 1)));
		Assert.Equal(GNBLayerMode.GNB_Main, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);

		// Team setting: the drawn unit takes the team's third place, saved before the mode.
		Lead(run, () => Mode(TutorialManager.TutorialMode.TeamSettingMode, run));
		Assert.Equal(drawn, acc.Decks[0].unit2);
		// Enchant: the first Kai, first in grade order, fed to the second, the third newest unit; free in the tutorial.
		long gold = acc.Gold;
		Lead(run, () => Mode(TutorialManager.TutorialMode.EnchantMode, run));
		Assert.Null(acc.Unit(given[2].unit_oid));
		Assert.Equal(800, given[3].unit_total_exp);
		Assert.Equal(gold, acc.Gold);
		// Over-level of the Aiden R at its cap, for the table's materials.
		Lead(run, () => Mode(TutorialManager.TutorialMode.OverLevelMode, run));
		Assert.Equal(1, given[1].level_upgrade);
		// Max level of the top unit, the Aiden N, with the other Kai; then its evolution.
		Lead(run, () => Mode(TutorialManager.TutorialMode.MaxLevelMode, run));
		Assert.Equal(30, given[0].unit_level);
		Assert.Null(acc.Unit(given[3].unit_oid));
		Lead(run, () => Mode(TutorialManager.TutorialMode.EvolutionMode, run));
		Assert.Equal(100110002, given[0].unit_id);

		// Helper selection: play, single, standard, the chapter, the stage and the helper under the focus; saved, then the start.
		Lead(run, () => Application.loadedLevelName != "MainGNB");
		Assert.True(Mode(TutorialManager.TutorialMode.HelperSelectMode, run));
		Assert.False(DataManager.Instance.IsTutorialMode);
		// A normal battle with the helper picked, then the lobby's last talk saves the end.
		Assert.True(run.UntilScene("Game"));
		Assert.Equal(DataManager.Instance.GetUserHelperList()[0].friend_oid, acc.Playing.HelperOid);
		Assert.True(run.Until(() => GameManager.Instance != null && (GameManager.GameState)GameManager.Instance.CurrentState == GameManager.GameState.UserTurnState));
		run.Do("tap Game/uiMenuButton", "tap ui_popup_pause/OnPopupCancel", "tap ui_popup_exit_game_confirm/OnPopupOk");
		Assert.True(run.UntilScene("MainGNB"));
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.MainSceneMode, 1, 1)));
		Lead(run, () => Mode(TutorialManager.TutorialMode.MainSceneMode, run));
		Assert.True(run.Until(() => !GameRun.Shows("ui_tutorial")));
		Assert.False(DataManager.Instance.IsTutorialMode);
		Assert.Empty(EngineLoop.Errors);

		// A restart shows no guide.
		run = new GameRun(run.DataRoot).TapTitle();
		Assert.True(run.UntilScene("MainGNB"));
		run.Do("wait 3");
		Assert.False(GameRun.Shows("ui_tutorial"));
	}

	[Fact]
	public void ARestartResumesAtTheModeAfterTheSavedOne()
	{
		GameRun run = Restarted("TResume", TutorialManager.TutorialMode.TeamSettingMode);
		Assert.True(Says(run, Word(TutorialManager.TutorialMode.EnchantMode, 1, 1)));
		Assert.False(TutorialManager.SetEventMessage(TutorialEvent.Prologue));
		Assert.True(TutorialManager.SetEventMessage(TutorialEvent.TutorialSave));
		// The battle's event only plays the intro.
		Assert.False(TutorialManager.SetEventMessage(TutorialEvent.GameSceneLoad));

		AppManager.Instance.userInfo.tutorial_level = (int)TutorialManager.TutorialMode.NewUser;
		Assert.True(TutorialManager.SetEventMessage(TutorialEvent.Prologue));
		Assert.True(TutorialManager.SetEventMessage(TutorialEvent.TutorialSave));
		AppManager.Instance.userInfo.tutorial_level = (int)TutorialManager.TutorialMode.MainSceneMode;
		Assert.False(TutorialManager.SetEventMessage(TutorialEvent.Prologue));
		Assert.False(TutorialManager.SetEventMessage(TutorialEvent.TutorialSave));
	}

	[Fact]
	public void AFinishedTutorialShowsNoneAndTheReplayedPrologueReturnsToTheCollection()
	{
		GameRun run = GameRun.InLobby("TVeteran");
		Assert.False(GameRun.Shows("ui_tutorial"));
		Assert.False(DataManager.Instance.IsTutorialMode);
		run.Do("wait 2", "tap ui_popup_notice/btn_ok", "tap ui_popup_attendance/btn_ok", "tap tab_unit", "wait 1",
			"tap ui_gnb_unit/btn_group/btn_05", "wait 1", "tap ui_collection/btn_group/btn_03");
		Assert.True(run.UntilScene("Prologue"));
		Assert.True(run.UntilScene("MainGNB"));
		Assert.True(run.Until(() => UIGlobalNavigation.Instance.currentLayer != null));
		Assert.Equal(GNBLayerMode.Unit_Collection, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
		Assert.False(GameRun.Shows("ui_tutorial"));
	}

	[Fact]
	public void ANovelOpensPagesThroughItsTextAndIsMarkedRead()
	{
		GameRun run = GameRun.InLobby("TReader");
		run.Do("wait 2", "tap ui_popup_notice/btn_ok", "tap ui_popup_attendance/btn_ok", "tap tab_unit", "wait 1",
			"tap ui_gnb_unit/btn_group/btn_05", "wait 1", "tap ui_collection/btn_group/btn_02", "wait 1");
		// The team's one unlocked novel of three, new.
		Assert.Equal("1[00D8FF]/3[-]", GameRun.Find<UILabel>("cover_0/ui_desc/ui_count").text);
		Assert.True(GameRun.Shows("cover_0/ui_new"));
		run.Do("tap cover_0/ui_frame", "wait 1");
		Assert.True(GameRun.Shows("ui_thumbnail_0/ui_new"));
		Assert.True(GameRun.Shows("ui_thumbnail_1/ui_icon_group/ui_mark"));

		ExportNovelPerson novel = DataManager.Instance.GetNovelPersonByIdx(111);
		run.Do("tap ui_thumbnail_0/ui_frame", "wait 1");
		Assert.False(DataManager.Instance.GetNovelUserParam(111).is_new);
		Assert.Equal(111, DataManager.Instance.GetNovelPersonHistoryList()[0]);

		// The cover, the novel's images at their pages, then its text a label's fill at a time.
		const string PageNum = "ui_page_bar/ui_page_num";
		string pageNum = GameRun.Find<UILabel>(PageNum).text;
		int last = int.Parse(pageNum.Substring(pageNum.IndexOf("/ ") + 2).TrimEnd('[', '-', ']'));
		Assert.Equal("0 [737373FF]/ " + last + "[-]", pageNum);
		List<string> texts = new List<string>();
		for (int page = 1; page <= last; ++page)
		{
			run.Do("drag ui_popup_novelview/ui_drag_box 50 0", "wait 0.5");
			Assert.StartsWith(page + " [", GameRun.Find<UILabel>(PageNum).text);
			UILabel text = GameRun.Find<UILabel>("ui_contents/ui_bookpage/ui_text");
			if (page <= novel.exNovelPageList.Count) Assert.False(text.enabled);
			else texts.Add(text.text);
		}
		string full = ResourceHelper.LoadNovelText(novel.res_text);
		Assert.True(texts.Count > 1);
		Assert.Equal(full.Replace("\n", ""), string.Concat(texts).Replace("\n", ""));

		// Back one page, closed and opened again at the page it was left on.
		run.Do("drag ui_popup_novelview/ui_drag_box -50 0", "wait 0.5");
		int left = DataManager.Instance.GetNovelPage(111);
		Assert.Equal(last - 1, left);
		run.Do("tap ui_popup_novelview/ui_top/btn_close", "wait 1");
		Assert.False(GameRun.Shows("ui_popup_novelview"));
		Assert.False(GameRun.Shows("ui_thumbnail_0/ui_new"));
		run.Do("tap ui_thumbnail_0/ui_frame", "wait 1");
		Assert.StartsWith(left + " [", GameRun.Find<UILabel>(PageNum).text);
	}
}
