using UnityEngine;

/// <summary>
/// Small UI helpers: clearing a node's children, jumping a scroll view to a child, and a point on
/// a Bezier curve.
/// </summary>
public class FGUtil
{
	/// <summary>
	/// Destroys every child of parent; they leave it at once.
	/// </summary>
	public static void DestroyChild(Transform parent)
	{
		for(int i = parent.childCount - 1; i >= 0; --i)
			NGUITools.Destroy(parent.GetChild(i).gameObject);
	}

	/// <summary>
	/// Moves the scroll view's panel at once so that target sits at the centre of its clip region.
	/// </summary>
	public static void ScrollOnCenter(UIScrollView scroll, Transform target)
	{
		UIPanel panel = scroll.GetComponent<UIPanel>();
		Transform panelTrans = panel.transform;
		Vector4 clip = panel.baseClipRegion;
		Vector3 centre = new Vector3(clip.x + panel.clipOffset.x, clip.y + panel.clipOffset.y, 0f);
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - centre;
		offset.z = 0f;
		panelTrans.localPosition -= offset;
		panel.clipOffset += new Vector2(offset.x, offset.y);
	}

	/// <summary>
	/// The point at t (0 to 1) on the Bezier curve with the given control points.
	/// </summary>
	public static Vector3 SplineBezier(float t, Vector3[] points)
	{
		Vector3[] work = (Vector3[])points.Clone();
		for(int n = work.Length - 1; n > 0; --n)
		{
			for(int i = 0; i < n; ++i)
				work[i] = Vector3.Lerp(work[i], work[i + 1], t);
		}
		return work[0];
	}
}
