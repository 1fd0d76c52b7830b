// Stand-in for UnityEngine.LayerMask: layer names to layer numbers (Unity's built-in layers).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        // -1 for a name that is not a layer, as in Unity.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(names, layerName);
        }
    }
}
