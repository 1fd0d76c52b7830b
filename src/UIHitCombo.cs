/*
 * Slides a combo counter panel in and out of view and pops its number whenever the count changes.
 * SetHitCount drives it: a change away from zero first calls Show, which slides the panel from x =
 * -480 to -320. Hide slides it back out and sets the count to zero, so the next nonzero count
 * slides it in again.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIHitCombo : MonoBehaviour
{
	public int hitCount;
	public UILabel cachedHitCountLabel;
	public UISprite cachedHitSprite;

	Tweener showTween;

	public void Show()
	{
		hitCount = 1;
		base.transform.localPosition = new Vector3(-480f, 300f);
		// Finishing an unfinished slide-in snaps the panel to its end position first, so two
		// tweens never drive localPosition at the same time.
		if((null != showTween) && (showTween.isComplete == false))
			showTween.Complete();
		showTween = HOTween.To(base.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(-320f, 300f)).Ease(EaseType.EaseOutBack));
	}

	public void Hide()
	{
		hitCount = 0;
		HOTween.To(base.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(-480f, 300f)).Ease(EaseType.EaseInBack));
	}

	public void SetHitCount(int hitCount)
	{
		if(this.hitCount != hitCount)
		{
			// Show sets hitCount to 1, and the next line overwrites that with the new value.
			if(this.hitCount == 0)
				Show();

			this.hitCount = hitCount;

			var sequence = new Sequence();
			// The scale is reset to 1 before the 1 → 2 → 1 pop, so a rapid second hit starts from
			// normal size rather than mid-pop.
			cachedHitCountLabel.transform.localScale = new Vector3(1f, 1f);

			sequence.Append(HOTween.To(cachedHitCountLabel.cachedTransform, 0.1f, 
				new TweenParms().Prop("localScale", new Vector3(2f, 2f))));
			sequence.Append(HOTween.To(cachedHitCountLabel.cachedTransform, 0.1f, 
				new TweenParms().Prop("localScale", new Vector3(1f, 1f))));
			sequence.Play();

			cachedHitCountLabel.text = hitCount.ToString();
			if(hitCount < 10)
			{
				cachedHitCountLabel.cachedTransform.localPosition = new Vector3(20f, 0f);
			}
			else if(hitCount < 100)
			{
				cachedHitCountLabel.cachedTransform.localPosition = new Vector3(20f, 0f);
			}
			else if(hitCount < 1000)
			{
				cachedHitCountLabel.cachedTransform.localPosition = new Vector3(20f, 0f);
			}
			else
			{
				cachedHitCountLabel.cachedTransform.localPosition = new Vector3(20f, 0f);
			}
		}
	}
}
