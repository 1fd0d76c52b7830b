using UnityEngine;
using Candlelight;
using Newtonsoft.Json;

/// <summary>
/// A length held in game and user meters at once; the two stay consistent only while writes go
/// through MeterGame or MeterUser. The ratio maps the 6.2 game-meter width to 100 user meters, so
/// the 7.0 height becomes about 112.90323.
/// </summary>
[System.Serializable]
[JsonConverter(typeof(GameMeterDataConverter))]
public struct GameMeterData
{
	/// <summary>
	/// Width of the game in meters.
	/// </summary>
	public const float GAME_WIDTH_METER = 6.2f;

	/// <summary>
	/// Heigth of the game in meters.
	/// </summary>
	public const float GAME_HEIGTH_METER = 7.0f;

	/// <summary>
	/// Width of the user's screen in meters.
	/// </summary>
	public const float USER_WIDTH_METER = 100.0f;

	/// <summary>
	/// Height of the user's screen in meters. 
	/// This ensures that we can maintain a 1:1.129 ratio on all screen sizes.
	/// </summary>
	public const float USER_HEIGHT_METER = 112.90323f;

	/// <summary>
	/// Multiply a value in user meters by this number to get its equivalent in meters in game space.
	/// </summary>
	public const float GAME_METER_PER_USER_METER = 0.062f;

	/// <summary>
	/// Multiply a value in game meters by this number to get its equivalent in meters in user space.
	/// </summary>
	public const float USER_METER_PER_GAME_METER = 16.129032f;

	/// <summary>
	/// Accessor for the amount of meters via the game meter system.
	/// </summary>
	[UnityEngine.SerializeField]
	[PropertyBackingField("MeterGame")]
	private float meterGame;
	public float MeterGame {
		get {
			return this.meterGame;
		} set {
			this.meterGame = value;
			// Recompute the user value on every write so both units describe the same length, e.g.
			// 3.1 game meters gives 50 user meters.
			this.meterUser = GameMeterToUserMeter (this.meterGame);
		}
	}
	
	/// <summary>
	/// Accessor for the amount of meters using the user's meter system.
	/// </summary>
	[UnityEngine.SerializeField]
	[PropertyBackingField("MeterUser")]
	private float meterUser;
	public float MeterUser {
		get {
			return this.meterUser;
		} set {
			this.meterUser = value;
			// 50 user meters gives 50 * 0.062 = 3.1 game meters. Float rounding means a round trip
			// may not return the exact input.
			this.meterGame = UserMeterToGameMeter (this.meterUser);
		}
	}
	
	/// <summary>
	/// Converts input from the user meter system to the game meter system
	/// </summary>
	/// <returns>The user meter to game meter.</returns>
	/// <param name="userMeter">The number of meters in user space.</param>
	public static float UserMeterToGameMeter(float userMeter) {
		return userMeter * GAME_METER_PER_USER_METER;
	}

	/// <summary>
	/// Converts input from the game meter system to the user's meter system.
	/// </summary>
	/// <returns>The game meter to user meter.</returns>
	/// <param name="gameMeter">The number of meters in game space.</param>
	public static float GameMeterToUserMeter(float gameMeter) {
		return gameMeter * USER_METER_PER_GAME_METER;
	}

	/// <summary>
	/// Define the '+' operator for GameMeterDatas.
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	public static GameMeterData operator +(GameMeterData lhs, GameMeterData rhs) {
		// Sums game meters and assigns through the property so the user value is recomputed rather
		// than added separately.
		return new GameMeterData() { 
			MeterGame = lhs.meterGame + rhs.meterGame 
		};
	}

	
	/// <summary>
	/// Define the '-' operator for GameMeterDatas.
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	public static GameMeterData operator -(GameMeterData lhs, GameMeterData rhs) {
		return new GameMeterData() { 
			MeterGame = lhs.meterGame - rhs.meterGame 
		};
	}

	/// <summary>
	/// Define the '*' operator for GameMeterDatas
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	public static GameMeterData operator *(GameMeterData lhs, GameMeterData rhs) {
		return new GameMeterData() { 
			MeterGame = lhs.meterGame * rhs.meterGame 
		};
	}

	/// <summary>
	/// Define the '*' operator for GameMeterDatas
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	public static GameMeterData operator *(GameMeterData lhs, float rhs) {
		return new GameMeterData() { 
			MeterGame = lhs.meterGame * rhs 
		};
	}

	/// <summary>
	/// Define the '*' operator for GameMeterDatas
	/// </summary>
	/// <param name="lhs"></param>
	/// <param name="rhs"></param>
	public static GameMeterData operator *(float lhs, GameMeterData rhs) {
		return new GameMeterData() { 
			MeterGame = lhs * rhs.meterGame 
		};
	}

}
