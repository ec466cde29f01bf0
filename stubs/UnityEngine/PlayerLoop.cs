// Stand-in for Unity's player loop and object lifecycle: the host control API (UnityEngine.PlayerLoop) and the engine's scene bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static float FrameTime { get; set; } = 1f / 30;
        public static event Action AfterLateUpdate;
        public static event Action OnReset;
        public static Action SceneBuilder;

        public static void PressKey(KeyCode k) => Input.pressed.Add(k);
        public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); n > 0; n--) Step(); }

        /// <summary>
        /// Each step advances time by the fixed FrameTime, and FixedUpdate is never sent. Unity
        /// instead takes deltaTime from the real frame time and calls FixedUpdate at fixedDeltaTime
        /// intervals.
        /// </summary>
        public static void Step()
        {
            Engine.inFrame = true;
            try
            {
                Time.m_frame++;
                Time.m_unscaledDelta = FrameTime; Time.m_unscaled += FrameTime;
                Time.m_delta = FrameTime * Time.timeScale; Time.m_time += Time.m_delta;
                Input.BeginFrame();
                Engine.RunStarts();
                foreach (var b in Engine.Live()) if (b.started && b.running) Engine.Send(b, "Update");
                Coroutines.Tick(false);
                foreach (var b in Engine.Live()) if (b is Animator a && a.running) a.Advance(Time.deltaTime * a.speed);
                foreach (var b in Engine.Live()) if (b.started && b.running) Engine.Send(b, "LateUpdate");
                if (AfterLateUpdate != null)
                    foreach (Action h in AfterLateUpdate.GetInvocationList())
                        try { h(); } catch (Exception e) { Debug.LogException(e); }
                Coroutines.Tick(true);
                Engine.EndOfFrame();
            }
            finally { Engine.inFrame = false; }
        }

        public static void Reset()
        {
            foreach (var g in Engine.objects.ToArray()) if (!g.gone && g.tr.parentT == null) Engine.DestroyNow(g);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.pending.Clear(); Engine.sceneToLoad = null;
            Coroutines.all.Clear();
            Time.Reset(); Input.Reset(); Random.Reset(); Resources.cache.Clear();
            SceneManagement.SceneManager.Reset();
            OnReset?.Invoke();
        }
    }

    internal static class Engine
    {
        internal static int detached;
        internal static bool inFrame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<(Object obj, double time)> pending = new List<(Object, double)>();
        internal static int? sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static List<Behaviour> Live()
        {
            behaviours.RemoveAll(b => b.gone);
            return behaviours.FindAll(b => b.running);
        }

        // A message handler: the most derived method of that name, without parameters (or with one, for events and OnApplication* messages).
        internal static MethodInfo FindMethod(Type t, string name, bool oneArg = false)
        {
            oneArg |= name.StartsWith("OnApplication");
            if (methods.TryGetValue((t, name + oneArg), out var m)) return m;
            for (var x = t; x != null && x != typeof(Object) && m == null; x = x.BaseType)
                foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethod && mi.GetParameters().Length <= (oneArg ? 1 : 0)) { m = mi; if (mi.GetParameters().Length == 0) break; }
            return methods[(t, name + oneArg)] = m;
        }

        internal static void Send(Object target, string name, object arg = null, bool oneArg = false)
        {
            var m = FindMethod(target.GetType(), name, oneArg);
            if (m == null) return;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        internal static void SendAll(string name, object arg = null) { foreach (var b in Live()) Send(b, name, arg); }

        internal static void Added(Behaviour b)
        {
            if (!b.go.inScene) return;
            behaviours.Add(b);
            Refresh(b);
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.gone || b.go == null || !b.go.inScene) return;
            if (b.go.activeInHierarchy && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
            bool active = !b.gone && b.go.activeInHierarchy;
            bool run = active && b.m_enabled;
            if (run && !b.running) { b.running = true; Send(b, "OnEnable"); }
            else if (!run && b.running) { b.running = false; Send(b, "OnDisable"); }
            if (!active && b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void Refresh(GameObject g)
        {
            if (!g.inScene || g.gone) return;
            foreach (var c in g.comps.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var k in g.tr.kids.ToArray()) if (k.go.selfActive) Refresh(k.go);
        }

        internal static void Reparented(GameObject g) { if (g != null && g.inScene) Refresh(g); }

        internal static void Register(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
            foreach (var c in g.comps) if (c is Behaviour b) behaviours.Add(b);
            foreach (var k in g.tr.kids) Register(k.go);
        }

        internal static void Wake(ScriptableObject so) { Send(so, "Awake"); Send(so, "OnEnable"); }

        internal static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in Live())
                    if (!b.started && b.running) { b.started = true; again = true; Send(b, "Start"); }
            }
        }

        internal static void ScheduleDestroy(Object o, float t) => pending.Add((o, Time.m_time + t - 1e-6));

        internal static void EndOfFrame()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pending.FindAll(p => p.time <= Time.m_time);
                if (due.Count == 0) break;
                pending.RemoveAll(p => p.time <= Time.m_time);
                foreach (var p in due) if (Object.Alive(p.obj)) DestroyNow(p.obj);
            }
            if (sceneToLoad is int s) { sceneToLoad = null; SceneManagement.SceneManager.DoLoad(s); }
        }

        static void Walk(GameObject g, List<GameObject> into) { into.Add(g); foreach (var k in g.tr.kids) Walk(k.go, into); }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject g:
                    var all = new List<GameObject>();
                    Walk(g, all);
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is Behaviour b && b.running) { b.running = false; Send(b, "OnDisable"); }
                    foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is Behaviour b && b.awoken && !b.gone) { b.awoken = false; Send(b, "OnDestroy"); }
                    g.tr.parentT?.kids.Remove(g.tr);
                    g.tr.parentT = null;
                    foreach (var x in all)
                    {
                        foreach (var c in x.comps) { c.gone = true; if (c is MonoBehaviour mb) Coroutines.StopAll(mb); }
                        x.gone = true;
                        objects.Remove(x);
                    }
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'");
                    break;
                case Component c:
                    if (c is Behaviour b2)
                    {
                        if (b2.running) { b2.running = false; Send(b2, "OnDisable"); }
                        if (b2.awoken) Send(b2, "OnDestroy");
                        if (b2 is MonoBehaviour mb2) Coroutines.StopAll(mb2);
                    }
                    c.go?.comps.Remove(c);
                    c.gone = true;
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable"); Send(so, "OnDestroy");
                    so.gone = true;
                    break;
                default:
                    o.gone = true;
                    break;
            }
        }

        internal static void KeepOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.go;
            if (g != null) g.tr.root.go.keep = true;
        }
    }
}
