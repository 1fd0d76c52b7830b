/// <summary>
/// The collection's unit book layer (Unit_UnitBook). Its prefab holds the book; no code of the
/// game reads or drives it.
/// </summary>
public class UIUnitBook : UIGNBLayer
{
}
