/// <summary>
/// Set of grades a skill applies to (table "sk_con_grade"): bit n-1 stands for CharacterGrade n.
/// </summary>
[System.Flags]
public enum CharacterGradeBitMask
{
	N		= 1 << 0,
	R		= 1 << 1,
	SR		= 1 << 2,
	SSR		= 1 << 3,
	SILVER	= 1 << 4,
	GOLD	= 1 << 5,
}
