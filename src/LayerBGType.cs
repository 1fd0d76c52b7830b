/// <summary>
/// The backdrop a layer asks the navigation for. A value is the index of its texture under the
/// navigation's bg_layer; None shows no backdrop.
/// </summary>
public enum LayerBGType
{
	None = -1,
	BG_Quest,
	BG_Novel,
}
