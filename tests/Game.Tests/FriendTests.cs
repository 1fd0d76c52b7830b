/*
 * Exercises the friend hub through the player's typed commands against the shared server stub:
 * searching by id, requesting and accepting, listing and sorting friends, removing friends,
 * refusing every request, and handing invitations to the device. Hub and Restart bring a run to
 * the friend tab. Other writes linked accounts straight into the server state inside InLobby's
 * setup, before the lobby loads. Rows reads the nicknames that a list layer's grid shows. The
 * server state is shared by all tests, so every seeded account takes a fresh oid from the state's
 * counters rather than a fixed one.
 */
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

public class FriendTests
{
	static string Text(string key) { return DataManager.Instance.GetGameText(key); }
	/// <summary>
	/// Unlike LobbyTests' Label, this has no null check, so a path that shows nothing fails with an
	/// exception instead of a null.
	/// </summary>
	static string Label(string path) { return GameRun.Find<UILabel>(path).text; }

	/// The lobby's first popups closed, then the friend hub through its tab.
	static GameRun Hub(GameRun run)
	{
		// The bool from each wait is not checked, so after five seconds the tap runs whether or
		// not the popup came up.
		run.Until(() => GameRun.Shows("ui_popup_notice/btn_ok"), 5f);
		run.Do("tap ui_popup_notice/btn_ok");
		run.Until(() => GameRun.Shows("ui_popup_attendance/btn_ok"), 5f);
		// Do returns the same run, so Hub hands back its argument for chaining.
		return run.Do("tap ui_popup_attendance/btn_ok", "tap tab_friend");
	}

	static GameRun Restart(GameRun run)
	{
		// Reusing the data folder starts the same install again, so the new start logs into the
		// same account and loads the server's current state; callers must use the returned run.
		GameRun again = new GameRun(run.DataRoot).TapTitle();
		// The scene must be loaded before Hub starts, or its five-second popup waits would be
		// spent on the scene load.
		again.UntilScene("MainGNB");
		return Hub(again);
	}

	/// An account of the server's state linked to me: status is how me sees it.
	static long Other(Account me, string nickname, int luck, FriendStatus status)
	{
		ServerState state = GameRun.Server.State;
		// Copying LastLogin and FriendMax from me keeps the seeded account comparable to a real
		// one in the lists.
		Account other = new Account { Oid = state.NextUserOid++, Nickname = nickname, LastLogin = me.LastLogin, FriendMax = me.FriendMax };
		// One unit with me's first unit id; its luck is the key the Lucky sort uses. The setup
		// needs me to own at least one unit.
		other.Units.Add(new ApiUserUnit { unit_oid = state.NextUnitOid++, user_oid = other.Oid, unit_id = me.Units[0].unit_id, unit_luck_point = luck });
		state.Accounts[other.Oid] = other;
		me.Friends[other.Oid] = new FriendLink { Status = status };
		// The other side is mirrored: a Request on me's side is stored as Wait on the other's, and
		// any other status is copied as is.
		other.Friends[me.Oid] = new FriendLink { Status = status == FriendStatus.Request ? FriendStatus.Wait : status };
		return other.Oid;
	}

	static string[] Rows(string layer)
	{
		UIGridReuse grid = GameRun.Find<UIGridReuse>(layer + "/ui_list/ui_scroll/contents");
		// Inactive pooled cells are skipped, so only the shown entries count, in the grid's cell
		// order.
		return grid.reuseCellList.Where(c => c.activeSelf).Select(c => c.transform.FindChild("nickname").GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void SearchRequestAgreeMakesBothFriends()
	{
		// Only the oid is kept from this run, because the next InLobby starts another run in the
		// same process.
		GameRun alice = GameRun.InLobby("Alice");
		long aliceOid = alice.UserOid;
		GameRun bob = Hub(GameRun.InLobby("Bob"));
		long bobOid = bob.UserOid;

		// The search popup takes the first account's oid as the id.
		bob.Do("tap ui_gnb_friend/OnClickButton01", "type ui_popup_friend_search/bg/toucharea " + aliceOid, "tap ui_popup_friend_search/OnPopupOk");
		Assert.Equal("Alice", Label("ui_friend_search/friendItem/nickname"));
		bob.Do("tap ui_friend_search/btn_request", "tap ui_popup_friend_request/OnPopupOk");
		Assert.Equal(Text("text_friend_invite_ok"), Label("ui_popup_simplemessage/popupText"));
		bob.Do("tap ui_popup_simplemessage/OnPopupOk");
		Assert.True(GameRun.Shows("ui_gnb_friend"));

		// The restart is what makes the first account's client fetch the pending request; the old
		// run object is replaced.
		alice = Restart(alice);
		Assert.Equal("1", Label("ui_gnb_friend/requestcount"));
		alice.Do("tap ui_gnb_friend/OnClickButton03");
		Assert.Equal(new[] { "Bob" }, Rows("ui_friend_request_list"));
		// item_00 is the only request, and accepting it empties the list.
		alice.Do("tap contents/item_00", "tap ui_popup_friend_acceptance/OnPopupOk");
		// The emptied list says so, and its OK leaves the screen.
		Assert.Equal(Text("text_request_null"), Label("ui_popup_Ok/popupText"));
		// OnClickButton02 opens the friend list.
		alice.Do("tap ui_popup_Ok/OnPopupOk", "tap ui_gnb_friend/OnClickButton02");
		Assert.Equal(new[] { "Bob" }, Rows("ui_friend_list"));

		// The requester restarts too, so its list is read from the server again.
		Restart(bob).Do("tap ui_gnb_friend/OnClickButton02");
		Assert.Equal(new[] { "Alice" }, Rows("ui_friend_list"));
		Assert.Equal(FriendStatus.Complete, GameRun.Server.State.Accounts[bobOid].Friends[aliceOid].Status);
	}

	[Fact]
	public void SearchRefusesOwnIdShortIdsAndUnknownIds()
	{
		GameRun run = Hub(GameRun.InLobby("Seeker"));
		// The player's own oid is typed first.
		run.Do("tap ui_gnb_friend/OnClickButton01", "type ui_popup_friend_search/bg/toucharea " + run.UserOid, "tap ui_popup_friend_search/OnPopupOk");
		// One's own id only asks again.
		Assert.True(GameRun.Shows("ui_popup_friend_search"));
		Assert.False(GameRun.Shows("ui_popup_simplemessage"));

		// Seven digits, eight digits, empty and non-digit ids all lead to the same no-match
		// message and no result item.
		foreach (string id in new[] { "9999999", "99999999", "", "12ab" })
		{
			run.Do("type ui_popup_friend_search/bg/toucharea " + id, "tap ui_popup_friend_search/OnPopupOk");
			Assert.Equal(Text("text_friend_id_no_match"), Label("ui_popup_simplemessage/popupText"));
			Assert.False(GameRun.Shows("ui_friend_search/friendItem"));
			// Its OK asks again.
			run.Do("tap ui_popup_simplemessage/OnPopupOk");
			Assert.True(GameRun.Shows("ui_popup_friend_search"));
		}
	}

	[Fact]
	public void ListPutsFavouritesFirstThenSortsByTheMode()
	{
		// The closure stores the oid here because setup runs inside InLobby, before the run
		// exists.
		long low = 0;
		GameRun run = Hub(GameRun.InLobby("Sorter", me =>
		{
			// Luck values 1, 30 and 10 give High, Mid, Low under Lucky descending.
			low = Other(me, "Low", 1, FriendStatus.Complete);
			Other(me, "High", 30, FriendStatus.Complete);
			Other(me, "Mid", 10, FriendStatus.Complete);
		}));
		// The mode is set after InLobby because each GameRun start resets the sort settings.
		UIPopupUnitSort.SortMode = UnitSortMode.Lucky;
		UIPopupUnitSort.SortBy = UnitSortBy.OrderByDescending;
		run.Do("tap ui_gnb_friend/OnClickButton02");
		Assert.Equal(new[] { "High", "Mid", "Low" }, Rows("ui_friend_list"));

		// The detail popup's favourite mark, on the last row, moves it up on the popup's OK.
		run.Do("tap contents/item_02", "tap ui_popup_unit_detail_friend/btn_select");
		Assert.Equal(new[] { "Low", "High", "Mid" }, Rows("ui_friend_list"));
		// The favourite is kept in the client's friend data as well as in the list order.
		Assert.True(DataManager.Instance.GetNewFriendData(low).MyFavorites);

		// Team, which friends have no data for, sorts by level.
		UIPopupUnitSort.SortMode = UnitSortMode.Team;
		UIPopupUnitSort.SortBy = UnitSortBy.ASC;
		// Leaving and reopening the list makes it read the sort mode again.
		run.Do("tap ui_gnb_title/ui_title_sub/btn_back", "tap ui_gnb_friend/OnClickButton02");
		Assert.Equal(UnitSortMode.Level, UIPopupUnitSort.SortMode);
		Assert.Equal(Text("text_level"), Label("btn_sort/name"));
	}

	[Fact]
	public void CancelsAFriendAndAllRequests()
	{
		long gone = 0;
		long[] asking = new long[2];
		GameRun run = Hub(GameRun.InLobby("Keeper", me =>
		{
			// Gone has 30 luck and Stays has 1, so under Lucky ascending Stays is item_00 and Gone
			// is item_01.
			gone = Other(me, "Gone", 30, FriendStatus.Complete);
			Other(me, "Stays", 1, FriendStatus.Complete);
			asking = new[] { Other(me, "Ask1", 1, FriendStatus.Request), Other(me, "Ask2", 1, FriendStatus.Request) };
		}));
		long oid = run.UserOid;
		UIPopupUnitSort.SortMode = UnitSortMode.Lucky;
		UIPopupUnitSort.SortBy = UnitSortBy.ASC;
		run.Do("tap ui_gnb_friend/OnClickButton02");

		// On a friend's detail popup btn_close removes the friend, after the OkCancel
		// confirmation.
		run.Do("tap contents/item_01", "tap ui_popup_unit_detail_friend/btn_close", "tap ui_popup_OkCancel/OnPopupOk");
		Assert.Equal(new[] { "Stays" }, Rows("ui_friend_list"));
		// The removal reaches the other account's side on the server too.
		Assert.False(GameRun.Server.State.Accounts[gone].Friends.ContainsKey(oid));
		// The last friend is kept.
		run.Do("tap contents/item_00", "tap ui_popup_unit_detail_friend/btn_close");
		Assert.Equal(Text("text_friend_delete_enable"), Label("ui_popup_Ok/popupText"));
		run.Do("tap ui_popup_Ok/OnPopupOk", "tap ui_popup_unit_detail_friend/OnPopupCancel");

		run.Do("tap ui_gnb_title/ui_title_sub/btn_back", "tap ui_gnb_friend/OnClickButton03");
		// Requests are listed in creation order.
		Assert.Equal(new[] { "Ask1", "Ask2" }, Rows("ui_friend_request_list"));
		// On the request list btn_sort refuses all requests at once.
		run.Do("tap btn_sort");
		// The confirmation's text is formatted with the request count, 2.
		Assert.Equal(string.Format(Text("text_friend_denial"), 2), Label("ui_popup_OkCancel/popupText"));
		run.Do("tap ui_popup_OkCancel/OnPopupOk");
		Assert.True(GameRun.Shows("ui_gnb_friend"));
		Assert.Empty(DataManager.Instance.GetUserFriendRequestList());
		// After the refusal only the remaining friend's Complete link is left.
		Assert.Equal(new[] { FriendStatus.Complete }, GameRun.Server.State.Accounts[oid].Friends.Values.Select(l => l.Status));
		// The askers' own Wait links are gone as well, so their friend maps are empty.
		Assert.All(asking, a => Assert.Empty(GameRun.Server.State.Accounts[a].Friends));
	}

	[Fact]
	public void InviteHandsTheMessageToTheDeviceBySmsAndEmail()
	{
		GameRun run = Hub(GameRun.InLobby("Host"));
		// The link ends in "&f=", and the channel name is appended to it: "SMS" or "Email".
		string message = Text("text_game_invite_title") + System.Environment.NewLine, link = "/Invitation/?i=" + run.UserOid + "&f=";
		// OnClickButton00 opens the invite screen and OnClickButton01 opens its SMS page.
		run.Do("tap ui_gnb_friend/OnClickButton00", "tap ui_friend_invite/OnClickButton01", "tap ui_sms_invite/btn_add");
		// Handed records each native call, with the method name as its first element.
		Assert.Equal("GetPhoneNumber", AndroidJavaObject.Handed.Last()[0]);
		// The device answers with the contact picked.
		NativeManager.Instance.OnEventMessage("1200#0#0#Kim/01012345678");
		Assert.Equal("010-1234-5678", Label("ui_sms_invite/ui_list/ui_scroll/contents/item_00/phonenumber"));
		run.Do("tap ui_sms_invite/btn_send");
		object[] sms = AndroidJavaObject.Handed.Last();
		// Take(2) compares only the method name and the recipient; the body is checked below.
		Assert.Equal(new object[] { "SendSMS", "01012345678" }, sms.Take(2));
		Assert.StartsWith(message, (string)sms[2]);
		Assert.EndsWith(link + "SMS", (string)sms[2]);

		run.Do("tap ui_gnb_title/ui_title_sub/btn_back", "tap ui_friend_invite/OnClickButton02", "tap ui_email_invite/btn_add");
		Assert.Equal("GetContactEmail", AndroidJavaObject.Handed.Last()[0]);
		// Each contact event adds one address to the list.
		NativeManager.Instance.OnEventMessage("1100#0#0#Kim/kim@example.com");
		NativeManager.Instance.OnEventMessage("1100#0#0#Lee/lee@example.com");
		run.Do("tap ui_email_invite/btn_send");
		object[] mail = AndroidJavaObject.Handed.Last();
		// The addresses are joined with semicolons in the order they arrived.
		Assert.Equal(new object[] { "SendEmail", "kim@example.com;lee@example.com" }, mail.Take(2));
		Assert.StartsWith(message, (string)mail[2]);
		Assert.EndsWith(link + "Email", (string)mail[2]);
	}
}
