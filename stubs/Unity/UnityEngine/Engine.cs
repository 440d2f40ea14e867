// Stand-in for the Unity engine: the player loop, scenes and life cycle. Engine itself is not a Unity
// class; it is the handle the host and the tests drive the game with.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Time moves by a fixed 1/30 s per frame, unlike Unity's measured frame time, so Now is
        /// the frame count over 30: frame 45 reads 1.5 s.
        /// </summary>
        internal const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();   // live, creation order
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static bool s_BuildingPrefab;
        internal static string s_ActiveScene = "";
        internal static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<Timer> s_Timers = new List<Timer>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<KeyCode> s_KeysNext = new HashSet<KeyCode>();
        static int s_HoldBack, s_InFlight;
        static long s_Frame, s_TimerSeq;
        static string s_PendingScene;

        public static TextWriter Out = Console.Out;
        public static bool QuitRequested;
        public static double Now { get { return s_Frame / 30.0; } }

        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Scenes.Clear();
            s_PrefabBuilders.Clear();
            s_Prefabs.Clear();
            s_ToDestroy.Clear();
            lock (s_Timers) s_Timers.Clear();
            while (s_Posted.TryDequeue(out _)) { }
            s_KeysDown.Clear();
            s_KeysNext.Clear();
            Resources.s_Placeholders.Clear();
            TouchScreenKeyboard.s_Open = null;
            s_Frame = 0;
            s_HoldBack = 0;
            Random.s_Random = new System.Random(1);
            s_PendingScene = null;
            s_ActiveScene = "";
            s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            QuitRequested = false;
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_PrefabBuilders[path] = build; }

        // The prefab's root, built on first use and kept out of every scene.
        internal static GameObject Prefab(string path)
        {
            if (!s_Prefabs.TryGetValue(path, out var root) && s_PrefabBuilders.TryGetValue(path, out var build))
            {
                bool was = s_BuildingPrefab;
                s_BuildingPrefab = true;
                try { root = build(); } finally { s_BuildingPrefab = was; }
                s_Prefabs[path] = root;
            }
            return root;
        }

        internal static bool Building { get { return s_HoldBack > 0 || s_BuildingPrefab; } }
        internal static bool HeldBack(GameObject go) { return s_HoldBack > 0 || go.m_IsPrefab; }

        // Loads now: destroys all but DontDestroyOnLoad objects, builds the scene, then wakes it.
        public static void LoadScene(string name)
        {
            foreach (var go in s_Objects.ToArray())
                if (go.transform.parent == null && !go.m_DontDestroy && !go.m_Destroyed) DestroyNow(go);
            s_ActiveScene = name;
            int first = s_Objects.Count;
            if (s_Scenes.TryGetValue(name, out var build))
            {
                s_HoldBack++;
                try { build(); } finally { s_HoldBack--; }
            }
            else Out.WriteLine("scene " + name + " is not held by this code");
            foreach (var go in s_Objects.Skip(first).ToArray())
                if (go.transform.parent == null) Wake(go);
        }

        internal static void RequestScene(string name) { s_PendingScene = name; }

        public static void RunFrame()
        {
            if (Volatile.Read(ref s_InFlight) > 0) Thread.Sleep(33);
            s_Frame++;
            s_KeysDown = s_KeysNext;
            s_KeysNext = new HashSet<KeyCode>();

            for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out var a); n--) Run(a);
            List<Timer> due;
            lock (s_Timers)
            {
                due = s_Timers.Where(t => t.m_Due <= Now + 1e-6).OrderBy(t => t.m_Due).ThenBy(t => t.m_Seq).ToList();
                s_Timers.RemoveAll(due.Contains);
            }
            foreach (var t in due) if (!t.m_Cancelled) Run(t.m_Action);

            // Start and Update run in depth-first tree order over all objects, a fixed order that
            // Unity does not promise between scripts.
            foreach (var mb in Behaviours())
                if (!mb.m_Started && mb.m_Awoken && Live(mb) && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            // No LateUpdate or FixedUpdate is ever called here, unlike Unity, which calls
            // LateUpdate after every Update.
            foreach (var mb in Behaviours())
                if (mb.m_Started && Live(mb) && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");

            ResumeCoroutines(false);
            ResumeCoroutines(true);
            s_KeysDown.Clear();

            var doomed = s_ToDestroy.ToArray();
            s_ToDestroy.Clear();
            foreach (var o in doomed)
            {
                if (o.m_Destroyed) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c) DestroyComponentNow(c);
                else o.m_Destroyed = true;
            }
            if (s_PendingScene != null)
            {
                var name = s_PendingScene;
                s_PendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Runs whole fixed frames: 1 s gives 30 frames, and 0.05 s gives 1.5, rounded up to 2. The
        /// 1e-6 offset keeps a float error just above a whole count from adding a frame.
        /// </summary>
        public static void RunSeconds(float seconds)
        {
            for (long frames = (long)Math.Ceiling(seconds * 30 - 1e-6); frames > 0; frames--) RunFrame();
        }

        public static void Post(Action a) { s_Posted.Enqueue(a); }

        public static IDisposable Schedule(double delaySeconds, Action a)
        {
            var t = new Timer { m_Due = Now + delaySeconds, m_Action = a };
            lock (s_Timers) { t.m_Seq = s_TimerSeq++; s_Timers.Add(t); }
            return t;
        }

        public static void BeginRequest() { Interlocked.Increment(ref s_InFlight); }
        public static void EndRequest() { Interlocked.Decrement(ref s_InFlight); }

        public static void Pause() { SendPause(true); }
        public static void Resume() { SendPause(false); }

        static void SendPause(bool paused)
        {
            foreach (var mb in Behaviours())
                if (Live(mb) && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
        }

        public static void PressKey(KeyCode key) { s_KeysNext.Add(key); }

        // Types the text into the open keyboard and closes it with done set.
        public static bool Type(string text)
        {
            var k = TouchScreenKeyboard.s_Open;
            if (k == null) return false;
            k.text = text;
            k.done = true;
            k.active = false;
            return true;
        }

        public static void SetReachability(NetworkReachability r) { s_Reachability = r; }

        public static List<GameObject> RootObjects()
        {
            return s_Objects.Where(go => go.transform.parent == null).ToList();
        }

        // ---- life cycle ----

        // Every object, each root followed by its children, depth first.
        public static List<GameObject> TreeOrder()
        {
            var list = new List<GameObject>();
            foreach (var go in RootObjects()) AddTree(go, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.m_Children) AddTree(child.gameObject, list);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return TreeOrder().SelectMany(go => go.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Live(Component c) { return !c.m_Destroyed && !c.gameObject.m_Destroyed; }

        /// <summary>
        /// Only Awake is called. Unity also calls OnEnable after Awake on an enabled behaviour,
        /// which this stub never does.
        /// </summary>
        internal static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Call(mb, "Awake");
        }

        // Awake for every not yet awoken component of the active objects of this tree.
        internal static void Wake(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Awoken && Live(mb) && go.activeInHierarchy) Awake(mb);
            foreach (var child in go.transform.m_Children.ToArray()) Wake(child.gameObject);
        }

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (!s_Methods.TryGetValue(key, out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
                s_Methods[key] = m;
            }
            return m;
        }

        // Calls a method by name, public or private, declared on the class or its bases; an exception
        // is logged as the engine does. A returned IEnumerator runs as a coroutine.
        internal static bool Call(MonoBehaviour target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e) target.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static void Run(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- coroutines ----

        internal static void Step(Coroutine c)
        {
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.m_Done) { Stop(c); return; }
            c.m_Wait = c.m_Routine.Current;
            c.m_Frame = s_Frame;
            if (c.m_Wait is WaitForSeconds w) c.m_WakeAt = Now + w.m_Seconds;
            else if (c.m_Wait is IEnumerator inner) c.m_Wait = c.m_Owner.StartCoroutine(inner);
        }

        internal static void Stop(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                bool ready;
                if (c.m_Wait is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (c.m_Wait is WaitForSeconds) ready = Now >= c.m_WakeAt - 1e-6;
                else if (c.m_Wait is Coroutine inner) ready = inner.m_Done;
                else ready = c.m_Frame < s_Frame;
                if (ready) Step(c);
            }
        }

        internal static void StopCoroutinesUnder(GameObject go)
        {
            foreach (var c in s_Coroutines.ToArray())
                for (var t = c.m_Owner.transform; t != null; t = t.parent)
                    if (t.gameObject == go) { Stop(c); break; }
        }

        // ---- destruction ----

        internal static void Destroy(Object o)
        {
            if (o != null) s_ToDestroy.Add(o);
        }

        /// <summary>
        /// Destroys at once without calling OnDisable or OnDestroy, which Unity calls on the
        /// behaviours it destroys.
        /// </summary>
        static void DestroyNow(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
            StopCoroutinesUnder(go);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            go.transform.Attach(null);
            s_Objects.Remove(go);
        }

        static void DestroyComponentNow(Component c)
        {
            // A Transform is silently kept, while Unity refuses to destroy a Transform and logs an
            // error.
            if (c is Transform) return;
            foreach (var co in s_Coroutines.ToArray()) if (co.m_Owner == (object)c) Stop(co);
            c.gameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        sealed class Timer : IDisposable
        {
            internal double m_Due;
            internal long m_Seq;
            internal Action m_Action;
            internal volatile bool m_Cancelled;
            public void Dispose() { m_Cancelled = true; }
        }
    }
}
