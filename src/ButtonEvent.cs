/// <summary>
/// Names of the UI buttons that achievements watch; AppManager.OnEventButtonUI gets them as text.
/// </summary>
public enum ButtonEvent
{
	HELP,
	MINI_NOVEL,
	MENU_DATABACKUP,
}
