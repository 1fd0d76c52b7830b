using UnityEngine;

/// <summary>
/// A button that reports its taps with itself, through the OnClickButtonTagID of Define.cs.
/// </summary>
public class UIButtonTagID : MonoBehaviour
{
	public OnClickButtonTagID onClick;

	void OnClick()
	{
		if(onClick != null)
		{
			onClick(this);
		}
	}
}
