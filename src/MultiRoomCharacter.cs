/*
 * Wraps one multiplayer room player's data and builds up to two UserCharacter objects from it on
 * demand. Each character getter copies fields from the matching room unit into a new ApiUserUnit
 * and caches the result. LoadCharacterData drops both caches whenever different player data
 * arrives, so the characters are rebuilt from the new data on the next read.
 */
using UnityEngine;

[System.Serializable]
public class MultiRoomCharacter
{
	[SerializeField]
	private SocketCommon.MultiGameRoomPlayerStruct roomPlayerData;

	public SocketCommon.MultiGameRoomPlayerStruct roomPlayer
	{
		get { return roomPlayerData; }
	}
	
	public long Oid
	{
		get { return roomPlayer.RoomPlayer_oid; }
	}
	
	public string NickName
	{
		get { return roomPlayer.RoomPlayer_Nickname; }
	}
	
	
	/// <summary>
	/// Serialized by Unity, unlike userCharacter2nd.
	/// </summary>
	[SerializeField]
	private UserCharacter userCharacter1st;
	
	public UserCharacter characterUnit1
	{
		get
		{
			if(userCharacter1st == null)
			{
				// Builds only when the unit's table index and the player oid are both positive.
				// Otherwise it returns null and tries again on the next read, so a room slot with
				// no unit yields null.
				if(this.roomPlayerData != null &&
					this.roomPlayerData.RoomPlayer_Unit1.unit_table_index > 0 &&
				   	this.roomPlayerData.RoomPlayer_oid > 0)
				{
					var usrUnit = new ApiUserUnit();
					
					usrUnit.unit_oid = this.roomPlayerData.RoomPlayer_Unit1.unit_oid;
               		usrUnit.unit_id = this.roomPlayerData.RoomPlayer_Unit1.unit_table_index;
              		usrUnit.user_oid = this.roomPlayerData.RoomPlayer_oid;
              		usrUnit.unit_level = this.roomPlayerData.RoomPlayer_Unit1.unit_level;
             		// unit_total_exp and ultimateskill are narrowed with explicit int casts when
             		// copied.
             		usrUnit.unit_total_exp = (int) this.roomPlayerData.RoomPlayer_Unit1.unit_total_exp;
              		usrUnit.level_upgrade = this.roomPlayerData.RoomPlayer_Unit1.unit_level_upgrade;
              		usrUnit.boost_attack = this.roomPlayerData.RoomPlayer_Unit1.boost_attack;
              		usrUnit.boost_distance = this.roomPlayerData.RoomPlayer_Unit1.boost_distance;
              		usrUnit.boost_hp = this.roomPlayerData.RoomPlayer_Unit1.boost_hp;
              		usrUnit.unit_luck_point = this.roomPlayerData.RoomPlayer_Unit1.unit_luck_point;
                    usrUnit.ultimateskill_uid = (int)this.roomPlayerData.RoomPlayer_Unit1.ultimateskill;
					usrUnit.ultimateskill_exp = this.roomPlayerData.RoomPlayer_Unit1.ultimateskill_exp;
					
					userCharacter1st = new UserCharacter(usrUnit);
				}
			}
			
			return userCharacter1st;
		}
	}
	
	private UserCharacter userCharacter2nd;

	/// <summary>
	/// Same lazy build and conditions as characterUnit1, but reading RoomPlayer_Unit2.
	/// </summary>
	public UserCharacter characterUnit2 {
		get {
			if(userCharacter2nd == null)
			{
				if(this.roomPlayerData != null &&
					this.roomPlayerData.RoomPlayer_Unit2.unit_table_index > 0 &&
				   	this.roomPlayerData.RoomPlayer_oid > 0)
				{
					var usrUnit = new ApiUserUnit();
					
					usrUnit.unit_oid = this.roomPlayerData.RoomPlayer_Unit2.unit_oid;
               		usrUnit.unit_id = this.roomPlayerData.RoomPlayer_Unit2.unit_table_index;
              		usrUnit.user_oid = this.roomPlayerData.RoomPlayer_oid;
              		usrUnit.unit_level = this.roomPlayerData.RoomPlayer_Unit2.unit_level;
             		usrUnit.unit_total_exp = (int) this.roomPlayerData.RoomPlayer_Unit2.unit_total_exp;
              		usrUnit.level_upgrade = this.roomPlayerData.RoomPlayer_Unit2.unit_level_upgrade;
              		usrUnit.boost_attack = this.roomPlayerData.RoomPlayer_Unit2.boost_attack;
              		usrUnit.boost_distance = this.roomPlayerData.RoomPlayer_Unit2.boost_distance;
              		usrUnit.boost_hp = this.roomPlayerData.RoomPlayer_Unit2.boost_hp;
              		usrUnit.unit_luck_point = this.roomPlayerData.RoomPlayer_Unit2.unit_luck_point;
                    usrUnit.ultimateskill_uid = (int)this.roomPlayerData.RoomPlayer_Unit2.ultimateskill;
					usrUnit.ultimateskill_exp = this.roomPlayerData.RoomPlayer_Unit2.ultimateskill_exp;
					
					userCharacter2nd = new UserCharacter(usrUnit);
				}
			}
			
			return userCharacter2nd;
		}
	}
	
	
	/// <summary>
	/// Construction goes through LoadCharacterData, so the characters are built lazily by the
	/// getters rather than here.
	/// </summary>
	public MultiRoomCharacter(SocketCommon.MultiGameRoomPlayerStruct _roomPlayer) {
		LoadCharacterData(_roomPlayer);
	}

	
	/// <summary>
	/// Compares the held data with != against the new data. If they differ, both cached characters
	/// are cleared before the new data is stored; if they match, nothing changes and the caches are
	/// kept.
	/// </summary>
	private void LoadCharacterData(SocketCommon.MultiGameRoomPlayerStruct _roomPlayer)
	{
		if(this.roomPlayerData != _roomPlayer)
		{
			this.userCharacter1st = null;
			this.userCharacter2nd = null;
			
			this.roomPlayerData = _roomPlayer;
		}
	}
}
