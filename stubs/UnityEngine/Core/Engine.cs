// Stand-in for Unity's player loop (engine host, not rebuilt): frame stepping, Start/Update/LateUpdate/FixedUpdate, timers, destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action NetworkUpdate;
        public static event Action Resetting;
        static string dataPath;
        public static string DataPath
        {
            get => dataPath ??= System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "IceFishing");
            set => dataPath = value;
        }
        public static string ResourcesPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool HasQuit { get; private set; }

        internal static bool BuildingTemplate;
        static readonly List<GameObject> live = new List<GameObject>();
        static List<Component> tracked = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        class Timer { public float at, repeat; public MonoBehaviour owner; public string method; public Action action; }
        static readonly List<Timer> timers = new List<Timer>();
        static float fixedAccum;
        static bool inFrame;

        internal static void Register(GameObject g) => live.Add(g);
        internal static IEnumerable<GameObject> LiveObjects() => live.ToArray().Where(g => !g.destroyed && g.sceneData != null && g.sceneData.loaded);
        internal static void Track(Component c) { if (!tracked.Contains(c)) tracked.Add(c); }
        internal static void QueueStart(Component c) { if (!pendingStart.Contains(c)) pendingStart.Add(c); }
        internal static void QueueDestroy(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); if (!inFrame && !(o is Component) && !(o is GameObject)) DestroyNow(o); }

        internal static void AddTimer(float delay, Action action, MonoBehaviour owner) => timers.Add(new Timer { at = Time.time + delay, repeat = -1f, action = action, owner = owner });
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) => timers.Add(new Timer { at = Time.time + delay, repeat = repeat, owner = owner, method = method });
        internal static void CancelInvoke(MonoBehaviour owner, string method) => timers.RemoveAll(t => t.owner == (object)owner && t.method != null && (method == null || t.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => timers.Any(t => t.owner == (object)owner && t.method != null && (method == null || t.method == method));

        static void Each(string message)
        {
            foreach (var c in tracked.ToArray())
                if (c.started && c.enableCalled && !c.destroyed) Lifecycle.Call(c, message);
        }

        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (var c in coroutines.ToArray()) if (c.Ready(phase)) c.Advance();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var c in batch)
                {
                    if (c.started || c.destroyed || !c.enableCalled || pendingDestroy.Contains(c) || pendingDestroy.Contains(c.gameObject)) continue;
                    c.started = true;
                    Lifecycle.Call(c, "Start");
                }
            }
        }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (Time.time < t.at || !timers.Contains(t)) continue;
                if (t.owner is object && !Object.IsAlive(t.owner)) { timers.Remove(t); continue; }
                if (t.repeat > 0f) t.at += t.repeat; else timers.Remove(t);
                if (t.action != null)
                {
                    try { t.action(); } catch (Exception ex) { Debug.LogException(ex); }
                }
                else
                {
                    var m = Lifecycle.FindMethod(t.owner.GetType(), t.method, 0);
                    if (m != null) Lifecycle.Invoke(t.owner, m, null);
                    else Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                }
            }
        }

        // One frame, in Unity's order: Start for new behaviours, FixedUpdate steps (fixed 0.02 s accumulated) with their
        // WaitForFixedUpdate coroutines, Invoke timers, Update, coroutines, the network update, Start for behaviours made
        // since, LateUpdate, WaitForEndOfFrame coroutines, end-of-frame destroys, then pending scene loads (so a loaded
        // scene's objects get Awake/OnEnable now and Start at the start of the next frame, after the old scene is gone).
        public static void Step(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.Advance(Math.Max(0f, deltaTime));
                Input.NewFrame();
                RunStarts();
                fixedAccum += Time.deltaTime;
                for (int n = 0; fixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; n++)
                {
                    fixedAccum -= Time.fixedDeltaTime;
                    if (n >= 10) { fixedAccum = 0f; break; }
                    Time.BeginFixed();
                    Each("FixedUpdate");
                    RunCoroutines(Coroutine.Phase.Fixed);
                    Time.EndFixed();
                }
                Physics.Triggers();
                RunTimers();
                Each("Update");
                RunCoroutines(Coroutine.Phase.Update);
                try { NetworkUpdate?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
                RunStarts();
                Each("LateUpdate");
                RunCoroutines(Coroutine.Phase.EndOfFrame);
                FlushDestroys();
                SceneManager.ProcessPending();
                FlushDestroys();
                tracked.RemoveAll(c => c.destroyed);
                live.RemoveAll(g => g.destroyed);
            }
            finally { inFrame = false; }
            if (Application.quitRequested && !HasQuit) DoQuit();
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.SelfAndDescendants(true).ToList();
                foreach (var x in all) foreach (var c in x.components.ToArray())
                        if (c.enableCalled && !c.destroyed) { c.enableCalled = false; Lifecycle.Call(c, "OnDisable"); }
                foreach (var x in all) foreach (var c in x.components.ToArray())
                        if (c.awoken && !c.destroyed) { c.awoken = false; Lifecycle.Call(c, "OnDestroy"); }
                g.transform.parentTf?.children.Remove(g.transform);
                g.transform.parentTf = null;
                foreach (var x in all) { foreach (var c in x.components) Kill(c); x.destroyed = true; }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c.enableCalled) { c.enableCalled = false; Lifecycle.Call(c, "OnDisable"); }
                if (c.awoken) Lifecycle.Call(c, "OnDestroy");
                c.go?.components.Remove(c);
                Kill(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb, null); }
            c.destroyed = true;
        }

        internal static void DoQuit()
        {
            HasQuit = true;
            foreach (var c in tracked.ToArray()) if (c.awoken && !c.destroyed) Lifecycle.Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Run()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            double last = 0;
            while (!HasQuit)
            {
                double now = sw.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, Time.maximumDeltaTime));
                last = now;
                if (Application.quitRequested && !HasQuit) DoQuit();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = last + 1.0 / fps - sw.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        public static void Reset()
        {
            foreach (var g in live) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            live.Clear(); tracked.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); coroutines.Clear(); timers.Clear();
            fixedAccum = 0f; HasQuit = false;
            Time.Reset(); Input.Reset(); Application.Reset(); Screen.Reset(); PlayerPrefs.Reset(); SceneManager.Reset(); Resources.Reset();
            try { Resetting?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    public static class Time
    {
        static float frameDelta, fixedStoredDelta;
        static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => frameDelta;
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            frameDelta = dt * timeScale;
            time += frameDelta;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void BeginFixed() { inFixed = true; fixedTime += fixedDeltaTime; fixedStoredDelta = frameDelta; }
        internal static void EndFixed() { inFixed = false; frameDelta = fixedStoredDelta; }
        internal static void Reset()
        {
            frameDelta = unscaledDeltaTime = time = fixedTime = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixed = false;
        }
    }
}
