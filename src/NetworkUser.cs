/*
 * Per-player record for a multiplayer room, filled from a MultiRoomCharacter: id, nickname,
 * emblem, both unit infos and both characters. It also carries the host/guest role, the connection
 * state and a status code. The id, order and emblem are kept in the anti-cheat library's obscured
 * types, which the properties convert to and from plain int and long values.
 */
using UnityEngine;
using SocketCommon;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class NetworkUser {


	[SerializeField]
	private ObscuredInt orderNo;	//1 or 2
	[SerializeField]
	private ObscuredLong roomPlayerOid;
	[SerializeField]
	private string roomPlayerNickname;
	[SerializeField]
	private ObscuredInt roomPlayerTeamEmblem;

	public MultiGameRoomPlayerUnitInfoStruct RoomPlayerUnit1;
	public MultiGameRoomPlayerUnitInfoStruct RoomPlayerUnit2;

	public UserCharacter userCharacter1st;
	public UserCharacter userCharacter2nd;

	[SerializeField]
	private bool host;		//HOST or GUEST
	private bool connected;
	public NetworkUserStatusCode code;
	public int OrderNo{
		get{
			return orderNo;
		}
		set{
			orderNo = value;
		}
	}

	public long UserOid{
		get{
			return roomPlayerOid;
		}
		set{
			roomPlayerOid = value;
		}
	}

	public string Nickname{
		get{
			return roomPlayerNickname;
		}
		set{
			roomPlayerNickname = value;
		}
	}

	public int TeamEmblem{
		get{
			return roomPlayerTeamEmblem;
		}
		set{
			roomPlayerTeamEmblem = value;
		}
	}

	/// <summary>
	/// Order number and host flag are not set here, so a new user starts with order 0 and as a
	/// guest.
	/// </summary>
	public NetworkUser(MultiRoomCharacter roomCharacter){
		UserOid = roomCharacter.roomPlayer.RoomPlayer_oid;
		Nickname = roomCharacter.roomPlayer.RoomPlayer_Nickname;
		TeamEmblem = roomCharacter.roomPlayer.RoomPlayer_TeamEmblem;
		RoomPlayerUnit1 = roomCharacter.roomPlayer.RoomPlayer_Unit1;
		RoomPlayerUnit2 = roomCharacter.roomPlayer.RoomPlayer_Unit2;
		userCharacter1st = roomCharacter.characterUnit1;
		userCharacter2nd = roomCharacter.characterUnit2;
	}

	public bool IsHost{
		get{
			return host;
		}
		set{
			host = value;
		}
	}

	/// <summary>
	/// Reads and writes the same flag as IsHost, so setting either one also changes the other.
	/// </summary>
	public bool IsGuest{
		get{
			return !host;
		}
		set{
			host = !value;
		}
	}

	/// <summary>
	/// Write-only; IsConnected is the matching read-only side.
	/// </summary>
	public bool Connected{
		set{
			connected = value;
		}
	}

	public bool IsConnected{
		get{
			return connected;
		}
	}


	/// <summary>
	/// Values are grouped: 11 to 13 for ready, kill and exit, 21 for revive, and 9999 for unknown.
	/// </summary>
	public enum NetworkUserStatusCode{
		None = 0,
		ReadyStatus = 11,
		KillStatus = 12,
		ExitStatus = 13,

		ReviveStatus = 21, 


		UnknownStatus = 9999,
	}

}
