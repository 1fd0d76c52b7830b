// Stand-in for UnityEngine.Object: named engine objects that compare equal to null once destroyed,
// with Instantiate, Destroy (at frame end) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        string objectName;
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Instantiate(original, null); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Instantiate(original, null);
            Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            GameObject clone = GameObjectCloner.Clone(source, parent);
            if (go != null) return clone;
            int index = source.components.IndexOf(comp);
            return clone.components[index];
        }

        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.SceneObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in EngineLoop.SceneObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    /// Copies a GameObject hierarchy with its components; references inside the copied hierarchy are
    /// pointed at their copies, as Unity's Instantiate does.
    static class GameObjectCloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component && !(pair.Value is Transform)) Remap((Component)pair.Value, map);
            }
            if (parent != null) clone.transform.SetParent(parent, false);
            EngineLoop.AddToScene(clone);
            return clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.isPlaceholder = source.isPlaceholder;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            for (int i = 1; i < source.components.Count; ++i)
            {
                Component c = source.components[i];
                Component cc = c.CloneComponent();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            for (int i = 0; i < st.childCount; ++i)
            {
                GameObject child = CopyTree(st.GetChild(i).gameObject, map);
                child.transform.SetParentRaw(ct);
            }
            return copy;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// A list item that is a plain class holding references (an event list's target): a copy
        /// pointing at the copies.
        static object RemapInside(object e, Dictionary<Object, Object> map)
        {
            if (e == null || e is string || e.GetType().IsValueType) return e;
            object copy = null;
            foreach (FieldInfo f in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Object o = f.GetValue(e) as Object;
                Object mapped;
                if ((object)o == null || !map.TryGetValue(o, out mapped)) continue;
                if (copy == null) copy = memberwiseClone.Invoke(e, null);
                f.SetValue(copy, mapped);
            }
            return copy ?? e;
        }

        /// A component's fields, or a struct's of the game's (pointed at its copies inside).
        static void Remap(object c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                // Every field is remapped here, serialized or not; Unity's Instantiate carries
                // over only serialized fields.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    Object mapped;
                    if ((object)o != null && map.TryGetValue(o, out mapped)) f.SetValue(c, mapped);
                    else if (v is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; ++i)
                        {
                            Object e = a.GetValue(i) as Object;
                            if ((object)e != null && map.TryGetValue(e, out mapped)) a.SetValue(mapped, i);
                        }
                        f.SetValue(c, a);
                    }
                    else if (v is IList && f.FieldType.IsGenericType && !(v is Array))
                    {
                        IList l = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in (IList)v) l.Add(e is Object && map.TryGetValue((Object)e, out mapped) ? mapped : RemapInside(e, map));
                        f.SetValue(c, l);
                    }
                    else if (SerializedFields.IsGameStruct(f.FieldType))
                    {
                        Remap(v, map);
                        f.SetValue(c, v);
                    }
                }
            }
        }
    }
}
