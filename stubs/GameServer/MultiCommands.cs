// Stand-in for the game server's multiplayer commands: room create, list and join (the room server
// itself is another stand-in), multi game start and end, failed stage and resurrection (the host's
// reach the others of its room).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		/// <summary>Two players, each bringing two units onto the field's four places.</summary>
		const int MaxRoomPlayers = 2;
		/// <summary>Relationship points between friends that pay RsPointGold, then start over.</summary>
		const int RsPointCycle = 10;
		const int RsPointGold = 1000;

		void AddMultiCommands()
		{
			Add("EX_ROOM_CREATE", true, RoomCreate);
			Add("EX_ROOMLIST", true, RoomList);
			Add("EX_ROOMJOIN", true, RoomJoin);
			Add("EX_MULTI_GAME_START", true, MultiGameStart);
			Add("EX_MULTI_GAME_END", true, MultiGameEnd);
			Add("EX_SET_FAILED_STAGE_MULTI", true, c =>
			{
				SendFromHost(c.User.Oid, RoomJsonDataType.RoomJsonData_GameEnd,
					JsonHelper.SerializeObjectWithCompression<RoomJsonDataGameEnd>(new RoomJsonDataGameEnd { exitType = c.Int("quest_judge") }));
				CloseRoomSession(c.User.Oid);
				LeaveRooms(c.User);
				c.User.Playing = null;
				return null;
			});
			Add("EX_MULTI_GAME_RESURRECTION", true, c =>
			{
				Require(c.User.Playing != null && c.User.Playing.Multi, ApiErrorType.NotExistsGame, "No game to continue.");
				SpendCash(c.User, ReviveCost);
				SendFromHost(c.User.Oid, RoomJsonDataType.RoomJsonData_GameRevive, null);
				return new JObject { { "user_tbl", UserTbl(c.User) } };
			});
		}

		JObject RoomKeyReply(Room room)
		{
			return (JObject)ToJson(new ApiMultiRoomKey { room_key = room.Key, gameserver_addr = RoomServerHost, gameserver_port = RoomServerPort });
		}

		/// <summary>The player as a room shows it: the first two units of the team and the leader's team emblem.</summary>
		ApiMultiRoomPlayer RoomPlayer(Account acc, long deckOid)
		{
			ApiUnitTeam deck = OwnDeck(acc, deckOid);
			ApiUserUnit leader = acc.Unit(deck.leader), second = acc.Unit(deck.unit1);
			Require(leader != null, ApiErrorType.WrongData, "The team needs a leader.");
			return new ApiMultiRoomPlayer { player_oid = acc.Oid, player_nickname = acc.Nickname, unit_table_index1 = leader.unit_id,
				unit_table_index2 = second != null ? second.unit_id : 0, team_emblem = CharacterOf(leader).teamId };
		}

		/// <summary>Takes the player out of any room; a room left empty closes.</summary>
		void LeaveRooms(Account acc)
		{
			foreach (Room room in State.Rooms.Values.ToList())
			{
				room.Players.RemoveAll(p => p.player_oid == acc.Oid);
				if (room.Players.Count == 0)
					State.Rooms.Remove(room.Key);
				else if (room.Owner == acc.Oid)
					room.Owner = room.Players[0].player_oid;
			}
		}

		JObject RoomCreate(Call c)
		{
			Account acc = c.User;
			ExStageData stage = Tables.Stage(c.Int("stage_id"));
			Require(stage != null, ApiErrorType.NotExistsData, "No such stage.");
			CheckStageOpen(acc, stage);
			ApiMultiRoomPlayer player = RoomPlayer(acc, c.Long("deck_oid"));
			LeaveRooms(acc);
			roomDecks[acc.Oid] = c.Long("deck_oid");
			Room room = new Room { Key = "ROOM" + (State.NextRoomNo++).ToString("D6"), Owner = acc.Oid, StageId = stage.id,
				ChannelId = c.Int("channel_id"), Password = c.Int("roompasswd") };
			room.Players.Add(player);
			State.Rooms[room.Key] = room;
			return RoomKeyReply(room);
		}

		/// <summary>The open rooms of the channel that have the password asked for (99999: none).</summary>
		JObject RoomList(Call c)
		{
			int channel = c.Int("channel_id"), password = c.Int("roompasswd");
			List<JToken> rooms = new List<JToken>();
			foreach (Room room in State.Rooms.Values.Where(r => r.ChannelId == channel && r.Password == password && !r.Started && r.Players.Count < MaxRoomPlayers))
			{
				ApiMultiRoomPlayer owner = room.OwnerPlayer;
				ApiMultiRoomListInfo info = new ApiMultiRoomListInfo();
				info.roomowner_oid = room.Owner;
				info.owner_nickname = owner.player_nickname;
				info.owner_unit_table_index = owner.unit_table_index1;
				info.owner_teamemblem = owner.team_emblem;
				info.channel_info = room.ChannelId.ToString();
				info.roompasswd = room.Password;
				info.room_keyid = room.Key;
				info.stage_id = room.StageId;
				info.player_list = Enumerable.Range(0, MaxRoomPlayers)
					.Select(i => i < room.Players.Count ? room.Players[i] : new ApiMultiRoomPlayer()).ToArray();
				rooms.Add(ToJson(info));
			}
			return new JObject { { "room_count", rooms.Count }, { "room_tbl", new JArray(rooms) } };
		}

		JObject RoomJoin(Call c)
		{
			Account acc = c.User;
			Room room;
			Require(State.Rooms.TryGetValue(c.Str("roomkey"), out room) && !room.Started, ApiErrorType.NotExistsData, "That room is gone.");
			Require(room.ChannelId == c.Int("channel_id") && room.Password == c.Int("roompasswd"), ApiErrorType.WrongData, "Wrong room password.");
			Require(room.Players.Count < MaxRoomPlayers || room.Players.Any(p => p.player_oid == acc.Oid), ApiErrorType.OverflowData, "That room is full.");
			CheckStageOpen(acc, Tables.Stage(room.StageId));
			ApiMultiRoomPlayer player = RoomPlayer(acc, c.Long("deck_oid"));
			roomDecks[acc.Oid] = c.Long("deck_oid");
			if (!room.Players.Any(p => p.player_oid == acc.Oid))
			{
				LeaveRooms(acc);
				room.Players.Add(player);
			}
			return RoomKeyReply(room);
		}

		/// <summary>
		/// Each player's start takes its stamina; the rounds and mob loot are drawn once for the
		/// room, the lucky bonus for each player.
		/// </summary>
		JObject MultiGameStart(Call c)
		{
			Account acc = c.User;
			Room room;
			Require(State.Rooms.TryGetValue(c.Str("roomkey"), out room) && room.Players.Any(p => p.player_oid == acc.Oid),
				ApiErrorType.NotExistsData, "You are not in that room.");
			Require(c.Int("stage_id") == room.StageId, ApiErrorType.WrongData, "That is not the room's stage.");
			ExStageData stage = Tables.Stage(room.StageId);
			long unit1 = c.Long("unit_oid1"), unit2 = c.Long("unit_oid2");
			OwnUnit(acc, unit1);
			if (unit2 != 0)
				OwnUnit(acc, unit2);
			SpendEnergy(acc, stage.bc_cost);
			if (room.Drawn == null)
				room.Drawn = DrawGame(stage);
			room.Started = true;
			GameRun mine = DrawGame(stage);
			GameRun run = new GameRun { Index = mine.Index, StageId = stage.id, Multi = true, RoomKey = room.Key,
				Rounds = room.Drawn.Rounds, Loot = room.Drawn.Loot, ClearLoot = room.Drawn.ClearLoot, Bonus = mine.Bonus };
			run.UnitOids.AddRange(new[] { unit1, unit2 }.Where(o => o != 0));
			acc.Playing = run;
			JObject reply = GameData(run);
			reply["bonus_gameloot_tbl"] = new JArray(ToJson(run.Bonus));
			reply["user_tbl"] = UserTbl(acc);
			return reply;
		}

		/// <summary>
		/// Ends a cleared multi game as a single one, and adds a relationship point with each
		/// friend played with; every RsPointCycle points pay RsPointGold.
		/// </summary>
		JObject MultiGameEnd(Call c)
		{
			Account acc = c.User;
			GameRun run = acc.Playing;
			Require(run != null && run.Multi, ApiErrorType.NotExistsGame, "No game to end.");
			long[] players = c.Longs("multi_players");
			JObject reply = GameEnd(c, run);
			// Chapter reward units reach the client through chapt_reward_tbl in a multi game.
			JArray relations = new JArray();
			foreach (long oid in players.Where(o => o != acc.Oid).Distinct())
			{
				Account other = Find(oid);
				if (other == null)
					continue;
				FriendLink link;
				acc.Friends.TryGetValue(oid, out link);
				JObject entry = (JObject)FriendEntry(acc, other, link);
				if (link != null && link.Status == FriendStatus.Complete && ++link.RsPoint >= RsPointCycle)
				{
					link.RsPoint = 0;
					AddGold(acc, RsPointGold);
					entry["rspoint_reward_oid"] = (int)RewardType.GOLD;
					entry["rspoint_reward_value"] = RsPointGold;
					entry["is_rspoint_achieve"] = true;
					reply["user_tbl"] = UserTbl(acc);
				}
				entry["rspoint"] = link != null ? link.RsPoint : 0;
				relations.Add(entry);
			}
			reply["relationship_tbl"] = new JObject { { "li_relationship", relations }, { "li_unit", new JArray() } };
			CloseRoomSession(acc.Oid);
			LeaveRooms(acc);
			return reply;
		}
	}
}
