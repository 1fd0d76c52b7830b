using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Loads the game's assets by name: prefabs from Resources; art, effects, units and texts from a
/// downloaded asset bundle that holds them, else from Resources under their folder. Loaded assets
/// are kept until ClearCache.
/// </summary>
public class ResourceHelper
{
	static Dictionary<string, UObject> cache = new Dictionary<string, UObject>();

	static T Load<T>(string path, bool fromBundle) where T : UObject
	{
		UObject cached;
		if(cache.TryGetValue(path, out cached) && cached != null)
			return cached as T;

		T asset = null;
		if(fromBundle)
			asset = Singleton<AssetBundleManager>.Instance.LoadAsset<T>(System.IO.Path.GetFileName(path));
		if(asset == null)
			asset = Resources.Load<T>(path);
		if(asset != null)
			cache[path] = asset;
		return asset;
	}

	static string LoadText(string path)
	{
		TextAsset text = Load<TextAsset>(path, true);
		return text == null ? null : text.text;
	}

	#region Prefabs
	public static GameObject LoadPrefab(string path)
	{
		return Load<GameObject>(path, false);
	}

	public static void UnLoadPrefab(string path)
	{
		cache.Remove(path);
	}

	public static GameObject LoadGame(string name)
	{
		return LoadPrefab("prefabs/GameUI/" + name);
	}

	public static GameObject Instantiate(string path, string name)
	{
		GameObject go = (GameObject)UObject.Instantiate(LoadPrefab(path));
		go.name = name;
		return go;
	}

	/// <summary>
	/// A new object carrying a component of the given type (none when type is null).
	/// </summary>
	public static GameObject CreateGameObject(string name, Type type)
	{
		GameObject go = new GameObject(name);
		if(type != null)
			go.AddComponent(type);
		return go;
	}
	#endregion

	#region Bundle assets
	public static GameObject LoadFX(string name)
	{
		return Load<GameObject>("FX/" + name, true);
	}

	public static GameObject LoadEmojiObject(string name)
	{
		return Load<GameObject>("Emoji/" + name, true);
	}

	public static GameObject LoadCharacterUnit(string name)
	{
		return Load<GameObject>("Character/Unit/" + name, true);
	}

	/// <summary>
	/// Loads the unit prefab over the next frame and hands it to onLoad.
	/// </summary>
	public static void LoadCharacterUnitAsync(string name, Action<GameObject> onLoad)
	{
		Singleton<AssetBundleManager>.Instance.StartCoroutine(LoadCharacterUnitRoutine(name, onLoad));
	}

	static IEnumerator LoadCharacterUnitRoutine(string name, Action<GameObject> onLoad)
	{
		yield return null;
		onLoad(LoadCharacterUnit(name));
	}

	public static Texture LoadCharacterImage(string name)
	{
		return Load<Texture>("Character/Image/" + name, true);
	}

	public static Texture LoadCharacterIcon(string name)
	{
		return Load<Texture>("Character/Icon/" + name, true);
	}

	public static Texture LoadEmblemImage(string name)
	{
		return Load<Texture>("Emblem/" + name, true);
	}

	public static Texture LoadStageImage(string name)
	{
		return Load<Texture>("Stage/" + name, true);
	}

	public static Texture LoadCutsceneImage(string name)
	{
		return Load<Texture>("CutScene/" + name, true);
	}

	public static Texture LoadNovelImage(string name)
	{
		return Load<Texture>("Novel/Image/" + name, true);
	}

	/// <summary>
	/// The text of a novel, or null when there is none.
	/// </summary>
	public static string LoadNovelText(string name)
	{
		return LoadText("Novel/Text/" + name);
	}

	/// <summary>
	/// The JSON text of a data table (TableData/[name]), or null when there is none.
	/// </summary>
	public static string LoadJsonData(string name)
	{
		return LoadText("TableData/" + name);
	}
	#endregion

	public static void ClearCache()
	{
		cache.Clear();
		Resources.UnloadUnusedAssets();
	}
}
