/*
 * Toggles a widget between dimmed (alpha 0.2) and full (alpha 1.0) with a 0.3 s fade on each
 * click.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIElementsButton : MonoBehaviour
{
	bool clicked;
	private UIWidget    widget;
	private Tweener     tweener;
	void Awake()
	{
		widget = gameObject.GetComponent<UIWidget>();		
		clicked = false;
		tweener = null;
	}

	void OnClick()
	{
		// Any unfinished fade is completed and killed first, so two tweens never compete for
		// alpha.
		if(tweener != null && !tweener.isComplete)
		{
			tweener.Complete();			
			tweener.Kill();
		}
		
		clicked = !clicked;
		
		if(clicked)
		{
			tweener = HOTween.To(widget, 0.3f, new TweenParms().Prop("alpha", 0.2f));
		}
		else
		{
			tweener = HOTween.To(widget, 0.3f, new TweenParms().Prop("alpha", 1.0f));
		}
	}
}
