/// <summary>
/// How the navigation shows a layer's title: none, the large root title of a tab, or the sub
/// title with a back button.
/// </summary>
public enum GNBTitleType
{
	None,
	RootTitle,
	SubTitle,
}
