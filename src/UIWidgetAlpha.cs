using UnityEngine;

/// <summary>
/// One alpha for everything drawn under the object (its widgets and renderers, inactive ones too),
/// so an overlay or effect made of several parts fades as one, e.g. by a tween of "alpha".
/// </summary>
public class UIWidgetAlpha : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			for(int i = 0; i < widgets.Length; i++)
			{
				widgets[i].alpha = value;
			}
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			for(int i = 0; i < renderers.Length; i++)
			{
				Color color = renderers[i].material.color;
				color.a = value;
				renderers[i].material.color = color;
			}
		}
	}
}
