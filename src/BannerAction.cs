/// <summary>
/// What a banner or an achievement link does when used (see AppManager.BannerActionHandle); the
/// server sends it as a number.
/// </summary>
public enum BannerAction
{
	Notice = 1,
	Scene,
	Popup,
	Http,
	UIButton,
}
