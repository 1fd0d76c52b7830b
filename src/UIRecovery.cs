/*
 * Shows a formatted text that drifts 80 units upward while fading out over 1.5 s, then kills the
 * attached effect.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIRecovery : MonoBehaviour
{
	public UILabel target;
	public FXData targetFX;
	public string format;

	public void SetText(string text)
	{
		target.text = string.Format(format, text);
	}

	public void Play()
	{
		target.alpha = 1f;
		
		Sequence sequence = new Sequence();
		// The true flag makes the 80 an offset from the current position, not an absolute target.
		sequence.Append(HOTween.To(transform, 1.5f, new TweenParms().Prop("localPosition", new Vector3(0, 80f,0), true)));
		sequence.Insert(0, HOTween.To(target, 1.5f, new TweenParms().Prop("alpha", 0)));
		sequence.AppendCallback(()=>
		{
			targetFX.Kill();
		});
		sequence.Play();
	}
}
