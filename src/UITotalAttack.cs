/*
 * Keeps a total-attack counter label. On each Play call, it slides the panel in to x = -310, holds
 * it for 2 s, then slides it out to -520, keeping its current y.
 */
using UnityEngine;
using Holoville.HOTween;

public class UITotalAttack : MonoBehaviour 
{
	public long totalAttackCount;
	public UILabel labelCount;

	Sequence sequence;

	Sequence tween
	{
		get
		{
			if(sequence == null)
			{
				sequence = new Sequence();
				sequence.Append(HOTween.To(base.transform, 0.2f, 
					new TweenParms().Prop("localPosition", new Vector3(-310f, base.transform.localPosition.y)).Ease(EaseType.EaseOutBack)));
				sequence.AppendInterval(3);
				sequence.Append(HOTween.To(base.transform, 0.2f, 
					new TweenParms().Prop("localPosition", new Vector3(-520f, base.transform.localPosition.y)).Ease(EaseType.EaseInBack)));
			}
			return sequence;
		}
	}

	public void Play()
	{
		// Replaying mid-animation completes and kills the running sequence, so the new sequence
		// starts from the off-screen end position instead of fighting the old one.
		if(sequence != null && !sequence.isComplete)
		{
			sequence.Complete();
			sequence.Kill();
			sequence = null;
		}
		sequence = new Sequence();
		sequence.Append(HOTween.To(base.transform, 0.2f, 
			new TweenParms().Prop("localPosition", new Vector3(-310f, base.transform.localPosition.y)).Ease(EaseType.EaseOutBack)));
		sequence.AppendInterval(2);
		sequence.Append(HOTween.To(base.transform, 0.2f, 
			new TweenParms().Prop("localPosition", new Vector3(-520f, base.transform.localPosition.y)).Ease(EaseType.EaseInBack)));
		
		sequence.Play();
	}

	public void SetTotalAttackCount(long value)
	{
		// The label text is rebuilt only when the value changes.
		if(totalAttackCount != value)
		{
			totalAttackCount = value;
			labelCount.text = totalAttackCount.ToString();
		}
	}
}
