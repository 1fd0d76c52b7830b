/// <summary>
/// The kinds of API data whose change AppManager.OnChangeExecute announces.
/// </summary>
public enum ApiChangeEventType
{
	UserInfo,
	NewUnitData,
	NewFriendData,
	EventData,
	PostDataList,
	AchievementList,
}
