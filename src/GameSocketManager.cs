using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using SocketCommon;
using UnityEngine;

/// <summary>
/// The room server client: connects to the room's address and port, logs in, makes or joins the
/// room, sends the battle's room messages (the Call* coroutines) and hands every packet that
/// arrives, on the main thread, to the added handlers (the screens' and the GameManager's).
/// </summary>
public class GameSocketManager : Singleton<GameSocketManager>
{
	// RoomJsonData_Req target types: every other player of the room, or only targetoid.
	const short TargetRoom = 0;
	const short TargetUser = 1;

	RoomNetObject netObject;
	bool roomCreate;
	long hostUserOid;
	Action<PacketBase> packetHandler;

	public bool IsConnected
	{
		get { return netObject != null && netObject.IsConnected; }
	}

	/// <summary>
	/// The room owner, from the last room state the server sent.
	/// </summary>
	public long HostUserOid
	{
		get { return hostUserOid; }
	}

	long MyUserOid
	{
		get { return (long)Singleton<AppManager>.Instance.userInfo.user_oid; }
	}

	public void AddPacketHandler(Action<PacketBase> handler)
	{
		packetHandler += handler;
	}

	public void RemovePacketHandler(Action<PacketBase> handler)
	{
		packetHandler -= handler;
	}

	/// <summary>
	/// Connects to the room server named by DataManager.multiRoomKey; once logged in it makes the
	/// room (create) or joins it. A connection already open is closed first.
	/// </summary>
	public void RoomEnter(bool create)
	{
		SocketClose();
		roomCreate = create;
		ApiMultiRoomKey roomKey = Singleton<DataManager>.Instance.multiRoomKey;
		netObject = new RoomNetObject();
		netObject.Connect(roomKey.gameserver_addr, roomKey.gameserver_port);
	}

	/// <summary>
	/// Closes the connection; packets of it that are still queued are dropped.
	/// </summary>
	public void SocketClose()
	{
		if (netObject != null)
		{
			netObject.ForceShutdownSocket(0);
			netObject = null;
		}
	}

	void Update()
	{
		// Receive threads queue packets for every connection of the process; each goes to its own
		// net object, and this client's are kept for the main thread.
		foreach (PacketBase packet in PacketQueue.GetInstance().NextPacket)
		{
			if (packet.CallbackPacketHandler() == 1)
			{
				packet.GetStateObject().netObject.ForceShutdownSocket(0);
			}
		}

		if (netObject == null)
		{
			return;
		}
		RoomNetObject current = netObject;
		foreach (PacketBase packet in current.TakeReceived())
		{
			OnPacket(packet);
			// A handler may have closed this connection or opened another.
			if (netObject != current)
			{
				break;
			}
		}
	}

	void OnPacket(PacketBase pb)
	{
		if (pb.cmdCode == CMDCodeDefine.CMDCode_System)
		{
			if (((SystemPacket)pb).msgcode == (int)SystemPacket.PacketSystemCode.SocketConnected)
			{
				Login_Req login = new Login_Req();
				login.MakeLogin_Req(0, MyUserOid);
				Send(login);
			}
		}
		else if (pb.cmdCode == CMDCodeDefine.CMDCode_Login_Ack)
		{
			string roomKey = Singleton<DataManager>.Instance.multiRoomKey.room_key;
			if (roomCreate)
			{
				RoomCreate_Req create = new RoomCreate_Req();
				create.MakeRoomCreate_Req(MyUserOid, roomKey);
				Send(create);
			}
			else
			{
				RoomJoin_Req join = new RoomJoin_Req();
				join.MakeRoomJoin_Req(MyUserOid, roomKey);
				Send(join);
			}
		}
		else if (pb.cmdCode == CMDCodeDefine.CMDCode_RoomJoin_Ack)
		{
			MultiGameRoomStruct room = ((RoomJoin_Ack)pb).mgrs;
			hostUserOid = room.RoomOwner_oid;
			Singleton<DataManager>.Instance.SetMultiGameRoomInfo(room);
		}
		else if (pb.cmdCode == CMDCodeDefine.CMDCode_Error)
		{
			// The connection is lost: it is closed before the handlers see the error.
			SocketClose();
		}

		if (packetHandler != null)
		{
			packetHandler(pb);
		}
	}

	void Send(PacketBase pb)
	{
		if (!IsConnected)
		{
			return;
		}
		try
		{
			netObject.Send(pb);
		}
		catch (Exception)
		{
			// A send that fails leaves the connection closed, which the callers check.
			SocketClose();
		}
	}

	void SendRoomJson(RoomJsonDataType type, string data, short targetType, long targetOid)
	{
		// Sending is synchronous, so the packet goes back to the pool right after.
		RoomJsonData_Req req = PacketPool.GetInstance().GetRoomJsonData_Req();
		req.MakeRoomJsonData_Req(MyUserOid, targetType, targetOid, new RoomJson(type, data).Serialize());
		Send(req);
		PacketPool.GetInstance().PutRoomJsonData_Req(req);
	}

	void SendToRoom(RoomJsonDataType type, string data)
	{
		SendRoomJson(type, data, TargetRoom, 0);
	}

	void SendToHost(RoomJsonDataType type, string data)
	{
		SendRoomJson(type, data, TargetUser, hostUserOid);
	}

	/// <summary>
	/// Host, in the waiting room: everyone goes to the loading scene.
	/// </summary>
	public IEnumerator CallEnterLoadingScene()
	{
		SendToRoom(RoomJsonDataType.RoomJsonData_EnterLoadingScene, null);
		yield break;
	}

	/// <summary>
	/// Host: the battle data the guests load the game with.
	/// </summary>
	public IEnumerator CallLoadGameScene()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		RoomJsonInitGameData initData = new RoomJsonInitGameData();
		initData.gameDataList = dataManager.GameDataList;
		initData.lootDataList = dataManager.LootDataList;
		initData.lootGameItemDataList = dataManager.LootGameItemDataList;
		SendToRoom(RoomJsonDataType.RoomJsonData_LoadGameScene, JsonHelper.SerializeObjectWithCompression<RoomJsonInitGameData>(initData));
		yield break;
	}

	public IEnumerator CallGameReady()
	{
		SendToRoom(RoomJsonDataType.RoomJsonData_GameReady, null);
		yield break;
	}

	/// <summary>
	/// Guest: tells the host this player has entered, by user oid.
	/// </summary>
	public IEnumerator CallGameEnterComplete()
	{
		SendToHost(RoomJsonDataType.RoomJsonData_GameEnterComplete, MyUserOid.ToString());
		yield break;
	}

	public IEnumerator CallGameStart()
	{
		SendToRoom(RoomJsonDataType.RoomJsonData_GameStart, null);
		yield break;
	}

	/// <summary>
	/// Host: the mob's shot, with the extra data of its four active skill slots.
	/// </summary>
	public IEnumerator CallGameShootingMobUnit(Unit unit, Vector3 direction)
	{
		RoomJsonGameShootingMobUnit shoot = new RoomJsonGameShootingMobUnit();
		shoot.entityId = unit.entityId;
		shoot.uid = unit.Uid;
		shoot.direction = new Vector2Serialize(direction);
		shoot.skill = new List<RoomJsonGameUseMobActiveSkill>();
		for (int i = 0; i < 4; ++i)
		{
			RoomJsonGameUseMobActiveSkill skill = new RoomJsonGameUseMobActiveSkill();
			skill.entityId = unit.entityId;
			skill.exDataList = unit.GetMobActiveSkillExDataList(i);
			shoot.skill.Add(skill);
		}
		SendToRoom(RoomJsonDataType.RoomJsonData_GameShootingMobUnit, JsonHelper.SerializeObjectWithCompression<RoomJsonGameShootingMobUnit>(shoot));
		yield break;
	}

	public IEnumerator CallGameReplayDataToGuest(RoomJsonReplay replay)
	{
		SendToRoom(RoomJsonDataType.RoomJsonData_GameReplay, JsonHelper.SerializeObjectWithCompression<RoomJsonReplay>(replay));
		yield break;
	}

	public IEnumerator CallGameReplayDataToHost(RoomJsonReplay replay)
	{
		SendToHost(RoomJsonDataType.RoomJsonData_GameReplay_ToHost, JsonHelper.SerializeObjectWithCompression<RoomJsonReplay>(replay));
		yield break;
	}

	public IEnumerator CallGameAttackEndData(RoomJsonAttackEndData attackEndData)
	{
		SendToHost(RoomJsonDataType.RoomJsonData_GameAttackEndData, JsonHelper.SerializeObjectWithCompression<RoomJsonAttackEndData>(attackEndData));
		yield break;
	}

	public IEnumerator CallGameUnitTouchArrowData(Vector3 direction, bool enable, bool shoot)
	{
		RoomJsonUnitToucheArrowData arrow = new RoomJsonUnitToucheArrowData();
		arrow.userOid = MyUserOid;
		arrow.enable = enable;
		arrow.shoot = shoot;
		arrow.direction = new Vector2Serialize(direction);
		SendToRoom(RoomJsonDataType.RoomJsonData_GameUnitToucheArrow, JsonHelper.SerializeObjectWithCompression<RoomJsonUnitToucheArrowData>(arrow));
		yield break;
	}

	public IEnumerator CallGameUnitUltimate(Unit unit, bool enable)
	{
		RoomJsonUnitUltimate ultimate = new RoomJsonUnitUltimate();
		ultimate.userOid = MyUserOid;
		ultimate.unitOid = unit.Uid;
		ultimate.enable = enable;
		SendToRoom(RoomJsonDataType.RoomJsonData_GameUnitUltimate, JsonHelper.SerializeObjectWithCompression<RoomJsonUnitUltimate>(ultimate));
		yield break;
	}

	public IEnumerator CallGameSkipTurn(long userOid, long unitUid)
	{
		RoomJsonDataSkip skip = new RoomJsonDataSkip();
		skip.userOid = userOid;
		skip.unitUid = unitUid;
		SendToRoom(RoomJsonDataType.RoomJsonData_GameSkipTurn, JsonHelper.SerializeObjectWithCompression<RoomJsonDataSkip>(skip));
		yield break;
	}

	/// <summary>
	/// Guest: this player's turn passed without a shot; the host turns it into a skip.
	/// </summary>
	public IEnumerator CallGameNoAction(long unitUid)
	{
		RoomJsonDataSkip skip = new RoomJsonDataSkip();
		skip.userOid = MyUserOid;
		skip.unitUid = unitUid;
		SendToHost(RoomJsonDataType.RoomJsonData_GameNoAction, JsonHelper.SerializeObjectWithCompression<RoomJsonDataSkip>(skip));
		yield break;
	}

	public IEnumerator CallGameCheckCompleteTurn(RoomJsonCheckTurnData checkTurnData)
	{
		SendToRoom(RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn, JsonHelper.SerializeObjectWithCompression<RoomJsonCheckTurnData>(checkTurnData));
		yield break;
	}

	public IEnumerator CallGameNetworkUserStatus(int code)
	{
		RoomJsonDataReady status = new RoomJsonDataReady();
		status.userOid = MyUserOid;
		status.code = code;
		SendToHost(RoomJsonDataType.RoomJsonData_GameNetworkUserStatus, JsonHelper.SerializeObjectWithCompression<RoomJsonDataReady>(status));
		yield break;
	}

	public IEnumerator CallEmojiMessage(int emojiId)
	{
		RoomJsonEmojiMessage emoji = new RoomJsonEmojiMessage();
		emoji.userOid = MyUserOid;
		emoji.emojiId = emojiId;
		SendToRoom(RoomJsonDataType.RoomJsonData_EmojiMessage, JsonHelper.SerializeObjectWithCompression<RoomJsonEmojiMessage>(emoji));
		yield break;
	}

	/// <summary>
	/// Host: asks the room server to put the player out of the room.
	/// </summary>
	public IEnumerator CallForceLogout(long userOid)
	{
		SendForceLogout(userOid);
		yield break;
	}

	public IEnumerator CallForceLogout(long[] userOids)
	{
		for (int i = 0; i < userOids.Length; ++i)
		{
			SendForceLogout(userOids[i]);
		}
		yield break;
	}

	void SendForceLogout(long userOid)
	{
		ForceLogout_Req logout = new ForceLogout_Req();
		logout.MakeForceLogout_Req(0, userOid);
		Send(logout);
	}

	/// <summary>
	/// The client connection: connects without blocking, and keeps what it receives for the main
	/// thread. The connect result comes as a packet like the rest: a SystemPacket (SocketConnected)
	/// or an ErrorPacket.
	/// </summary>
	class RoomNetObject : NetObjectBase
	{
		List<PacketBase> received = new List<PacketBase>();
		bool closed;

		public void Connect(string address, int port)
		{
			socketHandle = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			SetStateObject(new StateObject());
			socketHandle.BeginConnect(address, port, ConnectCallback, null);
		}

		void ConnectCallback(IAsyncResult ar)
		{
			StateObject state = GetStateObject();
			ErrorStringJson es = new ErrorStringJson();
			try
			{
				socketHandle.EndConnect(ar);
				IsConnected = true;
				StartAsyncReceive(state);
				PacketQueue.GetInstance().Enqueue(new SystemPacket(state, (int)SystemPacket.PacketSystemCode.SocketConnected, "Socket Connected"));
				return;
			}
			catch (SocketException e)
			{
				es.DetailErrorCode = (int)ErrorStringJson.DetailErrorCodeEnum.SocketNetErrorFromConnectCallback;
				es.SystemErrorCode = e.ErrorCode;
				es.DetailErrorString = e.ToString();
			}
			catch (Exception e)
			{
				es.DetailErrorCode = (int)ErrorStringJson.DetailErrorCodeEnum.SocketCommonErrorFromConnectCallback;
				es.DetailErrorString = e.ToString();
			}
			PacketQueue.GetInstance().Enqueue(new ErrorPacket(state, (int)ErrorPacket.PacketErrorCode.SystemError, es.GetJsonString()));
		}

		public List<PacketBase> TakeReceived()
		{
			lock (received)
			{
				List<PacketBase> packets = new List<PacketBase>(received);
				received.Clear();
				return packets;
			}
		}

		public override int CallbackPacketHandler(PacketBase _pb)
		{
			lock (received)
			{
				if (!closed)
				{
					received.Add(_pb);
				}
			}
			return 0;
		}

		public override void CallbackReleaseNetObject(int _reasen, string _reasenstring)
		{
		}

		public override void ForceShutdownSocket(short _reason)
		{
			lock (received)
			{
				closed = true;
				received.Clear();
			}
			IsConnected = false;
			try
			{
				socketHandle.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			socketHandle.Close();
		}
	}
}
