/// <summary>
/// The transitions of a layer (UIGNBLayer.OnGNBFadeMode): fades, and slides to or from a side.
/// </summary>
public enum GNBFadeMode
{
	FadeIn,
	FadeOut,
	SlideInLeft,
	SlideInRight,
	SlideOutLeft,
	SlideOutRight,
}
