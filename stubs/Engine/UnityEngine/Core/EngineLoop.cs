// Stand-in for the Unity player loop: runs frames at a fixed step (FixedUpdate, Start, Update,
// coroutines, Invoke, LateUpdate, end of frame, destroys, scene loads) and holds the scene table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// Seconds of game time one frame advances.
        public static float FrameStep = 1f / 30f;
        /// Scene name to the type of the scene's root component; the player fills it.
        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>();
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataRoot;
        public static bool QuitRequested;
        /// Errors and exceptions logged while running, for the player and the tests to see.
        public static readonly List<string> Errors = new List<string>();
        public static Action<LogType, string> LogHandler;
        /// HTTP requests in flight (WWW): each frame waits for them, so a request ends within a frame.
        public static readonly List<Task> PendingRequests = new List<Task>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static float fixedAccumulator;
        internal static string loadedScene = "";

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        /// Clears every object, timer and setting of a previous run (used between tests).
        public static void Reset()
        {
            // OnDestroy may make new objects (a singleton asked for again): destroy until none is left.
            while (objects.Exists(go => !go.destroyed))
                foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); PendingRequests.Clear(); Errors.Clear();
            pendingScene = null; pendingOperation = null; loadedScene = ""; QuitRequested = false;
            fixedAccumulator = 0f;
            Time.Reset();
            Input.ResetInputAxes();
            Resources.ClearCache();
        }

        // ---------------------------------------------------------------- frames

        public static void Step()
        {
            WaitForRequests();
            Time.BeginFrame(FrameStep);

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Time.inFixedStep = false;
                ResumeCoroutines(typeof(WaitForFixedUpdate));
            }

            RunPendingStarts();
            CallAll("Update");
            ResumeCoroutines(null);
            RunInvokes();
            RunPendingStarts();
            CallAll("LateUpdate");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            EndOfFrame();
        }

        /// Runs frames until the given game seconds have passed.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 0.0001));
            for (int i = 0; i < frames && !QuitRequested; ++i) Step();
        }

        /// Runs frames until the condition holds; false if it did not within the given game seconds.
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return false;
                Step();
            }
            return true;
        }

        static void WaitForRequests()
        {
            if (PendingRequests.Count == 0) return;
            Task[] tasks = PendingRequests.ToArray();
            // WWW in Unity finishes over later frames, but here each frame blocks up to 30 seconds
            // for pending requests, so a request usually ends before that frame's scripts run; one
            // still running after the wait stays in the list for the next frame.
            try { Task.WaitAll(tasks, 30000); } catch (AggregateException) { }
            PendingRequests.RemoveAll(t => t.IsCompleted);
        }

        static void CallAll(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.started || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                Call(b, message);
            }
        }

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                Behaviour[] list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Behaviour b in list)
                {
                    if (b.destroyed || b.started) continue;
                    if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void EndOfFrame()
        {
            // Destroys fall due only here, after LateUpdate and the WaitForEndOfFrame coroutines,
            // so those still see objects that Destroy was called on this frame; Unity removes them
            // before rendering, which comes ahead of end of frame.
            for (int i = 0; i < destroyQueue.Count; ++i)
            {
                if (destroyQueue[i].Value > Time.time) continue;
                Object o = destroyQueue[i].Key;
                destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            if (pendingScene != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
            {
                string scene = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadScene(scene);
                if (op != null) op.finished = true;
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation RequestScene(string name, bool async)
        {
            pendingScene = name;
            pendingOperation = async ? new AsyncOperation() : null;
            return pendingOperation;
        }

        /// Swaps scenes now: objects not kept by DontDestroyOnLoad go, and the scene's root object
        /// is made with its root component from the scene table.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            loadedScene = name;
            Time.levelLoadTime = Time.time;
            // What the scene holds, where a job needs it: Resources/scenes/<name>.json,
            // { "roots": { "<name>": <prefab node, as in PrefabFile> } }; a root named after the scene
            // is the scene's root, with its children (the root component's inspector slots) and, where
            // its buttons call it, the root component itself.
            GameObject root = null;
            string content = System.IO.Path.Combine(ResourcesRoot, "scenes", name + ".json");
            if (System.IO.File.Exists(content))
            {
                foreach (Newtonsoft.Json.Linq.JProperty r in Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(content))["roots"])
                {
                    GameObject made = (GameObject)Object.Instantiate(PrefabFile.Build(r.Name, r.Value.ToString()));
                    made.name = r.Name;
                    if (r.Name == name) root = made;
                }
            }
            // Unity's LoadLevel with a name not in the build leaves the current scene alone; here
            // the old scene is already cleared and renamed, a bare placeholder root is made, and a
            // name missing from the scene table only gives a warning.
            if (root == null)
            {
                root = new GameObject(name);
                root.isPlaceholder = true;
            }
            Type rootType;
            if (!Scenes.TryGetValue(name, out rootType) || rootType == null) Debug.LogWarning("Scene '" + name + "' has no root component in the scene table.");
            else if (root.GetComponent(rootType, false) == null) root.AddComponent(rootType);
        }

        // ---------------------------------------------------------------- objects

        /// Every live object of the scene, in the order made.
        public static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        /// Ends the run as the player does on quit: OnApplicationQuit on every behaviour.
        public static void Quit()
        {
            CallAll("OnApplicationQuit");
            QuitRequested = true;
        }

        internal static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) yield return go;
        }

        internal static IEnumerable<Object> SceneObjects(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        /// Puts a new object tree into the scene and wakes its components.
        internal static void AddToScene(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            root.transform.CollectTree(tree);
            foreach (GameObject go in tree) if (!go.isAsset && !objects.Contains(go)) objects.Add(go);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray()) if (!c.awakened && go.activeInHierarchy) Wake(c);
        }

        internal static void ComponentAdded(Component c)
        {
            SerializedFields.Fill(c);
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            c.awakened = true;
            Behaviour b = c as Behaviour;
            if (b != null) behaviours.Add(b);
            Call(c, "Awake");
            if (b != null && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
            if (b != null) pendingStart.Add(b);
        }

        /// A behaviour switched on or off: OnEnable (and, if it never started, Start before its first
        /// Update) or OnDisable.
        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            Call(b, enabled ? "OnEnable" : "OnDisable");
            if (enabled && !b.started) pendingStart.Add(b);
        }

        internal static void ActivationChanged(List<GameObject> tree, List<bool> before)
        {
            for (int i = 0; i < tree.Count; ++i)
            {
                GameObject go = tree[i];
                if (go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    Behaviour b = c as Behaviour;
                    if (now)
                    {
                        if (!c.awakened) Wake(c);
                        else if (b != null && b.enabled) EnabledChanged(b, true);
                    }
                    else if (c.awakened)
                    {
                        if (b != null && b.enabled) EnabledChanged(b, false);
                        if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            GameObject g = o as GameObject;
            if (g == null)
            {
                Component c = o as Component;
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c == null || c is Transform) { if (c == null) o.destroyed = true; else DestroyNow(c.gameObject); return; }
                bool active = c.gameObject.activeInHierarchy;
                Retire(c, active);
                c.gameObject.components.Remove(c);
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            g.transform.CollectTree(tree);
            List<bool> active2 = tree.ConvertAll(x => x.activeInHierarchy);
            for (int i = 0; i < tree.Count; ++i)
                foreach (Component c in tree[i].components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awakened && b.enabled && active2[i] && !b.destroyed) Call(b, "OnDisable");
                }
            for (int i = 0; i < tree.Count; ++i)
            {
                foreach (Component c in tree[i].components.ToArray()) Retire(c, false);
                tree[i].destroyed = true;
                objects.Remove(tree[i]);
            }
            g.transform.SetParentRaw(null);
        }

        static void Retire(Component c, bool callDisable)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (callDisable && b != null && b.awakened && b.enabled) Call(b, "OnDisable");
            if (c.awakened) Call(c, "OnDestroy");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
                }
            }
            methodCache[key] = found;
            return found;
        }

        /// Calls a message method (Awake, Update, ...) if the component has one.
        internal static void Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m == null) return;
            Invoke(c, m, null);
        }

        /// SendMessage: calls the named method with no argument or with the value; true if found.
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(mb, m, new[] { value });
                return true;
            }
            m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            Invoke(mb, m, null);
            return true;
        }

        static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(c, args);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = c as MonoBehaviour;
                if (routine != null && mb != null && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, m.Name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.root = routine;
            co.methodName = methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner && !c.done && match(c)) c.done = true;
        }

        static void ResumeCoroutines(Type phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }

        static bool Ready(Coroutine co, Type phase)
        {
            object w = co.waitFor;
            // A WaitForFixedUpdate resumes only in a later frame's fixed step, so at most once a
            // frame even when a frame runs several fixed steps; in Unity it resumes after the next
            // fixed step, which may fall in the same frame.
            if (phase != null) return w != null && w.GetType() == phase && (phase == typeof(WaitForEndOfFrame) || co.waitFrame < Time.frameCount);
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (co.waitFrame >= Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            PropertyInfo done = w.GetType().GetProperty("isDone");
            return done == null || (bool)done.GetValue(w);
        }

        /// Runs the coroutine until its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner; e.method = method; e.due = Time.time + time; e.repeat = repeat;
            invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(e => e.owner == (object)owner && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.due > Time.time || !invokes.Contains(e)) continue;
                if (e.repeat > 0f) e.due += e.repeat; else invokes.Remove(e);
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                Call(e.owner, e.method);
            }
        }

        // ---------------------------------------------------------------- log

        internal static void Log(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
            if (LogHandler != null) LogHandler(type, message);
        }
    }
}
