using UnityEngine;

/// <summary>
/// Battle settings asset (Resources/GameSettings): skill points won by actions and the grid that
/// game items spawn on.
/// </summary>
public class GameSettings : ScriptableObject
{
	[System.Serializable]
	public class SkillPointSettings
	{
		/// <summary>
		/// Skill points an attacker gains for each enemy it kills.
		/// </summary>
		public int EnemyKill;
	}

	[System.Serializable]
	public class GameItemSpawnSettings
	{
		public int rows;
		public int columns;
	}

	public SkillPointSettings skillPointSettings;
	public GameItemSpawnSettings gameItemSpawnSettings;
}
