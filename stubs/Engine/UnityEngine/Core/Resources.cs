// Stand-in for UnityEngine.Resources: text assets and data assets come from the real files under
// the resources folder (src/Resources); a prefab is a blank placeholder named after its path, and
// missing art a blank object.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// Without a type this loads a GameObject here; Unity returns the first asset of any type
        /// at the path.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            Object found;
            if (cache.TryGetValue(key, out found) && found != null) return found;
            found = Make(path, type);
            if (found != null) cache[key] = found;
            return found;
        }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(EngineLoop.ResourcesRoot, path));
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
            return files.Length > 0 ? files[0] : null;
        }

        static Object Make(string path, Type type)
        {
            string file = FindFile(path);
            if (type == typeof(TextAsset))
            {
                if (file == null) return null;
                TextAsset text = new TextAsset(File.ReadAllText(file));
                text.name = Path.GetFileName(path);
                return text;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                ScriptableObject data = ScriptableObject.CreateInstance(type);
                Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(file), data);
                data.name = Path.GetFileName(path);
                return data;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = file != null && file.EndsWith(".json")
                    ? PrefabFile.Build(Path.GetFileName(path), File.ReadAllText(file))
                    : new GameObject(Path.GetFileName(path), true);
                prefab.isPlaceholder = true;
                prefab.isAsset = true;
                if (type == typeof(GameObject)) return prefab;
                return type == typeof(Transform) ? prefab.transform : prefab.GetComponent(type);
            }
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract) return null;
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        /// <summary>
        /// This does nothing here; Unity unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.finished = true;
            return op;
        }
    }
}
