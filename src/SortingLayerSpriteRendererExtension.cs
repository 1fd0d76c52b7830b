using UnityEngine;

/// <summary>
/// Shifts the sorting order of every SpriteRenderer below this object by an offset, on top of
/// the order each had at first use, so one entity draws above or below another as a whole.
/// </summary>
public class SortingLayerSpriteRendererExtension : MonoBehaviour
{
	SpriteRenderer[] renderers;
	int[] baseOrders;

	public void SetOffset(int offset)
	{
		if(renderers == null)
		{
			renderers = GetComponentsInChildren<SpriteRenderer>(true);
			baseOrders = new int[renderers.Length];
			for(int i = 0; i < renderers.Length; ++i)
				baseOrders[i] = renderers[i].sortingOrder;
		}
		for(int i = 0; i < renderers.Length; ++i)
			renderers[i].sortingOrder = baseOrders[i] + offset;
	}
}
