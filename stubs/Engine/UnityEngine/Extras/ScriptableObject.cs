// Stand-in for UnityEngine.ScriptableObject: data objects made by CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // Unlike Unity, Awake and OnEnable are not called.
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
