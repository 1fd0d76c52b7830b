// Stand-in for UnityEngine.AssetBundle and Caching: an empty cache, as on a fresh install; bundles hold no assets.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public string[] GetAllAssetNames() { return new string[0]; }

        public T LoadAsset<T>(string name) where T : Object { return null; }
    }

    public static class Caching
    {
        public static long maximumAvailableDiskSpace { get; set; }

        public static bool IsVersionCached(string url, int version) { return false; }

        // Marks a cached bundle as used; false when it is not cached, which here is always.
        public static bool MarkAsUsed(string url, int version) { return false; }
    }
}
