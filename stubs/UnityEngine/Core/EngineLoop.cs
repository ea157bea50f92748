// Stand-in for the Unity player loop (not Unity API: the player's handle on the engine). It keeps the scene
// table and the live objects, loads scenes, runs frames (messages, coroutines, Invoke, animation, OnGUI,
// destruction), clones hierarchies for Instantiate, and dispatches messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;
        const double c_Epsilon = 1e-6;

        static string s_DataFolder;
        public static Action<string> Print = Console.WriteLine;

        internal static readonly List<string> s_SceneNames = new List<string>();
        static readonly List<Action> s_SceneBuilds = new List<Action>();
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<GameObject> s_Assets = new List<GameObject>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

        internal static bool s_Building = true;
        internal static bool s_InFixedUpdate;
        static bool s_InFrame;
        internal static long s_Frame;
        internal static double s_Time;
        internal static double s_FixedTime;
        internal static int s_LoadedIndex = -1;
        static string s_LoadedName = string.Empty;
        static int s_PendingLoad = -1;
        static bool s_QuitRequested;
        static bool s_HasQuit;

        class Invocation
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public double m_Due;
            public double m_Rate;
        }

        // Player.log and the PlayerPrefs file live here (Application.dataPath/persistentDataPath too).
        public static string DataFolder
        {
            get { return s_DataFolder ?? Path.Combine(Environment.CurrentDirectory, "PlayerData"); }
            set { s_DataFolder = value; }
        }

        public static bool HasQuit
        {
            get { return s_HasQuit; }
        }

        public static string LoadedScene
        {
            get { return s_LoadedName; }
        }

        // Scene table: the index is the order of adding.
        public static void AddScene(string name, Action build)
        {
            s_SceneNames.Add(name);
            s_SceneBuilds.Add(build);
        }

        // Loads scene 0: built whole, then Awake/OnEnable on the active objects.
        public static void Start()
        {
            LoadScene(0);
        }

        // go and its hierarchy become an asset: no messages, invisible to Find*, cloned by Instantiate.
        public static void MakePrefab(GameObject go)
        {
            if (go.transform.m_Parent != null)
            {
                go.transform.m_Parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            foreach (GameObject g in go.Subtree())
            {
                g.m_IsAsset = true;
                s_Objects.Remove(g);
                if (!s_Assets.Contains(g))
                {
                    s_Assets.Add(g);
                }
            }
        }

        // What Resources.Load(path) returns; a GameObject given here becomes a prefab.
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null && !go.m_IsAsset)
            {
                MakePrefab(go);
            }
            s_Resources[path] = asset;
        }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            return s_Objects.ToArray();
        }

        // Tests: forget every object, the scene table, the clock, pending loads and PlayerPrefs in memory.
        public static void Reset()
        {
            // Forgotten objects read as destroyed (== null), so stale static references look like a fresh run.
            foreach (GameObject go in s_Objects.Concat(s_Assets))
            {
                go.m_Destroyed = true;
                go.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_SceneNames.Clear();
            s_SceneBuilds.Clear();
            s_Objects.Clear();
            s_Assets.Clear();
            s_Resources.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_Building = true;
            s_InFixedUpdate = false;
            s_InFrame = false;
            s_Frame = 0;
            s_Time = 0;
            s_FixedTime = 0;
            s_LoadedIndex = -1;
            s_LoadedName = string.Empty;
            s_PendingLoad = -1;
            s_QuitRequested = false;
            s_HasQuit = false;
            PlayerPrefs.Forget();
        }

        // One frame of 1/30 s.
        public static void Frame()
        {
            if (s_HasQuit)
            {
                return;
            }
            if (s_Building && s_LoadedIndex < 0)
            {
                // Frames without EngineLoop.Start (tests): what exists now wakes up as a scene would.
                s_Building = false;
                foreach (GameObject go in s_Objects.ToArray())
                {
                    UpdateObject(go);
                }
            }
            s_InFrame = true;
            s_Frame++;
            // Unity's Time.time follows the real clock, but time here moves a fixed 1/30 s each
            // frame, so frame 3 runs at 0.1 s whatever the wall clock says.
            s_Time = s_Frame / 30.0;

            Input.NewFrame();
            MouseEvents.Dispatch();

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Runnable(mb) && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
            while (s_FixedTime + Time.c_FixedStep <= s_Time + c_Epsilon)
            {
                s_FixedTime += Time.c_FixedStep;
                s_InFixedUpdate = true;
                RunPhase("FixedUpdate");
                s_InFixedUpdate = false;
            }
            RunPhase("Update");
            RunCoroutines(false);
            RunInvokes();
            RunPhase("LateUpdate");
            // Legacy animations advance here, after LateUpdate. Unity samples them between Update
            // and LateUpdate, which lets a LateUpdate there override the animated pose.
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Animation anim = c as Animation;
                    if (anim != null && !anim.m_Destroyed && anim.enabled && go.activeInHierarchy)
                    {
                        anim.Advance(FrameTime);
                    }
                }
            }

            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it at least twice per frame (layout and
            // repaint) and again for each input event.
            RunPhase("OnGUI");
            RunCoroutines(true);

            // Objects whose Destroy time has come are removed only now, after OnGUI and the
            // end-of-frame coroutines. Unity destroys them after the Update loop and before
            // rendering, so in Unity those later callbacks no longer find them.
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= s_Time + c_Epsilon)
                {
                    Object obj = s_DestroyQueue[i].Key;
                    s_DestroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            s_InFrame = false;
            if (s_QuitRequested)
            {
                Quit();
            }
            else if (s_PendingLoad >= 0)
            {
                int index = s_PendingLoad;
                s_PendingLoad = -1;
                LoadScene(index);
            }
        }

        // ---- scenes, quitting -------------------------------------------------------------------------

        internal static void RequestLoad(int index, string name)
        {
            if (index < 0 || index >= s_SceneBuilds.Count)
            {
                Print("Scene '" + name + "' is not built");
                return;
            }
            s_PendingLoad = index;
        }

        static void LoadScene(int index)
        {
            bool first = s_LoadedIndex < 0;
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            s_LoadedIndex = index;
            s_LoadedName = s_SceneNames[index];
            s_Building = true;
            try
            {
                s_SceneBuilds[index]();
            }
            finally
            {
                s_Building = false;
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                UpdateObject(go);
            }
            if (!first)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        Deliver(go, "OnLevelWasLoaded", index);
                    }
                }
            }
        }

        internal static void RequestQuit()
        {
            if (s_InFrame)
            {
                s_QuitRequested = true;
            }
            else
            {
                Quit();
            }
        }

        static void Quit()
        {
            if (s_HasQuit)
            {
                return;
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Deliver(go, "OnApplicationQuit", null);
                }
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            PlayerPrefs.Save();
            s_HasQuit = true;
        }

        // ---- lifecycle ---------------------------------------------------------------------------------

        static bool Live(GameObject go)
        {
            return !go.m_IsAsset && !go.m_Destroyed && !s_Building;
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return mb.m_OnEnableSent && !mb.m_Destroyed;
        }

        // MonoBehaviours on live objects, scene order.
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects)
            {
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Runnable(mb) && mb.m_Started)
                {
                    Call(mb, message);
                }
            }
        }

        // After go (and so its subtree) may have changed active state.
        internal static void Refresh(GameObject go)
        {
            foreach (GameObject g in go.Subtree())
            {
                UpdateObject(g);
            }
        }

        // Awake on first activation, OnEnable/OnDisable to match enabled && active; coroutines stop when inactive.
        static void UpdateObject(GameObject go)
        {
            if (!Live(go))
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                bool active = go.activeInHierarchy;
                if (active && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Call(mb, "Awake");
                }
                SyncEnabled(mb);
                if (!go.activeInHierarchy)
                {
                    StopCoroutines(mb, co => true);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour)
            {
                UpdateObject(c.m_GameObject);
            }
        }

        internal static void SyncEnabled(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            bool want = mb.m_Enabled && mb.m_Awoken && !mb.m_Destroyed && Live(go) && go.activeInHierarchy;
            if (want && !mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = true;
                Call(mb, "OnEnable");
            }
            else if (!want && mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Call(mb, "OnDisable");
            }
        }

        // ---- destruction -------------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if ((object)obj != null)
            {
                s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, s_Time + Math.Max(0f, delay)));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> subtree = go.Subtree();
                foreach (GameObject g in subtree)
                {
                    foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                    {
                        if (mb.m_OnEnableSent)
                        {
                            mb.m_OnEnableSent = false;
                            Call(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                    {
                        if (mb.m_Awoken && !mb.m_Destroyed)
                        {
                            Call(mb, "OnDestroy");
                        }
                    }
                }
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                }
                foreach (GameObject g in subtree)
                {
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                    s_Assets.Remove(g);
                    foreach (Component c in g.m_Components)
                    {
                        Forget(c);
                    }
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null && mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Call(mb, "OnDisable");
                }
                if (mb != null && mb.m_Awoken)
                {
                    Call(mb, "OnDestroy");
                }
                comp.m_GameObject.m_Components.Remove(comp);
                Forget(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        // ---- Invoke ------------------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            Invocation inv = new Invocation();
            inv.m_Owner = owner;
            inv.m_Method = method;
            inv.m_Due = s_Time + Math.Max(0f, time);
            inv.m_Rate = rate;
            s_Invokes.Add(inv);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(inv => inv.m_Owner == owner && (method == null || inv.m_Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(inv => inv.m_Owner == owner && (method == null || inv.m_Method == method));
        }

        static void RunInvokes()
        {
            List<Invocation> due = s_Invokes.FindAll(inv => inv.m_Due <= s_Time + c_Epsilon);
            due.Sort((a, b) => a.m_Due.CompareTo(b.m_Due));
            foreach (Invocation inv in due)
            {
                if (!s_Invokes.Contains(inv))
                {
                    continue;
                }
                if (inv.m_Rate > 0)
                {
                    inv.m_Due += inv.m_Rate;
                }
                else
                {
                    s_Invokes.Remove(inv);
                }
                if (FindMethod(inv.m_Owner.GetType(), inv.m_Method, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.m_Owner.GetType().Name + "." + inv.m_Method + " couldn't be called.");
                    continue;
                }
                Call(inv.m_Owner, inv.m_Method);
            }
        }

        // ---- coroutines --------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && which(co))
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                }
            }
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object y = co.m_Routine.Current;
                Coroutine inner = y as Coroutine;
                if (y is IEnumerator)
                {
                    inner = StartCoroutine(co.m_Owner, (IEnumerator)y, null);
                }
                if (inner != null)
                {
                    if (inner.m_Done)
                    {
                        continue;
                    }
                    co.m_Wait = Coroutine.Wait.Nested;
                    co.m_Inner = inner;
                    inner.m_Parent = co;
                }
                else if (y is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_Until = s_Time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                }
                else if (y is WWW)
                {
                    co.m_Wait = Coroutine.Wait.Web;
                    co.m_WWW = (WWW)y;
                }
                else
                {
                    co.m_Wait = Coroutine.Wait.NextFrame;
                }
                co.m_YieldFrame = s_Frame;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            Coroutine parent = co.m_Parent;
            if (parent != null && !parent.m_Done && parent.m_Inner == co)
            {
                parent.m_Inner = null;
                Step(parent);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.EndOfFrame:
                        ready = endOfFrame;
                        break;
                    case Coroutine.Wait.Seconds:
                        ready = !endOfFrame && s_Time + c_Epsilon >= co.m_Until;
                        break;
                    case Coroutine.Wait.Web:
                        ready = !endOfFrame && co.m_WWW.isDone;
                        break;
                    case Coroutine.Wait.Nested:
                        ready = false;
                        break;
                    default:
                        ready = !endOfFrame && s_Frame > co.m_YieldFrame;
                        break;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        // ---- messages ----------------------------------------------------------------------------------

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // Methods of that name (any access) declared on the type or its bases.
        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Methods[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                // "Name#n": the first (most derived) of those taking n parameters.
                string[] key = name.Split('#');
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == key[0] && !m.IsGenericMethodDefinition && (key.Length == 1 || m.GetParameters().Length == int.Parse(key[1])))
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                byName[name] = found;
            }
            return found;
        }

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            MethodInfo[] found = Methods(type, name + "#" + parameters);
            return found.Length > 0 ? found[0] : null;
        }

        // A lifecycle message (no parameters); one returning IEnumerator runs as a coroutine, as Start may.
        static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m != null)
            {
                IEnumerator routine = InvokeMethod(mb, m, null) as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(mb, routine, message);
                }
            }
        }

        // A script's exception is written to the log and the loop goes on, as in Unity.
        static object InvokeMethod(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // The method with one parameter (when a value is given, or it is the only one) or none; returns its result.
        internal static object CallMethod(MonoBehaviour mb, string name, object value)
        {
            MethodInfo one = FindMethod(mb.GetType(), name, 1);
            MethodInfo none = FindMethod(mb.GetType(), name, 0);
            if (one != null && (value != null || none == null))
            {
                return InvokeMethod(mb, one, new object[] { value });
            }
            if (none != null)
            {
                return InvokeMethod(mb, none, null);
            }
            return null;
        }

        static bool Deliver(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                if (FindMethod(mb.GetType(), name, 0) != null || FindMethod(mb.GetType(), name, 1) != null)
                {
                    received = true;
                    IEnumerator routine = CallMethod(mb, name, value) as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(mb, routine, name);
                    }
                }
            }
            return received;
        }

        // SendMessage family: every MonoBehaviour (enabled or not) on each active, live object of the list.
        internal static void SendMessage(List<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (!go.m_IsAsset && !go.m_Destroyed && go.activeInHierarchy)
                {
                    received |= Deliver(go, name, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        // The event's function on the MonoBehaviours of go, given the parameter its signature asks for.
        internal static void SendAnimationEvent(GameObject go, AnimationEvent evt)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                foreach (MethodInfo m in Methods(mb.GetType(), evt.functionName))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length > 1)
                    {
                        continue;
                    }
                    object[] args = null;
                    if (ps.Length == 1)
                    {
                        Type t = ps[0].ParameterType;
                        // A parameter of any other type gets null, so a UnityEngine.Object
                        // parameter receives nothing; Unity passes the event's
                        // objectReferenceParameter there.
                        object arg = t == typeof(float) ? evt.floatParameter : t == typeof(int) ? evt.intParameter
                                   : t == typeof(string) ? evt.stringParameter : t == typeof(AnimationEvent) ? (object)evt : null;
                        args = new object[] { arg };
                    }
                    received = true;
                    InvokeMethod(mb, m, args);
                    break;
                }
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on '" + go.name + "' has no receiver!");
            }
        }

        // ---- Instantiate -------------------------------------------------------------------------------

        sealed class ByReference : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(Object o)
            {
                return o.GetInstanceID();
            }
        }

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).m_GameObject;
            }
            if (srcRoot == null)
            {
                return original.CloneAsset();
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ByReference());
            List<GameObject> sources = srcRoot.Subtree();
            List<GameObject> clones = new List<GameObject>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            foreach (GameObject src in sources)
            {
                GameObject dst = new GameObject(src.m_Name, false);
                dst.tag = src.tag;
                dst.layer = src.layer;
                dst.m_ActiveSelf = src.m_ActiveSelf;
                map[src] = dst;
                map[src.m_Transform] = dst.m_Transform;
                clones.Add(dst);
                Transform st = src.m_Transform;
                Transform dt = dst.m_Transform;
                dt.m_LocalPosition = st.m_LocalPosition;
                dt.m_LocalRotation = st.m_LocalRotation;
                dt.m_LocalScale = st.m_LocalScale;
                if (src != srcRoot)
                {
                    dt.m_Parent = (Transform)map[st.m_Parent];
                    dt.m_Parent.m_Children.Add(dt);
                }
                foreach (Component c in src.m_Components)
                {
                    if (c is Transform)
                    {
                        continue;
                    }
                    Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.m_GameObject = dst;
                    dst.m_Components.Add(d);
                    map[c] = d;
                    pairs.Add(new KeyValuePair<Component, Component>(c, d));
                }
            }
            GameObject root = clones[0];
            root.m_Name = srcRoot.m_Name + "(Clone)";
            root.m_Transform.m_LocalPosition = placed ? position : srcRoot.m_Transform.position;
            root.m_Transform.m_LocalRotation = placed ? rotation : srcRoot.m_Transform.rotation;
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                pair.Value.OnCloned(pair.Key);
            }
            s_Objects.AddRange(clones);
            Refresh(root);
            return map[original];
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        // Scripts: public and [SerializeField] fields of serializable types. Engine components: every field
        // not marked [NonSerialized]. Object references into the cloned hierarchy point to the clones.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool script = !IsEngineType(src.GetType());
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                if (script && engine)
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    object value = f.GetValue(src);
                    object copy;
                    if (CloneValue(value, f.FieldType, map, script, 0, out copy))
                    {
                        f.SetValue(dst, copy);
                    }
                    else if (engine)
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
            if (src is Behaviour)
            {
                ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
            }
        }

        static bool FromSystem(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System"))
                {
                    return true;
                }
            }
            return false;
        }

        // Unity's serialization rules, applied as a copy; false when the type is not serializable.
        static bool CloneValue(object value, Type type, Dictionary<Object, Object> map, bool script, int depth, out object copy)
        {
            copy = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object target;
                if (value != null && map.TryGetValue((Object)value, out target))
                {
                    copy = target;
                }
                return true;
            }
            // decimal is copied here, though Unity's serializer does not handle decimal; in Unity
            // a clone's decimal field keeps whatever its constructor set.
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal))
            {
                return true;
            }
            if (type == typeof(string))
            {
                copy = value ?? (script ? string.Empty : null);
                return true;
            }
            if (depth > 7 || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            // Nesting is followed here, so an array of arrays or a List of Lists is copied.
            // Unity's serializer skips such nested collections and leaves the clone's field at its
            // constructor value.
            if ((type.IsArray && type.GetArrayRank() == 1) || isList)
            {
                Type element = isList ? type.GetGenericArguments()[0] : type.GetElementType();
                IList source = (IList)value;
                if (source == null && !script)
                {
                    return true;
                }
                int count = source == null ? 0 : source.Count;
                IList result = isList ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    object item;
                    if (!CloneValue(source[i], element, map, script, depth + 1, out item))
                    {
                        return false;
                    }
                    if (isList)
                    {
                        result.Add(item);
                    }
                    else
                    {
                        result[i] = item;
                    }
                }
                copy = result;
                return true;
            }
            // Any struct is copied here as it stands, with its reference fields shared. Unity
            // serializes only [Serializable] structs and copies their fields by its own rules, so
            // a List inside a struct ends up shared between original and clone here but not in
            // Unity.
            if (type.IsValueType)
            {
                return true;
            }
            bool serializable = (type.IsSerializable || IsEngineType(type)) && !type.IsAbstract && !type.IsInterface && !FromSystem(type);
            if (!serializable)
            {
                return false;
            }
            if (value == null && !script)
            {
                return true;
            }
            // The copy takes the value's runtime type. Unity's serializer stores a field by its
            // declared type, so in Unity a derived instance in a base-typed field comes back as
            // the base type, keeping only the base type's fields.
            Type actual = value == null ? type : value.GetType();
            if (actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return false;
            }
            object obj = Activator.CreateInstance(actual, true);
            if (value != null)
            {
                bool engine = IsEngineType(actual);
                for (Type t = actual; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                        {
                            continue;
                        }
                        object item;
                        if (CloneValue(f.GetValue(value), f.FieldType, map, script, depth + 1, out item))
                        {
                            f.SetValue(obj, item);
                        }
                        else if (engine)
                        {
                            f.SetValue(obj, f.GetValue(value));
                        }
                    }
                }
            }
            copy = obj;
            return true;
        }
    }
}
