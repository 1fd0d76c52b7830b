/*
 * Selection marker attached to a unit: assigning Owner parents it to the unit's body and places it
 * at the unit's centre. ShowEnemyArrowAnimation swings an arrow and a ring through three
 * directions, then hides both.
 */
using Holoville.HOTween;
using UnityEngine;

public class UnitSelector : MonoBehaviour
{
	private Unit _owner;

	public GameObject touchArrowEnemy;

	public GameObject touchCoverRingEnemy;

	public Unit Owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
			base.transform.parent = _owner.BodyTransform;
			base.transform.position = _owner.CenterPosition;
		}
	}

	/// <summary>
	/// Each object's up axis is turned to firstDirection, rotates to secondDirection over 0.3
	/// seconds, then to direction over 0.2 seconds. Both sequences last 0.5 seconds, so the single
	/// OnComplete on the ring's sequence hides both objects together.
	/// </summary>
	public void ShowEnemyArrowAnimation(Vector3 direction, Vector3 firstDirection, Vector3 secondDirection)
	{
		touchArrowEnemy.SetActive(true);
		touchCoverRingEnemy.SetActive(true);
		touchArrowEnemy.transform.rotation = Quaternion.FromToRotation(Vector3.up, firstDirection);
		Sequence sequence = new Sequence();
		sequence.Append(HOTween.To(touchArrowEnemy.transform, 0.3f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, secondDirection))));
		sequence.Append(HOTween.To(touchArrowEnemy.transform, 0.2f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, direction))));
		sequence.Play();
		touchCoverRingEnemy.transform.rotation = Quaternion.FromToRotation(Vector3.up, firstDirection);
		sequence = new Sequence();
		sequence.Append(HOTween.To(touchCoverRingEnemy.transform, 0.3f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, secondDirection))));
		sequence.Append(HOTween.To(touchCoverRingEnemy.transform, 0.2f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, direction)).OnComplete(delegate
		{
			touchArrowEnemy.SetActive(false);
			touchCoverRingEnemy.SetActive(false);
		})));
		sequence.Play();
	}
}
