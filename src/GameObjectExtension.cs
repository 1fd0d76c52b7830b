using UnityEngine;

/// <summary>
/// Finding a child object, or a component on it, by name or path anywhere below a GameObject.
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// The child at the given name or path, else the first descendant with that name; null if none.
	/// </summary>
	public static GameObject FindChildGameObject(this GameObject go, string name)
	{
		Transform child = FindChildTransform(go.transform, name);
		return child == null ? null : child.gameObject;
	}

	public static T FindComponentInChildren<T>(this GameObject go, string path) where T : Component
	{
		Transform child = FindChildTransform(go.transform, path);
		return child == null ? null : child.GetComponent<T>();
	}

	static Transform FindChildTransform(Transform parent, string path)
	{
		Transform found = parent.Find(path);
		return found != null ? found : FindDescendant(parent, path);
	}

	static Transform FindDescendant(Transform parent, string name)
	{
		for(int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if(child.name == name)
				return child;
			Transform found = FindDescendant(child, name);
			if(found != null)
				return found;
		}
		return null;
	}
}
