// Stand-in for the room server (the multiplayer socket server): on SocketCommon's own accepter and
// packets, on 127.0.0.1, it logs players in and relays the room packets between the players of a room,
// and sends the game server's word to a room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketCommon;

namespace GameServerStub
{
	public partial class GameServer
	{
		readonly List<RoomSession> sessions = new List<RoomSession>();
		/// <summary>Player oid to the team (deck oid) brought into a room.</summary>
		readonly Dictionary<long, long> roomDecks = new Dictionary<long, long>();

		/// <summary>Listens on RoomServerHost:port (0: a free port) in a thread of its own; returns the port.</summary>
		int StartRoomServer(int port)
		{
			if (port == 0)
			{
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			SocketAccepter accepter = new SocketAccepter(() => new RoomSession(this));
			accepter.ListenAddress = RoomServerHost;
			accepter.SetPort(port);
			Thread thread = new Thread(accepter.StartListening);
			thread.IsBackground = true;
			// The accepter's loop prints "Waiting for Packet..." every second: kept off the console.
			Console.SetOut(new QuietWriter(Console.Out, thread));
			thread.Start();
			return port;
		}

		/// <summary>A packet from a player, on whichever thread takes it from the queue; 1 shuts the connection.</summary>
		int OnRoomPacket(RoomSession s, PacketBase pb)
		{
			lock (State)
			{
				Room room;
				switch ((int)pb.cmdCode)
				{
					case CMDCodeDefine.CMDCode_Login_Req:
						Login_Req login = (Login_Req)pb;
						if (Find(login.playeroid) == null)
							return 1;
						s.Oid = login.playeroid;
						sessions.Add(s);
						Login_Ack ack = new Login_Ack();
						ack.MakeLogin_Ack(login.Loginreason, s.Oid);
						Send(s, ack);
						return 0;
					case CMDCodeDefine.CMDCode_RoomCreate_Req:
					case CMDCodeDefine.CMDCode_RoomJoin_Req:
						// The game server made or joined the room; the player enters it here.
						string key = pb is RoomCreate_Req ? ((RoomCreate_Req)pb).RoomKey : ((RoomJoin_Req)pb).RoomKey;
						if (!sessions.Contains(s) || !State.Rooms.TryGetValue(key, out room) || !room.Players.Any(p => p.player_oid == s.Oid))
							return 1;
						s.RoomKey = key;
						SendRoomState(room);
						return 0;
					case CMDCodeDefine.CMDCode_RoomJsonData_Req:
						RoomJsonData_Req req = (RoomJsonData_Req)pb;
						foreach (RoomSession t in RoomSessions(s.RoomKey).Where(t => t != s && (req.targettype == 0 || t.Oid == req.targetoid)))
						{
							RoomJsonData_Ack data = new RoomJsonData_Ack();
							data.MakeRoomJsonData_Ack(req.senderoid, req.targettype, req.targetoid, req.jsonData);
							Send(t, data);
						}
						return 0;
					case CMDCodeDefine.CMDCode_ForceLogout_Req:
						ForceLogout_Req force = (ForceLogout_Req)pb;
						RoomSession gone = RoomSessions(s.RoomKey).FirstOrDefault(t => t.Oid == force.playeroid);
						if (gone != null)
							gone.ForceShutdownSocket(force.ForceLogout_Reqreason);
						return 0;
					case CMDCodeDefine.CMDCode_Error:
						return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// A connection closed: the player leaves its room and the others are told; when it was the
		/// owner's, the room is closed for them too (Logout_Ack).
		/// </summary>
		void OnRoomLeave(RoomSession s, short reason)
		{
			lock (State)
			{
				if (!sessions.Remove(s) || s.RoomKey == null)
					return;
				Room room;
				bool owner = State.Rooms.TryGetValue(s.RoomKey, out room) && room.Owner == s.Oid;
				Account acc = Find(s.Oid);
				if (acc != null)
					LeaveRooms(acc);
				foreach (RoomSession t in RoomSessions(s.RoomKey))
				{
					RoomOut_Ack outAck = new RoomOut_Ack();
					outAck.MakeRoomOut_Ack(reason, s.Oid);
					Send(t, outAck);
					if (owner)
					{
						Logout_Ack closed = new Logout_Ack();
						closed.MakeLogout_Ack(reason);
						Send(t, closed);
					}
				}
				if (!owner && State.Rooms.TryGetValue(s.RoomKey, out room) && !room.Started)
					SendRoomState(room);
			}
		}

		/// <summary>The game ended for the player (its end or failure reached the game server): its room connection closes.</summary>
		void CloseRoomSession(long oid)
		{
			foreach (RoomSession t in sessions.Where(t => t.Oid == oid && t.RoomKey != null).ToList())
				t.ForceShutdownSocket(0);
		}

		/// <summary>
		/// The game server's word to a room (the room messages after the players' own codes): from the
		/// room's owner, to the others in it.
		/// </summary>
		void SendFromHost(long oid, RoomJsonDataType type, string data)
		{
			Room room;
			foreach (RoomSession s in sessions.Where(t => t.Oid == oid && t.RoomKey != null).ToList())
			{
				if (!State.Rooms.TryGetValue(s.RoomKey, out room) || room.Owner != oid)
					continue;
				foreach (RoomSession t in RoomSessions(s.RoomKey).Where(t => t != s))
				{
					RoomJsonData_Ack ack = new RoomJsonData_Ack();
					ack.MakeRoomJsonData_Ack(oid, 0, 0, new RoomJson(type, data).Serialize());
					Send(t, ack);
				}
			}
		}

		IEnumerable<RoomSession> RoomSessions(string key)
		{
			return sessions.Where(t => key != null && t.RoomKey == key).ToList();
		}

		void SendRoomState(Room room)
		{
			MultiGameRoomStruct info = RoomInfo(room);
			foreach (RoomSession t in RoomSessions(room.Key))
			{
				RoomJoin_Ack ack = new RoomJoin_Ack();
				ack.MakeRoomJoin_Ack(info);
				Send(t, ack);
			}
		}

		static void Send(RoomSession t, PacketBase pb)
		{
			try { t.Send(pb); }
			catch (Exception) { /* a dropped connection: its error packet takes it out */ }
		}

		/// <summary>The room as RoomJoin_Ack carries it: the players in it on this server, the owner first.</summary>
		MultiGameRoomStruct RoomInfo(Room room)
		{
			ApiMultiRoomPlayer owner = room.OwnerPlayer;
			MultiGameRoomStruct info = new MultiGameRoomStruct();
			info.RoomOwner_oid = owner.player_oid;
			info.RoomOwner_Nickname = owner.player_nickname;
			info.RoomOwner_UnittableIndex = owner.unit_table_index1;
			info.RoomOwner_TeamEmblem = owner.team_emblem;
			info.Channel_ID = room.ChannelId.ToString();
			info.Roompasswd_Num = room.Password;
			info.RoomKey = room.Key;
			info.GameStageId = room.StageId;
			info.RoomState = room.Started ? 1 : 0;
			info.ServerIPaddr = RoomServerHost;
			info.ServerPort = RoomServerPort;
			List<RoomSession> inRoom = RoomSessions(room.Key).ToList();
			info.PlayerList = room.Players.Where(p => inRoom.Any(t => t.Oid == p.player_oid))
				.OrderBy(p => p.player_oid != owner.player_oid).Select(RoomPlayerInfo).ToArray();
			return info;
		}

		MultiGameRoomPlayerStruct RoomPlayerInfo(ApiMultiRoomPlayer p)
		{
			Account acc = Find(p.player_oid);
			long deckOid;
			roomDecks.TryGetValue(p.player_oid, out deckOid);
			ApiUnitTeam deck = acc.Decks.Find(d => d.deck_oid == deckOid) ?? new ApiUnitTeam();
			MultiGameRoomPlayerStruct player = new MultiGameRoomPlayerStruct();
			player.RoomPlayer_oid = p.player_oid;
			player.RoomPlayer_Nickname = p.player_nickname;
			player.RoomPlayer_Unit1 = UnitInfo(acc.Unit(deck.leader));
			player.RoomPlayer_Unit2 = UnitInfo(acc.Unit(deck.unit1));
			player.RoomPlayer_TeamEmblem = p.team_emblem;
			return player;
		}

		static MultiGameRoomPlayerUnitInfoStruct UnitInfo(ApiUserUnit u)
		{
			MultiGameRoomPlayerUnitInfoStruct info = new MultiGameRoomPlayerUnitInfoStruct();
			if (u == null)
				return info;
			info.unit_oid = u.unit_oid;
			info.unit_table_index = u.unit_id;
			info.unit_total_exp = u.unit_total_exp;
			info.unit_level = u.unit_level;
			info.unit_level_upgrade = u.level_upgrade;
			info.unit_luck_point = u.unit_luck_point;
			info.boost_attack = u.boost_attack;
			info.boost_distance = u.boost_distance;
			info.boost_hp = u.boost_hp;
			info.ultimateskill = u.ultimateskill_uid;
			info.ultimateskill_exp = u.ultimateskill_exp;
			return info;
		}

		/// <summary>One player's connection: who logged in on it and the room it is in.</summary>
		class RoomSession : ServerNetObject
		{
			readonly GameServer server;
			public long Oid;
			public string RoomKey;

			public RoomSession(GameServer server)
			{
				this.server = server;
			}

			public override int CallbackPacketHandler(PacketBase _pb)
			{
				return server.OnRoomPacket(this, _pb);
			}

			public override void CallbackReleaseNetObject(int _reasen, string _reasenstring)
			{
				server.OnRoomLeave(this, (short)_reasen);
			}
		}

		/// <summary>The console, without what one thread writes.</summary>
		class QuietWriter : TextWriter
		{
			readonly TextWriter inner;
			readonly Thread quiet;

			public QuietWriter(TextWriter inner, Thread quiet)
			{
				this.inner = inner;
				this.quiet = quiet;
			}

			public override Encoding Encoding { get { return inner.Encoding; } }
			public override void Write(char value) { if (Thread.CurrentThread != quiet) inner.Write(value); }
			public override void Write(string value) { if (Thread.CurrentThread != quiet) inner.Write(value); }
			public override void Flush() { inner.Flush(); }
		}
	}
}
