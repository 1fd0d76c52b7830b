/// <summary>
/// Language of the device, sent to the server as a number when the device is registered.
/// </summary>
public enum LanguageType
{
	lang_kr,
	lang_jp,
	lang_cn,
	lang_en,
}
