/*
 * Shows a stage rank icon and a count label, and replays a fade-and-scale entrance for whichever
 * of the two changed. SetStageInfo compares each argument with its stored value, so passing the
 * same rank or count leaves that part and its tween untouched. The two parts have separate
 * sequences and can animate at the same time.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIRankCount : MonoBehaviour 
{
	public UISprite spriteRank;

	public UILabel labelRankCount;
	public UIWidget labelContainer;

	[SerializeField] int rankCount;
	[SerializeField] StageRank stageRank = StageRank.S;

	Holoville.HOTween.Sequence tweenerCount;
	Holoville.HOTween.Sequence tweenerRank;

	public void SetStageInfo(StageRank rank, int count)
	{
		if(stageRank != rank)
		{
			stageRank = rank;
			spriteRank.spriteName = SpriteNameHelper.GetStageRankNameSmall(rank);
			spriteRank.MakePixelPerfect();
			// An unfinished entrance is completed before the start values are reset, so the old
			// sequence can't keep writing scale or alpha over the new one.
			if(tweenerRank != null)
			{
				tweenerRank.Complete();
				tweenerRank = null;
			}

			spriteRank.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			spriteRank.alpha = 0;
			tweenerRank = new Holoville.HOTween.Sequence();
			// Both tweens are inserted at time 0, so scale 1.5 → 0.9 and alpha 0 → 1 run together
			// over 0.3 s.
			tweenerRank.Insert(0, HOTween.To(spriteRank.gameObject.transform, 0.3f, 
				new TweenParms().Prop("localScale", new Vector3(0.9f, 0.9f, 1f)).Ease(EaseType.EaseInCubic)));
			tweenerRank.Insert(0, HOTween.To(spriteRank, 0.3f, 
				new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInCubic)));
			tweenerRank.Play();
		}

		if(rankCount != count)
		{
			rankCount = count;
			if(tweenerCount != null)
			{
				tweenerCount.Complete();
				tweenerCount = null;
			}


			labelRankCount.text = rankCount.ToString();

			// The count uses the same pattern: scale 2 → 1 and alpha 0 → 1 in parallel over 0.3 s.
			labelContainer.gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
			labelContainer.alpha = 0;

			tweenerCount = new Holoville.HOTween.Sequence();
			tweenerCount.Insert(0, HOTween.To(labelContainer.gameObject.transform, 0.3f, 
				new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInCubic)));
			tweenerCount.Insert(0, HOTween.To(labelContainer, 0.3f, 
				new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInCubic)));
			tweenerCount.Play();
		}
	}
}
