using System.Collections.Generic;

/// <summary>
/// Extension methods on lists.
/// </summary>
public static class ListExtension
{
	/// <summary>
	/// Shuffles the list in place (Fisher-Yates with UnityEngine.Random).
	/// </summary>
	public static void SortRandom<T>(this List<T> list)
	{
		for(int i = list.Count - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
