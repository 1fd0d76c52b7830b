using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weighted draw: each item is drawn with its probability in percent; what is left of 100 draws
/// nothing (the default of T).
/// </summary>
public class RandomSelect<T>
{
	private List<float> probList = new List<float>();
	private List<T> itemList = new List<T>();

	public void Add(float prob, T item)
	{
		probList.Add(prob);
		itemList.Add(item);
	}

	public T GetItem()
	{
		float roll = Random.Range(0f, 100f);
		for (int i = 0; i < itemList.Count; i++)
		{
			roll -= probList[i];
			if (roll < 0f)
			{
				return itemList[i];
			}
		}
		return default(T);
	}
}
