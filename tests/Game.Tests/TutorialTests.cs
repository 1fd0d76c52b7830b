using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 13: the stories (novels), the Prologue scene and the new player's tutorial.
/// </summary>
public class TutorialTests
{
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
		Vector3 at = new Vector3(unit.CenterPosition.x, Mathf.Max(unit.CenterPosition.y, -2.9f));
		Vector3 aim = EntityManager.ActiveUnitList.Where(m => m.IsMob && m.IsAlive && !m.Sleep).OrderBy(m => Vector3.Distance(m.CenterPosition, at)).First().CenterPosition;
		Vector3 from = Camera.main.WorldToScreenPoint(at);
		Vector3 to = Camera.main.WorldToScreenPoint(at - (aim - at).normalized * 2f);
		Input.FeedMousePosition(from);
		Input.FeedMouseButton(0, true);
		EngineLoop.Run(0.1f);
		for (int i = 1; i <= 5; ++i)
		{
			Input.FeedMousePosition(Vector3.Lerp(from, to, i / 5f));
			EngineLoop.Step();
		}
		Input.FeedMouseButton(0, false);
		EngineLoop.Run(0.1f);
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

	[Fact]
	public void ANewAccountGoesFromThePrologueIntoTheIntroBattlesLessons()
	{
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
		// Up to the skill lesson, whose focus stands on the unit to press.
		Assert.True(GameRun.Shows("ui_tutorial/ui_panel_mask/ui_focus"));
		Assert.Equal(-1, Account(run).Tutorial);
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
