using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
	const int Stage1 = 1010101;
	const int SideStory = 3010101;
	const string Stages = "ui_stage/ui_scroll/ui_grid/";
	const string Helpers = "ui_quest_helper/ui_list/ui_scroll/ui_grid/";

	static GameServerStub.Account Account(GameRun run) { return GameRun.Server.State.Accounts[run.UserOid]; }

	/// Another account with units, so the helper list offers someone.
	static void EnsureHelper()
	{
		if (!GameRun.Server.State.Accounts.Values.Any(a => a.Nickname == "QHelper"))
			GameRun.NewAccount("QHelper").Until(() => AppManager.Instance.isUserLogin);
	}

	/// A restart of the same install into the lobby: the client reads the account again.
	static GameRun Restart(GameRun run)
	{
		GameRun next = new GameRun(run.DataRoot).TapTitle();
		next.UntilScene("MainGNB");
		next.Until(() => UIGlobalNavigation.Instance.currentLayer != null);
		return next;
	}

	/// Main screen, solo play, story, the first act's first chapter: its stage list.
	static void ToStages(GameRun run)
	{
		run.Do("tap ui_gnb_main/OnClickGamePlay", "tap ui_game_play_mode/ui_mode/btn_single",
			"tap ui_game_play_mode/ui_type/btn_standard", "wait 0.5", "tap ui_chapter/ui_scroll/ui_grid/item_00", "wait 0.5");
	}

	static void HelperAndTeam(GameRun run, string stage)
	{
		run.Do("tap " + Stages + stage);
		Assert.True(run.Until(() => GameRun.Shows(Helpers + "item_00")));
		run.Do("tap " + Helpers + "item_00");
		Assert.True(run.Until(() => GameRun.Shows("ui_quest_team/btn_start")));
	}

	[Fact]
	public void StoryStageGoesThroughHelperAndTeamToTheGameSceneAndResumesAfterARestart()
	{
		EnsureHelper();
		GameRun run = GameRun.InLobby("QStory");
		var acc = Account(run);
		int energy = acc.Energy;
		ToStages(run);
		HelperAndTeam(run, "item_00");
		// The loading scene lasts a few frames: a tap without the settling time lets its tip be read.
		float settle = Commands.Settle;
		Commands.Settle = 0f;
		try { run.Do("tap ui_quest_team/btn_start"); }
		finally { Commands.Settle = settle; }
		Assert.True(run.UntilScene("LoadingUI"));
		string tip = GameRun.Find<UILabel>("lable_tip").text;
		Assert.False(string.IsNullOrEmpty(tip));
		Assert.Contains(tip, Resources.Load<TextAsset>("TableData/ExportGameTip").text);
		Assert.True(run.UntilScene("Game"));
		Assert.Equal(Stage1, acc.Playing.StageId);
		Assert.NotEqual(0, acc.Playing.HelperOid);
		Assert.Equal(energy - DataManager.Instance.GetStageDataById(Stage1).bc_cost, acc.Energy);

		// The started game was saved: a restart offers it and the loading scene fetches its data again.
		run = new GameRun(run.DataRoot).TapTitle();
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_common_OkCancel")));
		run.Do("tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.True(run.UntilScene("Game"));
		Assert.Equal(acc.Playing.Index, DataManager.Instance.GameDataIndex);
	}

	[Fact]
	public void OnlyOpenStagesAreListedAndTheServerRefusesALockedOne()
	{
		EnsureHelper();
		GameRun run = GameRun.InLobby("QLock", a => a.Clears[Stage1] = StageRank.A);
		var acc = Account(run);
		ToStages(run);
		Assert.Equal("quest_icon_clear", GameRun.Find<UISprite>(Stages + "item_00/ui_new").spriteName);
		Assert.True(GameRun.Shows(Stages + "item_01"));
		Assert.False(GameRun.Shows(Stages + "item_02"));

		// The clear is gone on the server (a stale list): game start is refused and the lobby returns.
		acc.Clears.Remove(Stage1);
		int energy = acc.Energy;
		HelperAndTeam(run, "item_01");
		run.Do("tap ui_quest_team/btn_start");
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_Ok")));
		run.Do("tap ui_popup_Ok/OnPopupOk");
		Assert.True(run.UntilScene("MainGNB"));
		Assert.Null(acc.Playing);
		Assert.Equal(energy, acc.Energy);
	}

	[Fact]
	public void TooLittleStaminaOffersThePurchaseOrWithoutCrystalsTheShop()
	{
		GameRun run = GameRun.InLobby("QTired", a => { a.Energy = 2; a.EnergyTime = DateTime.Now.AddHours(1); a.Cash = 3; });
		var acc = Account(run);
		ToStages(run);
		run.Do("tap " + Stages + "item_00", "tap ui_popup_stamina_lack/OnPopupOk");
		Assert.Equal(DataManager.Instance.GetGameText("crystal_is_low"), GameRun.Find<UILabel>("ui_popup_common_OkCancel/popupText").text);
		run.Do("tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.True(run.Until(() => UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.Shop_CrystalBuy));

		acc.Cash = 10;
		run = Restart(run);
		ToStages(run);
		run.Do("tap " + Stages + "item_00");
		Assert.Equal(GNBLayerMode.Quest_Stage, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
		run.Do("tap ui_popup_stamina_lack/OnPopupOk");
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_simplemessage")));
		Assert.Equal(10 - AppManager.Instance.appConfig.ap_buy_crystal, acc.Cash);
		Assert.Equal(AppManager.Instance.userInfo.bc_max, acc.Energy);
		Assert.Equal(acc.Energy, (int)AppManager.Instance.userInfo.last_energy);
	}

	[Fact]
	public void SideStoryShowsItsLinesInOrderKeepsThemInTheLogAndReportsItsEnd()
	{
		GameRun run = GameRun.InLobby("QReader");
		var acc = Account(run);
		int exp = acc.TotalExp;
		run.Do("tap ui_gnb_main/OnClickGamePlay", "tap ui_game_play_mode/ui_mode/btn_single",
			"tap ui_game_play_mode/ui_type/btn_senario", "wait 0.5", "tap ui_chapter/ui_scroll/ui_grid/item_00");
		// The story's title shows for a second, then its cut scene slides in.
		Assert.True(run.Until(() => GameRun.Shows("ui_popup_cutscene/ui_dialog/btn_skip")));
		UILabel name = GameRun.Find<UILabel>("ui_popup_cutscene/ui_dialog/ui_box/ui_name");
		UILabel text = GameRun.Find<UILabel>("ui_popup_cutscene/ui_dialog/ui_box/ui_text");
		var lines = DataManager.Instance.GetCutSceneWordListById(
			DataManager.Instance.GetCutSceneTitleData(SideStory, ExportCutSceneTitle.SceneType.GameIntro).cutscene_id);
		Assert.Equal(new[] { "Tove", "Lea", "Tove" }, lines.Select(l => l.name));
		Assert.True(run.Until(() => text.text == lines[0].words));
		Assert.Equal("Tove", name.text);

		// The next tap starts the second line typing; a tap while it types shows it whole.
		run.Do("tap ui_popup_cutscene/ui_bg/ui_bg");
		Assert.Equal("Lea", name.text);
		Assert.StartsWith(text.text, lines[1].words);
		Assert.NotEqual(lines[1].words, text.text);
		run.Do("tap ui_popup_cutscene/ui_bg/ui_bg");
		Assert.Equal(lines[1].words, text.text);

		run.Do("tap ui_popup_cutscene/ui_dialog/ui_box/btn_log");
		for (int i = 0; i < 2; ++i)
		{
			Assert.Equal(lines[i].name, GameRun.Find<UILabel>("ui_popup_cutscenelog/ui_scroll/ui_table/item_" + i + "/ui_name").text);
			Assert.Equal(lines[i].words, GameRun.Find<UILabel>("ui_popup_cutscenelog/ui_scroll/ui_table/item_" + i + "/ui_word").text);
		}
		Assert.False(GameRun.Shows("ui_popup_cutscenelog/ui_scroll/ui_table/item_2"));
		run.Do("tap ui_popup_cutscenelog/btn_close", "tap ui_popup_cutscene/ui_bg/ui_bg");
		Assert.True(run.Until(() => text.text == lines[2].words));
		Assert.False(acc.Clears.ContainsKey(SideStory));

		// A tap after the last line ends it: the server records the story and its experience.
		run.Do("tap ui_popup_cutscene/ui_bg/ui_bg");
		Assert.True(run.Until(() => acc.Clears.ContainsKey(SideStory)));
		Assert.Equal(exp + DataManager.Instance.GetStageDataById(SideStory).userExp, acc.TotalExp);
		// The clear animation's end event leads back to the main screen.
		Assert.True(run.Until(() => UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.GNB_Main));
		Assert.False(GameRun.Shows("ui_ingame_ani_stage_clear"));
	}
}
