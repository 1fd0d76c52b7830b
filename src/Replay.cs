/*
 * Serializable data classes hold game-entry data, shot messages and per-turn replay snapshots. A
 * Replay collects ReplayData entries; each entry stores user units in ul and mobs, with their HP,
 * in ml. Record copies each unit's SP and the shared user HP into the Replay. Mob snapshots extend
 * the unit snapshot, and the full variant adds the mob's current pattern list.
 */
using UnityEngine;
using System.Collections.Generic;

//IJsonSerializerで使う専用のClass
//リプレイを記録してく

[System.Serializable]
public class RoomJsonGameEnter 
{
	public List<ApiGameData>		gameDataList;
	public List<List<ApiLootData>>	lootDataList;
	public List<List<int>>			lootGameItemDataList;
}

[System.Serializable]
public class RoomJsonGameShootUnit 
{
	public int				entityId;
	public long				uid;
	public Vector2Serialize	direction;
}


[System.Serializable]
public class Replay
{
	//	記録する前
	public long userOid;
	public Vector2Serialize shootDirection;

	//	記録する後
	public List<ReplayData>	replayDataList;
	public int				hp;
	public int[]			sp;
	public int				activeSkillTick;
	public int				ultimateSkillTick;
	public int				hitCount;
	public int				slingShotHitCount;
	public long				totalDamage;


	public Replay()
	{
		this.userOid			= 0;
		this.shootDirection		= new Vector2Serialize( 0f ,0f );
		this.replayDataList		= new List<ReplayData>();
		// A tick of -1 marks a skill that has no recorded tick yet; Reset puts it back to -1.
		this.activeSkillTick	= -1;
		this.ultimateSkillTick	= -1;
		this.sp					= new int[4];
	}

	public void Reset()
	{
		// Reset leaves hp, sp, hitCount, slingShotHitCount and totalDamage unchanged, and empties
		// the existing list instead of creating a new one.
		this.userOid			= 0;
		this.shootDirection.x	= 0f;
		this.shootDirection.y	= 0f;
		this.replayDataList.Clear();
		this.activeSkillTick	= -1;
		this.ultimateSkillTick	= -1;
	}

	public void Record( List<Unit> list )
	{
		// sp has four slots, so a list of five units throws IndexOutOfRangeException at i = 4.
		for( int i=0 ; i<list.Count ; ++i ) {
			this.sp[i] = list[i].SP;
		}
		// HP comes from the static Unit.UserHP, not from any unit in the list.
		this.hp = Unit.UserHP;
	}

}

[System.Serializable]
public class ReplayData
{
	//記録する前
	public int							t;
	public List<RoomJsonDataUnit>		ul = new List<RoomJsonDataUnit>();
	public List<RoomJsonDataMob>		ml = new List<RoomJsonDataMob>();

	//記録した後
	public int hp;	//ゲーム開始時からのダメージ
	public List<string> list = new List<string> ();

	public void RecordUserUnitList( List<Unit> list )
	{
		for( int i=0 ; i<list.Count ; ++i ) {
			this.ul.Add( new RoomJsonDataUnit( list[i] ) );
		}
	}

	public void RecordMobUnitList( List<Unit> list )
	{
		for( int i=0 ; i<list.Count ; ++i ) {
			this.ml.Add( new RoomJsonDataMob( list[i] ) );
		}
	}
}

[ System.Serializable ]
public class RoomJsonDataMob : RoomJsonDataUnit
{
	public int hp;

	/// <summary>
	/// Leaves every field at its default, so an instance can be built before its fields are filled
	/// in.
	/// </summary>
	public RoomJsonDataMob()
	{
	}

	public RoomJsonDataMob( Unit unit ) : base( unit )
	{
		this.hp = unit.HP;
	}
}

[ System.Serializable ]
public class RoomJsonDataMobFull : RoomJsonDataMob
{
	public List<int> currentPatternList;

	public RoomJsonDataMobFull()
	{
	}

	public RoomJsonDataMobFull( Unit unit ) : base( unit )
	{
		this.currentPatternList = unit.Mob.CurrentPaturnList;
	}

}



/////////////////////////////////
//	以下の方法で紐解く
/////////////////////////////////
[ System.Serializable ]
public class UnitToucheArrowData
{
	public int enable;			// ( 0 : not use ) ( 1 : use )
	public bool shoot;
	public Vector2Serialize direction;
}

public enum ReplayMessage
{
	MSG_CUTIN = 1,
	MSG_CAMERA_ZOOM,
	MSG_UNIT_ANIMATION,
	MSG_UNIT_ANIMATION_DIR,
	MSG_FX_KILL,
	MSG_ITEM_KILL,
}
