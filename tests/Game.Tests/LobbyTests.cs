/*
 * Tests lobby navigation through the player's commands: each bottom tab opening its hub, the back
 * key walking up the layer tree, the quit confirmation, and the badge counts fed from the server.
 * Ready waits out the first-visit popups, and Layer reads the current navigation layer's mode,
 * which most assertions compare.
 */
using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// Gives null when the path shows nothing, so a missing label fails as an unequal value rather
	/// than an exception.
	/// </summary>
	static string Label(string path) { UILabel label = GameRun.Find<UILabel>(path); return label == null ? null : label.text; }
	static GNBLayerMode Layer { get { return UIGlobalNavigation.Instance.currentLayer.gnbLayerMode; } }

	/// The lobby once its first-visit popups (the notice on the run's first visit, the attendance
	/// of a new day) are closed.
	static GameRun Ready(GameRun run)
	{
		// The notice shows only on the run's first visit, so the wait accepts either popup.
		run.Until(() => GameRun.Shows("ui_popup_attendance") || GameRun.Shows("ui_popup_notice"));
		if (GameRun.Shows("ui_popup_notice")) run.Do("tap ui_popup_notice/btn_ok");
		run.Until(() => GameRun.Shows("ui_popup_attendance"));
		// The back key closes the attendance popup, and the half-second wait lets the layer
		// settle.
		return run.Do("back", "wait 0.5");
	}

	[Fact]
	public void EachTabOpensItsHubAndTitleAndBackGoesToTheMainThenAsksToLeave()
	{
		GameRun run = Ready(GameRun.InLobby("Tabs"));
		ApiUserInfo user = AppManager.Instance.userInfo;
		Assert.Equal(GNBLayerMode.GNB_Main, Layer);
		Assert.Equal("[b]Tabs", Label("ui_gnb_top/ui_username"));
		Assert.Equal(user.user_level.ToString(), Label("ui_user_rank/ui_rank_num"));
		Assert.Equal(((int)user.cash).ToString("N0"), Label("ui_gnb_top/ui_cash"));
		Assert.Contains(user.last_energy + "[-][C2C2C2]/" + user.bc_max, Label("ui_act_gauge/ui_act_text"));

		string[] tabs = { "unit", "gacha", "shop", "friend", "menu" };
		// The titles are paired with the tabs by index, as game text keys.
		string[] titles = { "text_unit", "gacha", "text_shop", "helper_type_friend", "text_menu" };
		for (int i = 0; i < tabs.Length; ++i)
		{
			run.Do("tap ui_gnb_bottom/tab_" + tabs[i]);
			Assert.True(GameRun.Shows("ui_gnb_" + tabs[i]));
			Assert.Equal(DataManager.Instance.GetGameText(titles[i]), Label("ui_gnb_title/ui_title"));
			Assert.True(GameRun.Shows("tab_" + tabs[i] + "/ui_focus"));
			Assert.False(GameRun.Shows("tab_main/ui_focus"));
			run.Do("back", "wait 0.5");
			Assert.Equal(GNBLayerMode.GNB_Main, Layer);
			Assert.False(GameRun.Shows("ui_gnb_" + tabs[i]));
			Assert.True(GameRun.Shows("tab_main/ui_focus"));
		}

		// Back on the main layer asks to quit. Cancel keeps the lobby, and OK sets QuitRequested.
		run.Do("back");
		Assert.Equal("Quit the game?", UIPopupBase.CurrentPopup().PopupText);
		run.Do("tap ui_popup_OkCancel/OnPopupCancel");
		Assert.False(GameRun.Shows("ui_popup_OkCancel"));
		Assert.True(GameRun.Shows("ui_gnb_main"));
		Assert.False(EngineLoop.QuitRequested);
		run.Do("back", "tap ui_popup_OkCancel/OnPopupOk");
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void BackGoesToTheParentInTheTreeAndATabToItsRoot()
	{
		GameRun run = Ready(GameRun.InLobby("Stack"));
		// Game play opens a sub-layer of the main, so the main tab keeps its focus.
		run.Do("tap ui_gnb_main/OnClickGamePlay", "wait 0.5");
		Assert.Equal(GNBLayerMode.GamePlay_Mode_Select, Layer);
		Assert.True(GameRun.Shows("tab_main/ui_focus"));
		run.Do("back", "wait 0.5");
		Assert.Equal(GNBLayerMode.GNB_Main, Layer);

		run.Do("tap ui_gnb_bottom/tab_menu", "tap ui_gnb_menu/OnClickButton01");
		Assert.Equal(GNBLayerMode.Menu_Option, Layer);
		Assert.True(GameRun.Shows("tab_menu/ui_focus"));
		Assert.True(GameRun.Shows("ui_gnb_title/ui_title_sub"));
		run.Do("tap ui_gnb_title/ui_title_sub/btn_back");
		Assert.Equal(GNBLayerMode.GNB_Menu, Layer);
		// OnClickButton07 opens a menu sub-layer, and back from it returns to the menu.
		run.Do("tap ui_gnb_menu/OnClickButton07", "back", "wait 0.5");
		Assert.Equal(GNBLayerMode.GNB_Menu, Layer);
		// A tab tapped from a sub-layer opens the tab's own root; back from there is the main.
		run.Do("tap ui_gnb_menu/OnClickButton07", "tap ui_gnb_bottom/tab_unit");
		Assert.Equal(GNBLayerMode.GNB_Unit, Layer);
		run.Do("back", "wait 0.5");
		Assert.Equal(GNBLayerMode.GNB_Main, Layer);

		// LayerRoot maps a layer to the root of its tree without any navigation.
		Assert.Equal(GNBLayerMode.GNB_Main, UIGNBLayer.LayerRoot(GNBLayerMode.Quest_TeamSelect));
		Assert.Equal(GNBLayerMode.GNB_Unit, UIGNBLayer.LayerRoot(GNBLayerMode.Unit_MutationUpgrade));
	}

	[Fact]
	public void NoticeCountsShowTheNewFriendsRequestsAndMailTheServerReports()
	{
		ServerState state = GameRun.Server.State;
		Account acc = null;
		GameRun run = Ready(GameRun.InLobby("Notes", a =>
		{
			acc = a;
			// One pal is a friend and one a pending request, with the request mirrored as Wait on
			// the pal's side.
			foreach (FriendStatus status in new[] { FriendStatus.Complete, FriendStatus.Request })
			{
				Account pal = new Account { Oid = state.NextUserOid++, Nickname = "Pal" + status };
				state.Accounts.Add(pal.Oid, pal);
				pal.Friends[a.Oid] = new FriendLink { Status = status == FriendStatus.Request ? FriendStatus.Wait : status };
				a.Friends[pal.Oid] = new FriendLink { Status = status };
			}
			// The sync flags make the server report the new friend and the new mail on the
			// client's next call.
			a.SyncFriend = true;
			a.Mails.Add(new ApiPostBoxData { postbox_oid = state.NextMailOid++, subject = "Gift", receive_date = DateTime.Now });
			a.SyncPostbox = true;
		}));

		// The friend tab's badge counts both the friend and the request.
		Assert.Equal("2", Label("tab_friend/ui_noti_num"));
		// The day's attendance reward comes by mail too.
		Assert.Equal(acc.Mails.Count(m => !m.is_read).ToString(), Label("btn_postbox/notice_count"));
		Assert.False(GameRun.Shows("btn_achievement/notice_count"));
		// The flags are cleared once the client has fetched the changes.
		Assert.False(acc.SyncFriend || acc.SyncPostbox);
		run.Do("tap ui_gnb_bottom/tab_friend");
		Assert.Equal("1", Label("ui_gnb_friend/friendcount"));
		Assert.Equal("1", Label("ui_gnb_friend/requestcount"));
	}
}
