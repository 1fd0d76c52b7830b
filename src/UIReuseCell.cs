using UnityEngine;

/// <summary>
/// Put by UIGridReuse on each of its cells: the index of the list item the cell shows now.
/// </summary>
public class UIReuseCell : MonoBehaviour
{
	public int Index { get; set; }
}
