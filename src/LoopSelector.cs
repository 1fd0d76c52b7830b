/*
 * Runs a looping carousel over a list of transforms in which one item is centred and its two
 * wrapped neighbours sit to either side. All index math goes through GetLoopIndex. SetCenterIndex
 * snaps the layout through ApplyPosition. MoveNext and MovePrev animate one step with HOTween and
 * update currentIndex only when the centre tween ends, while isFinished blocks any overlapping
 * move. onFinished fires after each snap and after each completed move.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LoopSelector  {

	public delegate void CallbackVoid();

	/// <summary>
	/// Horizontal offset for an item fully off to one side; outgoing items tween to ±OutPosition
	/// and incoming ones start there before sliding to ±viewMargin.
	/// </summary>
	public const float OutPosition = 480;

	/// <summary>
	/// Index into mListLoop of the centred item; only SetCenterIndex and the completion callbacks
	/// of MoveNext and MovePrev change it.
	/// </summary>
	int currentIndex = 0;
	public float viewMargin = 190.0f;

	public CallbackVoid onFinished;

	private 
	List<Transform> mListLoop = new List<Transform>();
	/// <summary>
	/// Cleared when a move starts and set again when its centre tween completes; MoveNext and
	/// MovePrev return early while it is false.
	/// </summary>
	private bool isFinished = true;

	public 
	void AddLoopItem(Transform trans)
	{
		mListLoop.Add(trans);
	}
	
	public
	void ClearItem()
	{
		mListLoop.Clear();
	}

	public 
	int GetLoopIndex(int index)
	{
		int loopCount = mListLoop.Count;
		
		// The C# remainder keeps the sign of the dividend, so negative results are shifted up:
		// with 5 items, 7 gives 2, and -6 gives -1, which becomes 4.
		index = index%loopCount;
		
		if (index < 0)
		{
			index = loopCount + index;
		}
		return index;
	}

	public 
	void SetCenterIndex(int index)
	{
		currentIndex = GetLoopIndex(index);	

		ApplyPosition();
	}

	public 
	int GetCenterIndex()
	{
		return currentIndex;
	}

	public
	int GetCurrentIndex(int index)
	{
		// Gives the wrapped offset of an item from the centre: with 5 items and centre 3, index 1
		// gives -2, which wraps to 3.
		index = index - currentIndex;
		return GetLoopIndex(index);
	}

	public 
	int GetIndexCenterDistance(int distance)
	{
		distance = currentIndex + distance;
		return GetLoopIndex(distance);
	}

	public 
	void ApplyPosition()
	{
		// Snaps without tweening: the centre sits at the origin at full scale, its wrapped
		// neighbours sit at ±viewMargin at 0.7 scale, and all other items are hidden.
		for (int i = 0 ; i < mListLoop.Count ; i++)
		{
			if (currentIndex == i)
			{
				mListLoop[i].gameObject.SetActive(true);
				mListLoop[i].localPosition	= Vector3.zero;
				mListLoop[i].localScale		= Vector3.one;
			}
			else if (GetIndexCenterDistance(-1) == i)
			{
				mListLoop[i].gameObject.SetActive(true);
				mListLoop[i].localPosition = new Vector3(-viewMargin, 0);
				mListLoop[i].localScale		= new Vector3(0.7f, 0.7f, 1.0f);
			}
			else if (GetIndexCenterDistance(1) == i)
			{
				mListLoop[i].gameObject.SetActive(true);
				mListLoop[i].localPosition = new Vector3(viewMargin, 0);
				mListLoop[i].localScale		= new Vector3(0.7f, 0.7f, 1.0f);
			}
			else
			{
				mListLoop[i].gameObject.SetActive(false);			
			}
		}
		
		// With two items, the previous and next neighbour are the same item, and the loop above
		// puts it on the left. This block re-places it so index 0 sits left of index 1, matching
		// IsNext and IsPrev, which do not wrap for two items.
		if (mListLoop.Count == 2)
		{
			if (currentIndex == 0)
			{
				mListLoop[1].gameObject.SetActive(true);
				mListLoop[1].localPosition = new Vector3(viewMargin, 0);
				mListLoop[1].localScale		= new Vector3(0.7f, 0.7f, 1.0f);
			}
			else
			{
				mListLoop[0].gameObject.SetActive(true);
				mListLoop[0].localPosition = new Vector3(-viewMargin, 0);
				mListLoop[0].localScale		= new Vector3(0.7f, 0.7f, 1.0f);
			}
		}

		if (onFinished != null)
		{
			onFinished();
		}
	}

	public
	bool IsNext()
	{
		// With fewer than two items nothing can move; with exactly two, only centre 0 has a next
		// item.
		if (mListLoop.Count < 2) return false;
		if (mListLoop.Count < 3 && GetCenterIndex() == 1) return false;


		return true;
	}

	public 
	bool IsPrev()
	{
		if (mListLoop.Count < 2) return false;
		if (mListLoop.Count < 3 && GetCenterIndex() == 0) return false;

	
		return true;
	}

	public 
	void MoveNext()
	{
		if (!isFinished) return;
		if (!IsNext()) return;

		isFinished = false;
		float duration = 0.3f;

		int prevIndex = GetIndexCenterDistance(-1);
		int curIndex = GetIndexCenterDistance(0);
		int nextIndex = GetIndexCenterDistance(1);

		// Prev equals next only with two items; then no item leaves the view, and only the centre
		// and next tweens run.
		if (prevIndex != nextIndex)
		{
			TweenParms param = new TweenParms();

			param.Prop("localPosition", new Vector3(-OutPosition,0,0));
			param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));	

			// Runs halfway through the move, before currentIndex changes, so distance 2 from the
			// old centre is the new right neighbour. With 3 items, that is the item that just left
			// on the left, re-entering from the right.
			param.OnComplete(delegate() {
				mListLoop[prevIndex].gameObject.SetActive(false);
				
				int slideIndex = GetIndexCenterDistance(2);
				
				mListLoop[slideIndex].gameObject.SetActive(true);
				mListLoop[slideIndex].localPosition = new Vector3(OutPosition,0,0);
				
				param = new TweenParms();
				param.Prop("localPosition", new Vector3(viewMargin,0,0));
				param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));					
				
				HOTween.To(mListLoop[slideIndex], duration*0.5f, param);
			});
		
			HOTween.To(mListLoop[prevIndex], duration*0.5f, param);
		}

		{
			TweenParms param = new TweenParms();
			param.Prop("localPosition", new Vector3(-viewMargin,0,0));
			param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));					
			
			// The move commits only here, when the full-length centre tween ends, so currentIndex
			// and the unlock stay in step with the animation.
			param.OnComplete(delegate() {
				currentIndex = nextIndex;
				isFinished = true;
				if (onFinished != null)
				{
					onFinished();
				}
			});
			
			HOTween.To(mListLoop[curIndex], duration, param);
		}

		{
			TweenParms param = new TweenParms();
			param.Prop("localPosition", Vector3.zero);
			param.Prop("localScale", Vector3.one);	
			
			HOTween.To(mListLoop[nextIndex], duration, param);	
		}
	}

	public 
	void MovePrev()
	{
		if (!isFinished) return;
		if (!IsPrev()) return;
		
		isFinished = false;
		// The reverse move is shorter, 0.2 against 0.3; its off-screen legs take half of that, 0.1
		// each, so they end together with the centre tween.
		float duration = 0.2f;
		
		int prevIndex = GetIndexCenterDistance(-1);
		int curIndex = GetIndexCenterDistance(0);
		int nextIndex = GetIndexCenterDistance(1);
		
		{
			TweenParms param = new TweenParms();
			param.Prop("localPosition", Vector3.zero);
			param.Prop("localScale", Vector3.one);	
			
			HOTween.To(mListLoop[prevIndex], duration, param);	
		}
		
		{
			TweenParms param = new TweenParms();
			param.Prop("localPosition", new Vector3(viewMargin,0,0));
			param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));				
			
			param.OnComplete(delegate() {
				currentIndex = prevIndex;
				isFinished = true;
				if (onFinished != null)
				{
					onFinished();
				}

			});
			
			HOTween.To(mListLoop[curIndex], duration, param);
		}

		if (prevIndex != nextIndex)
		{
			TweenParms param = new TweenParms();

			param.Prop("localPosition", new Vector3(OutPosition,0,0));
			param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));	

			param.OnComplete(delegate() {
				mListLoop[nextIndex].gameObject.SetActive(false);
				
				// Mirrors MoveNext: distance -2 from the centre, which is not yet updated, is the
				// new left neighbour, and it enters from -OutPosition.
				int slideIndex = GetIndexCenterDistance(-2);
				mListLoop[slideIndex].gameObject.SetActive(true);
				mListLoop[slideIndex].localPosition = new Vector3(-OutPosition,0,0);

				param = new TweenParms();
				param.Prop("localPosition", new Vector3(-viewMargin,0,0));
				param.Prop("localScale", new Vector3(0.7f,0.7f,1.0f));					
				
				HOTween.To(mListLoop[slideIndex], duration*0.5f, param);
			});
			
			HOTween.To(mListLoop[nextIndex], duration*0.5f, param);
		}
	}
}
