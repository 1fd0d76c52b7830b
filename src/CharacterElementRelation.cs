/// <summary>
/// How an attacker's element stands to a defender's (GameUtil.GetPropertyRelation).
/// </summary>
public enum CharacterElementRelation
{
	PropertyRelationDraw,
	PropertyRelationWin,
	PropertyRelationLose,
}
