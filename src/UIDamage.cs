/*
 * Shows a damage number on a label and animates it: Play resets scale and alpha, then moves the
 * object 30 units along direction from its current position, grows it, and fades the label.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class UIDamage : MonoBehaviour
{
	public UILabel target;
	public int damage = 0;
	public Vector3 direction;

	public void SetDamage(int value)
	{
		// The label text is rewritten only when the value changes.
		if (damage != value) {
			damage = value;
			target.text = damage.ToString();
		}
	}

	public void SetDirection(Vector3 direction)
	{
		this.direction = direction;
	}

	public void Play()
	{
		transform.localScale = Vector3.one;

		target.alpha = 1.0f;

		HOTween.To (transform, 0.5f, new TweenParms ().Prop("localPosition", direction * 30, true));
		HOTween.To (transform, 0.5f, new TweenParms ().Prop("localScale", new Vector3 (1.3f, 1.3f, 1.0f)));
		HOTween.To (target, 0.3f, new TweenParms ().Prop ("alpha", 0.0f).Delay (0.2f));
	}
}
