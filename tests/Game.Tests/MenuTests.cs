/*
 * Tests the lobby's post box, attendance and achievements and the menu's pages, options, data
 * backup and profile by typing the player's commands and comparing what shows with the server
 * stub's account. Most tests start with Lobby, which closes the first-visit popups. The attendance
 * test calls InLobby directly so that it can inspect the attendance popup while it is still up.
 * Tests that restart or reinstall reuse or drop the data folder to choose between the same install
 * and a fresh one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The lobby's post box, attendance and achievements, and the menu's notice, terms, options, data
/// backup and user info screens, driven by the player's commands.
public class MenuTests
{
	/// The lobby of a new account (or of a restart), past the notice and attendance popups.
	static GameRun Ready(GameRun run)
	{
		// Waiting for MainGNB first keeps the scene load out of the five-second popup wait.
		run.UntilScene("MainGNB");
		// On a restart the notice may not appear, so either popup ends the wait, and each is
		// closed only if shown.
		run.Until(() => GameRun.Shows("ui_popup_notice") || GameRun.Shows("ui_popup_attendance"), 5f);
		if (GameRun.Shows("ui_popup_notice")) run.Do("tap ui_popup_notice/btn_ok");
		if (GameRun.Shows("ui_popup_attendance")) run.Do("tap ui_popup_attendance/btn_ok");
		return run;
	}

	static GameRun Lobby(string nickname) { return Ready(GameRun.InLobby(nickname)); }
	static GameServerStub.Account Account(GameRun run) { return GameRun.Server.State.Accounts[run.UserOid]; }
	/// <summary>
	/// Here Text reads a label's text, not game text as in the other test classes.
	/// </summary>
	static string Text(string path) { return GameRun.Find<UILabel>(path).text; }

	[Fact]
	public void PostBoxReceivesHoldsRemovesAndReceivesAll()
	{
		GameRun run = Lobby("Post");
		GameServerStub.Account acc = Account(run);
		run.Do("tap ui_gnb_main/btn_postbox");
		// Newest first: the attendance reward, then the welcome unit, friend points, gold, crystals.
		Assert.Equal("Attendance", Text("contents/item_00/ui_subject"));
		// item_04 is the oldest mail, the crystals; receiving it adds 50.
		int cash = acc.Cash;
		run.Do("tap contents/item_04", "tap ui_popup_postbox/btn_ok");
		Assert.Equal(cash + 50, acc.Cash);
		Assert.False(GameRun.Shows("item_04/ui_new"));

		// Deleting it leaves 4 mails, and the list closes the gap.
		run.Do("tap contents/item_04", "tap ui_popup_postbox/btn_delete", "tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.Equal(4, acc.Mails.Count);
		Assert.False(GameRun.Shows("contents/item_04"));

		// After the deletion item_03 is the gold mail. It is received, then locked, which sets
		// is_hold.
		run.Do("tap contents/item_03", "tap ui_popup_postbox/btn_ok", "tap contents/item_03", "tap ui_popup_postbox/btn_lock");
		Assert.Equal((long)ApiPostBoxData.AttachItem.Gold, acc.Mails.Single(m => m.is_hold).attach_oid);
		Assert.True(GameRun.Shows("item_03/ui_lock"));

		int units = acc.Units.Count;
		// The locked mail was already received, so after receive all every mail is read; the
		// welcome unit adds one unit.
		run.Do("tap ui_gnb_postbox/OnClickReceiveAll");
		Assert.All(acc.Mails, m => Assert.True(m.is_read));
		Assert.Equal(units + 1, acc.Units.Count);
		// The client's unit list matches the server's count after the unit arrives.
		Assert.Equal(acc.Units.Count, DataManager.Instance.GetUserCharacterList().Count);
		Assert.False(GameRun.Shows("item_00/ui_new"));
	}

	[Fact]
	public void ReceiveAllStopsAtTheFirstRefusedMail()
	{
		GameRun run = Lobby("PostErr");
		GameServerStub.Account acc = Account(run);
		run.Do("tap ui_gnb_main/btn_postbox");
		// The second mail was received meanwhile elsewhere: the server refuses it again.
		acc.Mails.OrderByDescending(m => m.postbox_oid).ElementAt(1).is_read = true;
		run.Do("tap ui_gnb_postbox/OnClickReceiveAll");
		Assert.Equal("ApiErrorPopupTag", UIPopupBase.CurrentPopup().PopupTag);
		// Two are read: the newest, received before the refusal, and the one marked above.
		// Receiving stops at the refusal.
		Assert.Equal(2, acc.Mails.Count(m => m.is_read));
	}

	[Fact]
	public void AttendancePopupShowsTheDaysReward()
	{
		// InLobby is used directly so the attendance popup is still up for inspection.
		GameRun run = GameRun.InLobby("Attend");
		run.Until(() => GameRun.Shows("ui_popup_notice") || GameRun.Shows("ui_popup_attendance"), 5f);
		if (GameRun.Shows("ui_popup_notice")) run.Do("tap ui_popup_notice/btn_ok");
		Assert.True(GameRun.Shows("ui_popup_attendance"));
		Assert.Equal("1", Text("ui_popup_attendance/day"));
		Assert.Equal("Day 1", Text("rewards/item0/name"));
		Assert.Equal("x1000", Text("rewards/item0/count"));
		// The day's check mark appears after a delay, so the test waits up to three seconds.
		Assert.True(run.Until(() => GameRun.Shows("item0/attendance_check"), 3f));
		Assert.False(GameRun.Shows("item1/attendance_check"));
		Assert.True(GameRun.Shows("item1/tomorrow"));
		// The reward is sent as a server mail worth 1000.
		Assert.Contains(Account(run).Mails, m => m.subject == "Attendance" && m.attach_value == 1000);

		// OnClickButton02 reopens attendance, and today's check is still shown.
		run.Do("tap ui_popup_attendance/btn_ok", "tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton02");
		Assert.True(GameRun.Shows("item0/attendance_check"));
	}

	[Fact]
	public void AchievementIsRewardedAndLeavesTheOpenList()
	{
		GameRun run = Lobby("Achieve");
		GameServerStub.Account acc = Account(run);
		// The help page's achievement is done by opening its link.
		run.Do("tap ui_gnb_main/btn_achievement", "tap contents/item_06");
		Assert.Equal("Read the game's help", Text("ui_popup_achievement/title"));
		run.Do("tap ui_popup_achievement/OnPopupOk");
		// Once completed, the achievement moves to the top of the list.
		Assert.Equal("Read the game's help", Text("contents/item_00/title"));

		int cash = acc.Cash;
		run.Do("tap contents/item_00", "tap ui_popup_achievement/OnPopupOk");
		// Claiming it adds 3 crystals and removes it from the open list.
		Assert.Equal(cash + 3, acc.Cash);
		Assert.NotEqual("Read the game's help", Text("contents/item_00/title"));
		Assert.False(GameRun.Shows("contents/item_06"));
		// After btn_change the claimed entry heads the list again.
		run.Do("tap btn_change");
		Assert.Equal("Read the game's help", Text("contents/item_00/title"));
	}

	[Fact]
	public void NoticeAndTermsPagesOpenOnTheirUrls()
	{
		GameRun run = Lobby("Pages");
		// Clearing the recorded URLs leaves only this test's three pages to compare.
		WebViewObject.Urls.Clear();
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton00");
		Assert.True(GameRun.Shows("ui_popup_notice"));
		// The page takes the back key and closes.
		run.Do("back", "tap ui_gnb_menu/OnClickButton07", "tap ui_menu_etc/OnClickButton00", "back", "tap ui_menu_etc/OnClickButton01", "back");
		Assert.Equal(new[] { ApiManager.GetNoticePageURL(), ApiManager.UrlAgreement, ApiManager.UrlPrivacy }, WebViewObject.Urls);
		// Each back closed its page, so no popup is left.
		Assert.Null(UIPopupBase.CurrentPopup());
	}

	[Fact]
	public void OptionsSwitchPushSoundAndProductionAndAreKeptAfterARestart()
	{
		GameRun run = Lobby("Options");
		// Drags the BGM thumb to the left end, then flips game and production toggles, and turns
		// push off, which reaches the server.
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton01", "tap ui_menu_option/OnClickButton00",
			"drag ui_option_sound/sound/thumb -100 0", "tap ui_option_sound/btn_ok", "tap ui_menu_option/OnClickButton02",
			"tap ui_option_game/btn_group/btn_00", "tap ui_option_game/btn_group/btn_01", "tap ui_option_game/btn_ok",
			"tap ui_menu_option/OnClickButton01", "tap ui_option_production/btn_group/btn_00", "tap ui_option_production/btn_group/btn_03",
			"tap ui_option_production/btn_ok");
		Assert.False(Account(run).Push);

		// A restart on the same data folder checks that the choices were stored.
		run = Ready(new GameRun(run.DataRoot).TapTitle());
		Assert.Equal(0f, FGSoundManager.Instance.SoundBGMVolume);
		Assert.True(AppManager.Instance.GameOption);
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton01", "tap ui_menu_option/OnClickButton00");
		Assert.Equal(0f, GameRun.Find<UISlider>("ui_option_sound/sound").value);
		Assert.True(GameRun.Shows("ui_option_sound/mute_sound"));
		Assert.Equal(1f, GameRun.Find<UISlider>("ui_option_sound/soundeffect").value);
		run.Do("tap ui_option_sound/btn_ok", "tap ui_menu_option/OnClickButton02");
		Assert.True(GameRun.Find<UIToggle>("ui_option_game/btn_group/btn_00").value);
		Assert.False(GameRun.Find<UIToggle>("ui_option_game/btn_group/btn_01").value);
		Assert.True(AppManager.Instance.UpgradeSkip && AppManager.Instance.MutationSkip && !AppManager.Instance.OverLevelSkip);
		run.Do("tap ui_option_game/btn_ok", "tap ui_menu_option/OnClickButton01");
		Assert.Equal(new[] { true, false, false, true }, new[] { "00", "01", "02", "03" }.Select(n => GameRun.Find<UIToggle>("ui_option_production/btn_group/btn_" + n).value));
		// No engine errors were logged during the run.
		Assert.Empty(EngineLoop.Errors);
	}

	[Fact]
	public void DataBackupGivesACodeThatRestoresTheAccountOnAFreshInstall()
	{
		GameRun run = Lobby("Backup");
		long oid = run.UserOid;
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton06", "tap ui_menu_databackup/OnClickButton01",
			"tap ui_popup_OkCancel/OnPopupOk");
		// The backup code shown is the account's oid.
		Assert.Equal(oid.ToString(), Text("ui_popup_databackup/id"));
		run.Do("tap ui_popup_databackup/OnPopupOk");

		// A new data folder is a fresh install, so it passes through the terms again.
		GameRun fresh = new GameRun();
		fresh.Until(() => GameRun.Shows("ui_popup_game_agreed"));
		fresh.Do("tap ui_popup_game_agreed/OnPopupOk").Until(() => GameRun.Shows("ui_touch_screen"));
		// A code that was not backed up is refused, and the title screen asks again.
		fresh.Do("tap ui_group/btn_transfer", "tap ui_popup_topBottom_OkCancel/OnPopupOk",
			"type ui_popup_restore_id/popupText " + (oid + 1), "tap ui_popup_restore_id/OnPopupOk");
		Assert.Equal(AppManager.Instance.GetSystemText("restore_match_fail"), UIPopupBase.CurrentPopup().PopupText);
		fresh.Do("tap ui_popup_common_ok/OnPopupOk", "tap ui_group/btn_transfer", "tap ui_popup_topBottom_OkCancel/OnPopupOk",
			"type ui_popup_restore_id/popupText " + oid, "tap ui_popup_restore_id/OnPopupOk", "tap ui_popup_title_ok_cancel/OnPopupOk");
		Assert.True(fresh.UntilScene("MainGNB"));
		// Restoring with the right code logs into the original account with its nickname.
		Assert.Equal(oid, fresh.UserOid);
		Assert.Equal("Backup", (string)AppManager.Instance.userInfo.nickname);
	}

	[Fact]
	public void NicknameIsChangedAndTheCommentSet()
	{
		GameRun run = Lobby("Named");
		// OK is tapped with nothing typed.
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton04", "tap ui_menu_userinfo/OnClickButton00",
			"tap ui_userinfo_profile/btn_nickname", "tap ui_popup_nickname/OnPopupOk");
		// Nothing typed breaks the pattern: the popup stays and asks again.
		Assert.False(GameRun.Shows("ui_popup_common_OkCancel"));
		run.Do("type ui_popup_nickname/popupText Renamed", "tap ui_popup_nickname/OnPopupOk", "tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.Equal("Renamed", Account(run).Nickname);
		Assert.Equal("Renamed", Text("unitslot/nickname"));
		Assert.False(GameRun.Shows("ui_popup_nickname"));

		// The keyboard's done hands the greeting field's text to Change_greetings (wired in the prefab).
		run.Do("type ui_userinfo_profile/btn_greetings Hello there", "send ui_userinfo_profile Change_greetings Hello there",
			"tap ui_popup_common_OkCancel/OnPopupOk");
		Assert.Equal("Hello there", Account(run).Comment);
		Assert.Equal("Hello there", (string)AppManager.Instance.userInfo.todaycomment);
	}

	[Fact]
	public void NicknameAndCommentOutsideTheCodesPatternsAreRefused()
	{
		GameRun run = Lobby("Rules");
		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton04", "tap ui_menu_userinfo/OnClickButton00",
			"tap ui_userinfo_profile/btn_nickname", "tap ui_popup_nickname/OnPopupOk");
		// All five are refused in turn, and the toast keeps the rule text of the last refusal.
		foreach (string nickname in new[] { "a", "two words", "ninechars", "at@sign", "semi;" })
			run.Do("type ui_popup_nickname/popupText " + nickname, "tap ui_popup_nickname/OnPopupOk");
		Assert.Equal(AppManager.Instance.GetSystemText("nickname_rule_text2"), Text("ui_toast_message/ui_message"));
		Assert.False(GameRun.Shows("ui_popup_common_OkCancel"));
		Assert.Equal("Rules", Account(run).Nickname);
		run.Do("tap ui_popup_nickname/OnPopupCancel");

		// The keyboard's done hands the greeting field's text to Change_greetings (wired in the prefab).
		foreach (string comment in new[] { "x", "quote\"s", "(paren)", new string('a', 26) })
		{
			run.Do("type ui_userinfo_profile/btn_greetings " + comment, "send ui_userinfo_profile Change_greetings " + comment);
			// A refused comment clears the field.
			Assert.Equal("", GameRun.Find<UIInput>("ui_userinfo_profile/btn_greetings").value);
		}
		Assert.False(GameRun.Shows("ui_popup_common_OkCancel"));
		// The server comment stays empty after every refusal.
		Assert.Equal("", Account(run).Comment);
	}

	[Fact]
	public void CrystalLogAndGameRecordListTheirEntries()
	{
		GameRun run = GameRun.InLobby("Logs", a => { a.Cash = 1500; a.PaidCash = 1200; a.GoldGained = 12345; a.FriendPointGained = 60; });
		Ready(run).Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton04", "tap ui_menu_userinfo/OnClickButton01");
		// With Cash 1500 and PaidCash 1200, the labels read paid 1,200, the 300 remainder, and the
		// 1,500 total, with group separators.
		Assert.Equal(new[] { "1,200", "300", "1,500" }, new[] { "value1", "value2", "value3" }.Select(v => Text("ui_userinfo_purchase_info/" + v)));

		GameServerStub.Account acc = Account(run);
		run.Do("back", "tap ui_menu_userinfo/OnClickButton02");
		// The record's labels are read in child order; the gained friend points and gold show as
		// 60 and 12,345.
		Assert.Equal(new[] { "1", acc.NonstopLoginDays.ToString(), acc.LoginDays.ToString(), "60", "12,345", "0" },
			GameRun.Find<Transform>("ui_userinfo_battle_record/info").Cast<Transform>().Select(t => t.GetComponent<UILabel>().text));
	}
}
