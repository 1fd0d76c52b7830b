/**
 * GameEvent.cs
 * 2017.11.18
 **/

using UnityEngine;

/// <summary>
/// 게임 내에서 발생하는 다양한 이벤트 데이터.
/// </summary>
public class GameEvent : BaseEvent
{
	/// <summary>
	/// Listeners are looked up by this exact string when an event is dispatched, so a name must
	/// match character for character.
	/// </summary>
	public const string GAME_EVENT_DEFAULT				= "GameEventDefault";
	public const string GAME_EVENT_UNIT_SLEEP			= "GameEventUnitSleep";
	public const string GAME_EVENT_UNIT_DEAD			= "GameEventUnitDead";
	public const string GAME_EVENT_SET_USER_HP			= "GameEventSetUserHP";
	public const string GAME_EVENT_SET_USER_MAX_HP		= "GameEventSetUserMaxHP";
	public const string GAME_EVENT_SET_BOSS_HP			= "GameEventSetBossHP";
	public const string GAME_EVENT_SET_BOSS_MAX_HP		= "GameEventSetBossMaxHP";
	public const string GAME_EVENT_HIT					= "GameEventHit";
	public const string GAME_EVENT_USER_HIT				= "GameEventUserHit";
	public const string GAME_EVENT_USER_HP_CHANGED_MAX	= "GameEventUserHPChangedMax";
	public const string GAME_EVENT_COLLISION_WALL		= "GameEventCollisionWall";
	public const string GAME_EVENT_TEAM_SP_UP			= "GameEventTeamSPUp";
	public const string GAME_EVENT_SP_CHANGED			= "GameEventSPChanged";
	
	/// <summary>
	/// Payload for listeners; which fields are filled depends on the sender, and only targetUnit is
	/// set by a constructor.
	/// </summary>
	public Unit targetUnit;
	public Unit otherUnit;
	public GameItemData item;
	public int teamSPValue;

	public GameEvent()
	{
		// The parameterless form names the event GAME_EVENT_DEFAULT; every payload field keeps its
		// default of null or 0.
		eventName = GAME_EVENT_DEFAULT;
	}

	/// <summary>
	/// The name goes to BaseEvent unchanged, and the payload fields stay at their defaults.
	/// </summary>
	public GameEvent(string eventName) : base(eventName)
	{
	}

	public GameEvent(string eventName, Unit unit) : base(eventName)
	{
		// Only the target is set; otherUnit, item and teamSPValue must be assigned after
		// construction if listeners need them.
		targetUnit = unit;
	}
}
