/*
 * Battle layout record from JSON with parallel coordinate and direction arrays for four user slots
 * and five mob slots. Callers pass 1-based numbers, and each accessor subtracts one to index the
 * arrays.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ExPosition
{
	[Newtonsoft.Json.JsonProperty ("position_id")]
	public int id;
	
	[Newtonsoft.Json.JsonProperty ("user_x")]
	public int[] userX;
	
	[Newtonsoft.Json.JsonProperty ("user_y")]
	public int[] userY;

	[Newtonsoft.Json.JsonProperty ("user_dir")]
	public int[] userDirection;
	
	[Newtonsoft.Json.JsonProperty ("mob_x")]
	public int[] mobX;
	
	[Newtonsoft.Json.JsonProperty ("mob_y")]
	public int[] mobY;
	
	[Newtonsoft.Json.JsonProperty ("mob_dir")]
	public int[] mobDirection;
	

	
	/// <summary>
	/// Gets the user position.
	/// </summary>
	/// <returns>The user position.</returns>
	/// <param name="userNumber">User number. (1 ~ 4)「0〜3ではなく、1〜4で渡して欲しい」</param>
	public Vector3 GetUserPosition(int userNumber)
	{
		// Checks the range before indexing, so userNumber 4 reads element 3 and userNumber 5
		// throws.
		if(userNumber < 1 || 4 < userNumber)
			throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 4)");
		
		return new Vector3(userX[userNumber - 1], userY[userNumber - 1], 0);
	}
	
	//モブの座標を返す。
	/// <summary>
	/// Gets the mob position.
	/// </summary>
	/// <returns>The mob position.</returns>
	/// <param name="mobNumber">Mob number. (1 ~ 5)「0〜4ではなく、1〜5で渡して欲しい」</param>
	public Vector3 GetMobPosition(int mobNumber)
	{
		if(mobNumber < 1 || 5 < mobNumber)
			throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 5)");
		
		// The two-argument Vector3 constructor leaves z at 0, matching GetUserPosition.
		return new Vector3(mobX[mobNumber - 1], mobY[mobNumber - 1]);
	}
	
	/// <summary>
	/// Gets the user direction.
	/// </summary>
	/// <returns>The user direction.</returns>
	/// <param name="userNumber">User number. (1 ~ 4)「0〜3ではなく、1〜4で渡して欲しい」</param>
	public Vector3 GetUserDirection(int userNumber)
	{
		if(userNumber < 1 || 4 < userNumber)
			throw new ArgumentOutOfRangeException("select number is out of range - select number (1 ~ 4)");
		
		// Direction codes 1 to 4 map to the four diagonal unit-step vectors. Any other code falls
		// back to the same vector as code 1, so a stored 0 gives (1, -1, 0).
		switch(userDirection[userNumber - 1]) {
		case 1: return new Vector3( 1, -1, 0);
		case 2: return new Vector3(-1, -1, 0);
		case 3: return new Vector3( 1,  1, 0);
		case 4: return new Vector3(-1,  1, 0);
		default: return new Vector3( 1, -1, 0);
		}
		
	}
	
	/// <summary>
	/// Takes a 1-based mob number like GetMobPosition and maps codes the same way as
	/// GetUserDirection.
	/// </summary>
	public Vector3 GetMobDirection(int mobNumber)
	{
		switch(mobDirection[mobNumber - 1]) {
		case 1: return new Vector3( 1, -1, 0);
		case 2: return new Vector3(-1, -1, 0);
		case 3: return new Vector3( 1,  1, 0);
		case 4: return new Vector3(-1,  1, 0);
		default: return new Vector3( 1, -1, 0);
		}
	}
}
