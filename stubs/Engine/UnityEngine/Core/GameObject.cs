// Stand-in for UnityEngine.GameObject: a named, activatable node holding components, with the
// placeholder rule of DESIGN.md (a blank object stands where a scene or prefab would hold one).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        /// A blank object standing for a scene's or prefab's content: missing children and
        /// components are made when asked for.
        internal bool isPlaceholder;
        /// A prefab loaded by Resources.Load: not in the scene, its components never run.
        internal bool isAsset;

        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in its
        /// tag list is assigned.
        /// </summary>
        public string tag { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            EngineLoop.AddToScene(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            tag = "Untagged";
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfValue) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            List<GameObject> tree = new List<GameObject>();
            transform.CollectTree(tree);
            List<bool> before = tree.ConvertAll(g => g.activeInHierarchy);
            activeSelfValue = value;
            EngineLoop.ActivationChanged(tree, before);
        }

        public bool CompareTag(string t) { return tag == t; }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject root in EngineLoop.Roots())
            {
                if (root.name != parts[0] || !root.activeInHierarchy) continue;
                if (parts.Length == 1) return root;
                Transform t = root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null) return t.gameObject;
            }
            // Scenes are not written: the object the scene would hold is a blank placeholder.
            GameObject made = new GameObject(parts[0]);
            made.isPlaceholder = true;
            // Where Unity's Find gives null for a path with no active match, this stub returns a
            // new root named after the first path segment, or the object the rest of the path
            // names under it.
            return parts.Length == 1 ? made : made.transform.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt != null && GetComponent(rt, false) == null) AddComponent(rt);
                }
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return GetComponent(type, true); }

        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (c.GetType().Name == type) return c;
            return null;
        }

        internal Component GetComponent(Type type, bool makeOnPlaceholder)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // On a placeholder that lacks the asked type, this stub adds and returns a new
            // component, where Unity's GetComponent gives null; lookups made with
            // makeOnPlaceholder false, as in GetComponentInParent, never add one.
            if (makeOnPlaceholder && Makes(type)) return AddComponent(type);
            return null;
        }

        /// A placeholder makes what it lacks, but no second class of one of the game's base classes
        /// beside the one it holds (no other popup on a popup): the code never builds such an object.
        bool Makes(Type type)
        {
            if (!isPlaceholder || !CanMake(type)) return false;
            for (Type b = type.BaseType; b.Assembly != typeof(GameObject).Assembly; b = b.BaseType)
                if (GetComponent(b, false) != null) return false;
            return true;
        }

        internal static bool CanMake(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            transform.CollectComponents(found, includeInactive, true);
            if (found.Count > 0) return found[0];
            // Unity returns null when nothing matches; on a placeholder this stub adds the
            // component to this object itself, not to any child.
            if (Makes(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            transform.CollectComponents(found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T), false);
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) received |= EngineLoop.CallMessage(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            List<GameObject> tree = new List<GameObject>();
            transform.CollectTree(tree);
            foreach (GameObject go in tree) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
