using UnityEngine;

/// <summary>
/// One instance per type, made on first use: found in the scene or made on a new object, kept
/// across scene loads, and initialised once through Init.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	static T instance;

	public static bool IsApplicationQuitting { get; private set; }

	public static T Instance
	{
		get
		{
			if(instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if(instance == null)
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
				instance.Init();
			}
			return instance;
		}
	}

	public virtual void Init()
	{
	}

	protected virtual void OnApplicationQuit()
	{
		IsApplicationQuitting = true;
	}
}
