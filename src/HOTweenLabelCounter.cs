using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Counts the label beside it from one number to another over duration seconds, shown with thousand
/// separators. Play starts again from "from"; a count still running is dropped.
/// </summary>
public class HOTweenLabelCounter : MonoBehaviour
{
	public int from;
	public int to;
	public float duration = 1f;

	int count;
	Tweener tweener;

	// Tweened by name ("Count").
	int Count
	{
		get { return count; }
		set
		{
			count = value;
			GetComponent<UILabel>().text = value.ToString("N0");
		}
	}

	public void Play()
	{
		if(tweener != null)
		{
			tweener.Kill();
		}
		Count = from;
		tweener = HOTween.To(this, duration, new TweenParms().Prop("Count", to));
	}
}
