using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles the game downloads from its version data, loaded and kept by name until
/// freed. The engine has no bundle server or loader here: a listed bundle counts as downloaded
/// at its version and is an engine AssetBundle, which holds no assets.
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
	Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
	Dictionary<string, int> bundleVersions = new Dictionary<string, int>();

	/// <summary>
	/// The bundle name in a bundle URL: its file name without extension or query.
	/// </summary>
	public static string GetBundleName(string url)
	{
		int query = url.IndexOf('?');
		if(query >= 0)
			url = url.Substring(0, query);
		return System.IO.Path.GetFileNameWithoutExtension(url);
	}

	/// <summary>
	/// Loads the bundle at url as assetName, unless it is loaded at this version already, then
	/// reports progress 1 and success.
	/// </summary>
	public IEnumerator Download(string assetName, string url, int version, Action<bool, string> onComplete, Action<float> onProgress)
	{
		int loadedVersion;
		if(!bundleVersions.TryGetValue(assetName, out loadedVersion) || loadedVersion != version)
		{
			yield return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = assetName;
			bundles[assetName] = bundle;
			bundleVersions[assetName] = version;
		}
		if(onProgress != null)
			onProgress(1f);
		if(onComplete != null)
			onComplete(true, null);
	}

	/// <summary>
	/// Downloads the listed bundles in order, reporting each one's index and progress; stops at
	/// the first failure.
	/// </summary>
	public IEnumerator DownloadGameResources(List<ApiResourceVersion> resourceList, Action<bool, string> onComplete, Action<int, float> onProgress)
	{
		for(int i = 0; i < resourceList.Count; ++i)
		{
			ApiResourceVersion rv = resourceList[i];
			int index = i;
			bool success = false;
			string error = null;
			yield return StartCoroutine(Download(GetBundleName(rv.url), rv.url, rv.VersionInt, (bool ok, string error_msg) =>
			{
				success = ok;
				error = error_msg;
			}, (float progress) =>
			{
				if(onProgress != null)
					onProgress(index, progress);
			}));
			if(!success)
			{
				onComplete(false, error);
				yield break;
			}
		}
		onComplete(true, null);
	}

	public AssetBundle GetAssetBundle(string assetName)
	{
		AssetBundle bundle;
		return bundles.TryGetValue(assetName, out bundle) ? bundle : null;
	}

	/// <summary>
	/// The named asset from the first loaded bundle that holds it, or null.
	/// </summary>
	public T LoadAsset<T>(string name) where T : UnityEngine.Object
	{
		foreach(AssetBundle bundle in bundles.Values)
		{
			T asset = bundle.LoadAsset<T>(name);
			if(asset != null)
				return asset;
		}
		return null;
	}

	public void FreeAsset(string assetName)
	{
		bundles.Remove(assetName);
		bundleVersions.Remove(assetName);
	}

	public void FreeAllAssets()
	{
		bundles.Clear();
		bundleVersions.Clear();
	}
}
