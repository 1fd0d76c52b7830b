using UnityEngine;

/// <summary>
/// A button that reports its taps with itself, through the OnClickLayerButton of Define.cs.
/// </summary>
public class GNBLayerButton : MonoBehaviour
{
	public OnClickLayerButton onClick;

	void OnClick()
	{
		if(onClick != null)
		{
			onClick(this);
		}
	}
}
