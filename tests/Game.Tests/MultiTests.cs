using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using SocketCommon;
using UnityEngine;
using Xunit;

public class MultiTests
{
	/// A second player at the room server, on SocketCommon's own client side (the receive and
	/// framing of NetObjectBase, the packets' Make methods).
	public sealed class Guest : NetObjectBase
	{
		readonly BlockingCollection<PacketBase> received = new BlockingCollection<PacketBase>();
		public readonly long Oid;

		public Guest(long oid)
		{
			Oid = oid;
			socketHandle = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socketHandle.Connect("127.0.0.1", GameRun.Server.RoomServerPort);
			IsConnected = true;
			StartAsyncReceive();
		}

		public override int CallbackPacketHandler(PacketBase _pb) { received.Add(_pb); return 0; }
		public override void CallbackReleaseNetObject(int _reasen, string _reasenstring) { }
		public override void ForceShutdownSocket(short _reason) { IsConnected = false; socketHandle.Shutdown(SocketShutdown.Both); socketHandle.Close(); }

		/// The next packet of that type (others are passed over), the engine running meanwhile.
		public T Next<T>(Func<T, bool> match = null) where T : PacketBase
		{
			T found = null;
			PacketBase pb;
			Until(() => received.TryTake(out pb) && pb is T && (match == null || match((T)pb)) && (found = (T)pb) != null);
			return found;
		}

		/// The next room message already here, or null.
		public RoomJson TakeJson()
		{
			PacketBase pb;
			while (received.TryTake(out pb))
				if (pb is RoomJsonData_Ack) return new RoomJson(((RoomJsonData_Ack)pb).jsonData);
			return null;
		}

		public RoomJson NextJson(RoomJsonDataType type)
		{
			return new RoomJson(Next<RoomJsonData_Ack>(a => new RoomJson(a.jsonData).type == type).jsonData);
		}

		public void SendJson(RoomJsonDataType type, string data, long toOid = 0)
		{
			RoomJsonData_Req req = new RoomJsonData_Req();
			req.MakeRoomJsonData_Req(Oid, (short)(toOid == 0 ? 0 : 1), toOid, new RoomJson(type, data).Serialize());
			Send(req);
		}

		public void SendJson<T>(RoomJsonDataType type, T data, long toOid = 0)
		{
			SendJson(type, JsonHelper.SerializeObjectWithCompression<T>(data), toOid);
		}

		/// Logs in and enters the room the game server joined it to.
		public Guest Enter(string roomKey)
		{
			Login_Req login = new Login_Req();
			login.MakeLogin_Req(0, Oid);
			Send(login);
			Next<Login_Ack>();
			RoomJoin_Req join = new RoomJoin_Req();
			join.MakeRoomJoin_Req(Oid, roomKey);
			Send(join);
			return this;
		}
	}

	/// Runs the engine until the condition holds, at about real time so packets keep up with it.
	static void Until(Func<bool> condition)
	{
		for (DateTime end = DateTime.Now.AddSeconds(60); !condition(); EngineLoop.Step())
		{
			if (DateTime.Now > end) throw new TimeoutException();
			System.Threading.Thread.Sleep(0);
		}
	}

	/// A request of another player's client to the game server, as ApiManager sends it.
	static JObject Api(long oid, string cmd, object args)
	{
		JObject req = JObject.FromObject(args);
		req["CMD"] = cmd;
		if (oid != 0)
		{
			req["user_oid"] = oid;
			req["sessionkey"] = GameRun.Server.State.Accounts[oid].SessionKey;
		}
		string body = FGCrypt.AesEncryptBase64(req.ToString(), "REQUEST_KEY_PLACEHOLDER");
		string reply = new HttpClient().PostAsync(GameRun.Server.Url, new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
		return JObject.Parse(FGCrypt.AesDecryptBase64(reply, "RESPONSE_KEY_PLACEHOLDER"));
	}

	static long NewAccount(string nickname)
	{
		return (long)Api(0, "ACCOUNT_CREATE", new { nickname = nickname })["account_tbl"]["user_oid"];
	}

	static long Deck(long oid)
	{
		return GameRun.Server.State.Accounts[oid].Decks[0].deck_oid;
	}

	/// Units at their top level, so that the team lives through the first turns.
	static void TopLevels(GameServerStub.Account acc)
	{
		foreach (ApiUserUnit u in acc.Units)
		{
			CharacterGrade grade = DataManager.Instance.GetExportCharacter(u.unit_id).grade;
			for (int level = 1; DataManager.Instance.GetUnitLevelExp(level, grade) != null; ++level)
				u.unit_total_exp = DataManager.Instance.GetUnitLevelExp(level, grade).next_exp;
		}
	}

	/// From the lobby through the play mode to the team and the password popup, which gets the digits.
	static void ToPassword(GameRun run, bool make, string digits)
	{
		run.Do("wait 1", "tap ui_gnb_main/OnClickGamePlay", "wait 1");
		if (make)
			run.Do("tap btn_multi_make", "tap btn_make", "tap btn_standard", "wait 1", "tap ui_chapter/ui_scroll/ui_grid/item_00", "wait 1", "tap ui_grid/item_00");
		else
			run.Do("tap btn_multi_join");
		run.Do("wait 1", "tap ui_multi_team/btn_start", "wait 1");
		foreach (char d in digits)
			run.Do("tap ui_number_pad/btn_" + d);
		run.Do("tap ui_popup_password_setting/btn_ok");
	}

	static byte[] Bytes(PacketBase p)
	{
		return p.rawPacket.GetBuffer().GetBuffer().Take(p.rawPacketHeader.m_nPacketSize).ToArray();
	}

	static T RoundTrip<T>(PacketBase sent, Func<StateObject, byte[], int, T> read)
	{
		return read(null, Bytes(sent), sent.rawPacketHeader.m_nPacketSize);
	}

	[Fact]
	public void PacketsComeBackAsSentThroughHeaderFieldsStringsAndCompression()
	{
		RoomJsonData_Req req = new RoomJsonData_Req();
		RoomJsonReplay replay = new RoomJsonReplay();
		replay.userOid = 10000007;
		replay.shootDirection = new Vector2Serialize(new Vector3(0.6f, -0.8f));
		replay.sp = new[] { 1, 2, 3, 4 };
		string data = JsonHelper.SerializeObjectWithCompression<RoomJsonReplay>(replay);
		req.MakeRoomJsonData_Req(-5L, 1, long.MaxValue, new RoomJson(RoomJsonDataType.RoomJsonData_GameReplay, data).Serialize() + "방");
		byte[] bytes = Bytes(req);
		int size = bytes.Length;
		// Header: size, level, type (4: encrypted body), command code.
		Assert.Equal(size, BitConverter.ToUInt16(bytes, 0));
		Assert.Equal(4, bytes[3]);
		Assert.Equal((uint)CMDCodeDefine.CMDCode_RoomJsonData_Req, BitConverter.ToUInt32(bytes, 4));

		RoomJsonData_Req back = RoundTrip(req, (s, b, n) => new RoomJsonData_Req(s, b, n));
		Assert.Equal(req.cmdCode, back.cmdCode);
		Assert.Equal(-5L, back.senderoid);
		Assert.Equal(1, back.targettype);
		Assert.Equal(long.MaxValue, back.targetoid);
		Assert.EndsWith("방", back.jsonData);
		RoomJson json = new RoomJson(back.jsonData.Substring(0, back.jsonData.Length - 1));
		RoomJsonReplay replayBack = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(json.data);
		Assert.Equal(RoomJsonDataType.RoomJsonData_GameReplay, json.type);
		Assert.Equal(replay.userOid, replayBack.userOid);
		Assert.Equal(new[] { 1, 2, 3, 4 }, replayBack.sp);
		Assert.Equal(-0.8f, ((Vector3)replayBack.shootDirection).y, 4);

		// An empty string, and the room with its players and their units.
		MultiGameRoomStruct room = new MultiGameRoomStruct { RoomOwner_oid = 7, RoomOwner_Nickname = "", RoomKey = "ROOM1", GameStageId = 3 };
		room.PlayerList = new[] { new MultiGameRoomPlayerStruct { RoomPlayer_oid = 7, RoomPlayer_Nickname = "호스트" }, new MultiGameRoomPlayerStruct { RoomPlayer_oid = 8 } };
		room.PlayerList[1].RoomPlayer_Unit2.unit_table_index = 1003;
		room.PlayerList[1].RoomPlayer_Unit2.ultimateskill = 1L << 40;
		RoomJoin_Ack ack = new RoomJoin_Ack();
		ack.MakeRoomJoin_Ack(room);
		MultiGameRoomStruct roomBack = RoundTrip(ack, (s, b, n) => new RoomJoin_Ack(s, b, n)).mgrs;
		Assert.Equal("", roomBack.RoomOwner_Nickname);
		Assert.Equal(3, roomBack.GameStageId);
		Assert.Equal(new long[] { 7, 8 }, roomBack.PlayerList.Select(p => p.RoomPlayer_oid));
		Assert.Equal("호스트", roomBack.PlayerList[0].RoomPlayer_Nickname);
		Assert.Equal(1003, roomBack.PlayerList[1].RoomPlayer_Unit2.unit_table_index);
		Assert.Equal(1L << 40, roomBack.PlayerList[1].RoomPlayer_Unit2.ultimateskill);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void HostMakesARoomAGuestJoinsAndTheyPlayTheFirstTurns(bool thenTheTeamFalls)
	{
		long g = NewAccount(thenTheTeamFalls ? "Guestf" : "Guestb");
		GameRun run = GameRun.InLobby(thenTheTeamFalls ? "Hostf" : "Hostb", TopLevels);
		TopLevels(GameRun.Server.State.Accounts[g]);
		ToPassword(run, true, "1234");
		Until(() => DataManager.Instance.RoomCharacterList.Length == 1);
		Assert.Equal(GNBLayerMode.Multi_RoomWaiting, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
		string key = DataManager.Instance.multiRoomKey.room_key;
		Api(g, "EX_ROOMJOIN", new { deck_oid = Deck(g), channel_id = 0, roompasswd = 1234, roomkey = key });
		Guest guest = new Guest(g).Enter(key);
		Until(() => DataManager.Instance.RoomCharacterList.Length == 2);
		Assert.Equal(GameRun.Server.State.Accounts[g].Nickname, DataManager.Instance.RoomCharacterList[1].NickName);

		// The host starts: the guest is sent to the loading scene, then given the battle's data.
		run.Do("tap ui_multi_room_waiting/btn_start");
		guest.NextJson(RoomJsonDataType.RoomJsonData_EnterLoadingScene);
		RoomJsonInitGameData init = JsonHelper.DeserializeObjectWithCompression<RoomJsonInitGameData>(guest.NextJson(RoomJsonDataType.RoomJsonData_LoadGameScene).data);
		Assert.Equal(GameRun.Server.State.Rooms[key].Drawn.Rounds.Count, init.gameDataList.Count);
		guest.NextJson(RoomJsonDataType.RoomJsonData_GameReady);
		Assert.Equal("Game", Application.loadedLevelName);
		guest.SendJson(RoomJsonDataType.RoomJsonData_GameEnterComplete, g.ToString(), run.UserOid);
		guest.NextJson(RoomJsonDataType.RoomJsonData_GameStart);

		// Turns: the host's units shoot here and the guest sees each shot; the guest's unit shoots
		// on the host's screen; every turn's end waits for the guest's word and is sent to it.
		GameManager gm = GameManager.Instance;
		Assert.Equal(new[] { run.UserOid, run.UserOid, g, g }, EntityManager.UserUnitList.Select(u => u.OwnerUserOid));
		RoomJsonDataReady killed = new RoomJsonDataReady { userOid = g, code = (int)NetworkUser.NetworkUserStatusCode.KillStatus };
		List<long> shots = new List<long>();
		bool guestTurnDone = false;
		// The guest's shot as its game sends it at the end of its move: the direction, then the
		// team's HP and SP.
		Action guestShoots = () =>
		{
			int[] sp = EntityManager.UserUnitList.Select(u => u.SP).ToArray();
			RoomJsonReplay shot = new RoomJsonReplay { userOid = g, shootDirection = new Vector2Serialize(Vector3.up), hp = Unit.UserHP, sp = sp };
			guest.SendJson(RoomJsonDataType.RoomJsonData_GameReplay_ToHost, shot, run.UserOid);
			guest.SendJson(RoomJsonDataType.RoomJsonData_GameAttackEndData, new RoomJsonAttackEndData { hp = Unit.UserHP, sp = sp }, run.UserOid);
			guest.SendJson(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, killed, run.UserOid);
		};
		Func<bool> guestsTurn = () => (GameManager.GameState)gm.CurrentState == GameManager.GameState.WaitingState && gm.IsUserTurn && gm.ActiveUnit.OwnerUserOid == g;
		Until(() =>
		{
			if ((GameManager.GameState)gm.CurrentState == GameManager.GameState.UserTurnState && gm.ActiveUnit.OwnerUserOid == run.UserOid)
				run.Do("wait 1", "drag Walls 0 -200");
			else if (guestsTurn() && !shots.Contains(g))
			{
				guestShoots();
				shots.Add(g);
			}
			for (RoomJson json = guest.TakeJson(); json != null; json = guest.TakeJson())
			{
				if (json.type == RoomJsonDataType.RoomJsonData_GameReplay)
				{
					RoomJsonReplay replay = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(json.data);
					if (replay.userOid == run.UserOid)
						Assert.True(Vector3.Angle(Vector3.up, (Vector3)replay.shootDirection) < 1f);
					shots.Add(replay.userOid);
				}
				if (json.type == RoomJsonDataType.RoomJsonData_GameReplay || json.type == RoomJsonDataType.RoomJsonData_GameShootingMobUnit)
					guest.SendJson(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, killed, run.UserOid);
				guestTurnDone |= json.type == RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn && shots.Contains(g);
			}
			return guestTurnDone;
		});
		Assert.Equal(run.UserOid, shots[0]);
		Assert.Equal(2, gm.ConnectedUserCount);

		if (thenTheTeamFalls)
		{
			// The guest shoots on its turns, answers each shot it sees, and a turn's check that finds
			// the team down with its wait for the host's revive; the game server's word to the room is kept.
			RoomJsonDataReady waits = new RoomJsonDataReady { userOid = g, code = (int)NetworkUser.NetworkUserStatusCode.ReviveStatus };
			List<RoomJson> told = new List<RoomJson>();
			bool shot = true;
			Func<bool> answer = () =>
			{
				if (guestsTurn() && !shot)
					guestShoots();
				shot = guestsTurn();
				for (RoomJson json = guest.TakeJson(); json != null; json = guest.TakeJson())
				{
					if (json.type == RoomJsonDataType.RoomJsonData_GameReplay || json.type == RoomJsonDataType.RoomJsonData_GameShootingMobUnit)
						guest.SendJson(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, killed, run.UserOid);
					if (json.type == RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn && JsonHelper.DeserializeObjectWithCompression<RoomJsonCheckTurnData>(json.data).hp <= 0)
						guest.SendJson(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, waits, run.UserOid);
					told.Add(json);
				}
				return false;
			};
			// The team falls on a host's turn twice: the host pays, and the guest is told to revive
			// with it and the turns go on; then the host gives up, and the guest's game ends with a fail.
			foreach (bool pays in new[] { true, false })
			{
				Until(() => answer() || (GameManager.GameState)gm.CurrentState == GameManager.GameState.UserTurnState && gm.ActiveUnit.OwnerUserOid == run.UserOid);
				run.Do("wait 1");
				Unit.UserHP = 0;
				EntityManager.ClearGameItem();
				run.Do("drag Walls 0 -200");
				Until(() => answer() || GameRun.Shows("ui_popup_game_revive"));
				run.Do("tap ui_popup_game_revive/" + (pays ? "OnPopupOk" : "OnPopupCancel"));
				RoomJsonDataType word = pays ? RoomJsonDataType.RoomJsonData_GameRevive : RoomJsonDataType.RoomJsonData_GameEnd;
				Until(() => answer() || told.Any(j => j.type == word) && (!pays || Unit.UserHP == Unit.UserMaxHP));
			}
			Assert.Equal(1, JsonHelper.DeserializeObjectWithCompression<RoomJsonDataGameEnd>(told.Last(j => j.type == RoomJsonDataType.RoomJsonData_GameEnd).data).exitType);
			Assert.True(run.UntilScene("MainGNB"));
			Assert.Empty(EngineLoop.Errors);
			return;
		}

		// Emoji both ways: the guest's shows over its unit, the host's reaches the guest.
		guest.SendJson(RoomJsonDataType.RoomJsonData_EmojiMessage, new RoomJsonEmojiMessage { userOid = g, emojiId = 2 });
		Until(() => GameRun.Shows("emoji_slot_2"));
		run.Do("tap uiEmojiControl/ui_container/ui_scroll/ui_grid/item_1");
		RoomJsonEmojiMessage emoji = JsonHelper.DeserializeObjectWithCompression<RoomJsonEmojiMessage>(guest.NextJson(RoomJsonDataType.RoomJsonData_EmojiMessage).data);
		Assert.Equal(run.UserOid, emoji.userOid);
		Assert.Equal(1, emoji.emojiId);

		// The guest drops: the host plays on, its units taking the guest's.
		guest.ForceShutdownSocket(0);
		Until(() => gm.ConnectedUserCount == 1 && EntityManager.UserUnitList.All(u => u.OwnerUserOid == run.UserOid));
		Until(() => (GameManager.GameState)gm.CurrentState == GameManager.GameState.UserTurnState);
	}

	[Fact]
	public void GuestListsRoomsByPasswordJoinsAndIsToldWhenTheHostLeaves()
	{
		long h = NewAccount("Hoster");
		Api(h, "EX_ROOM_CREATE", new { deck_oid = Deck(h), stage_id = 1010101, channel_id = 0, roompasswd = 1234 });
		string key = GameRun.Server.State.Rooms.Values.Single(r => r.Owner == h).Key;
		Guest host = new Guest(h);
		// Login and create in one write: the server takes both packets out of one receive.
		Login_Req login = new Login_Req();
		login.MakeLogin_Req(0, h);
		RoomCreate_Req create = new RoomCreate_Req();
		create.MakeRoomCreate_Req(h, key);
		host.Send(Bytes(login).Concat(Bytes(create)).ToArray());
		host.Next<RoomJoin_Ack>();

		GameRun run = GameRun.InLobby("Guesty");
		ToPassword(run, false, "4321");
		Until(() => GameRun.Shows("ui_multi_room_list"));
		run.Do("wait 1");
		Assert.False(GameRun.Shows("ui_multi_room_list/ui_list/ui_scroll/ui_grid/item_00"));
		run.Do("tap ui_title_sub/btn_back", "wait 1", "tap ui_multi_team/btn_start", "wait 1");
		run.Do("tap ui_number_pad/btn_back", "tap ui_number_pad/btn_back", "tap ui_number_pad/btn_back", "tap ui_number_pad/btn_back");
		run.Do("tap ui_number_pad/btn_1", "tap ui_number_pad/btn_2", "tap ui_number_pad/btn_3", "tap ui_number_pad/btn_4", "tap ui_popup_password_setting/btn_ok");
		Until(() => GameRun.Shows("ui_multi_room_list/ui_list/ui_scroll/ui_grid/item_00"));
		Assert.Equal("Hoster", GameRun.Find<UILabel>("item_00/ui_user_name").text);

		run.Do("tap ui_grid/item_00");
		Assert.Equal(new[] { "Hoster", "Guesty" }, host.Next<RoomJoin_Ack>(a => a.mgrs.PlayerList.Length == 2).mgrs.PlayerList.Select(p => p.RoomPlayer_Nickname));
		Until(() => DataManager.Instance.RoomCharacterList.Length == 2);
		Assert.Equal(new[] { "Hoster", "Guesty" }, DataManager.Instance.RoomCharacterList.Select(c => c.NickName));
		Assert.Equal(h, GameSocketManager.Instance.HostUserOid);

		// The host leaves: the room is closed for the guest, who goes back to the team.
		host.ForceShutdownSocket(0);
		Until(() => UIPopupBase.CurrentPopup() != null && UIPopupBase.CurrentPopup().PopupTag == "ui_popup_simplemessage");
		Assert.Equal(DataManager.Instance.GetGameText("game_socket_close"), UIPopupBase.CurrentPopup().PopupText);
		Assert.False(GameSocketManager.Instance.IsConnected);
		run.Do("tap ui_popup_simplemessage/OnPopupOk", "wait 1");
		Assert.Equal(GNBLayerMode.Multi_SelectTeam, UIGlobalNavigation.Instance.currentLayer.gnbLayerMode);
	}
}
