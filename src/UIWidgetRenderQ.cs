using UnityEngine;

/// <summary>
/// Keeps the widgets under the object (an effect put on a widget) drawn just behind targetWidget:
/// each frame they take the depth below the target's, so they follow when the target's depth
/// changes.
/// </summary>
public class UIWidgetRenderQ : MonoBehaviour
{
	public enum Type
	{
		Back,
	}

	public UIWidget targetWidget;
	public Type type;

	void LateUpdate()
	{
		if(targetWidget == null || type != Type.Back)
		{
			return;
		}
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		for(int i = 0; i < widgets.Length; i++)
		{
			widgets[i].depth = targetWidget.depth - 1;
		}
	}
}
