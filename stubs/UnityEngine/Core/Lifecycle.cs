// Stand-in for Unity's script message dispatch (engine host, not rebuilt): Awake/OnEnable/Start/OnDisable/OnDestroy by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // argCount 0: parameterless only; 1: one parameter preferred, else parameterless; -1: parameterless preferred, else one parameter.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var m)) return m;
                for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                {
                    var ms = t.GetMethods(Flags).Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
                    m = argCount == 1 ? ms.FirstOrDefault(x => x.GetParameters().Length == 1) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                      : argCount == 0 ? ms.FirstOrDefault(x => x.GetParameters().Length == 0)
                      : ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
                }
                cache[key] = m;
                return m;
            }
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 1 && (args == null || args.Length == 0)) args = new object[] { ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
                var r = m.Invoke(target, ps.Length == 0 ? null : args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static void Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m != null) Invoke(target, m, null);
        }

        internal static void OnAdded(Component c)
        {
            if (c.go.isTemplate) return;
            Engine.Track(c);
            Refresh(c);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's active flag and its enabled flag.
        internal static void Refresh(Component c)
        {
            if (c is Transform || c.go == null || c.go.isTemplate || c.destroyed) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c.destroyed || c.go == null) return;
                active = c.go.activeInHierarchy;
            }
            bool want = active && c.LifecycleEnabled;
            if (want && !c.enableCalled)
            {
                c.enableCalled = true;
                if (!c.started) Engine.QueueStart(c);
                Call(c, "OnEnable");
            }
            else if (!want && c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, "OnDisable");
            }
            if (!c.go.activeInHierarchy && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static List<(GameObject, bool)> Snapshot(GameObject go) =>
            go == null || go.isTemplate ? new List<(GameObject, bool)>() : go.SelfAndDescendants(true).Select(g => (g, g.activeInHierarchy)).ToList();

        internal static void ApplyActivation(List<(GameObject, bool)> before)
        {
            foreach (var (g, was) in before)
            {
                if (g.destroyed || g.activeInHierarchy == was) continue;
                foreach (var c in g.components.ToArray()) Refresh(c);
            }
        }

        // Wires freshly built (cloned or scene-built) objects into the live world: Awake/OnEnable after the whole hierarchy exists.
        internal static void Activate(GameObject root)
        {
            var all = root.SelfAndDescendants(true).ToList();
            foreach (var g in all) foreach (var c in g.components) if (!(c is Transform)) Engine.Track(c);
            foreach (var g in all) foreach (var c in g.components.ToArray()) Refresh(c);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame = -1;
        internal Action onDone;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public bool isDone => doneFrame >= 0;
        public float progress => isDone ? 1f : 0f;
        public event Action<AsyncOperation> completed;
        internal void Finish() { if (isDone) return; doneFrame = Time.frameCount; onDone?.Invoke(); completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool done;
        internal Phase phase;
        object waitOn;
        int yieldFrame;
        float resumeTime;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); Root = routine; Engine.coroutines.Add(this); }
        internal IEnumerator Root { get; }

        internal void Stop()
        {
            if (done) return;
            done = true;
            owner.coroutines.Remove(this);
            Engine.coroutines.Remove(this);
        }

        internal bool Ready(Phase p)
        {
            if (done || phase != p) return false;
            switch (waitOn)
            {
                case null: return p != Phase.Update || Time.frameCount > yieldFrame;
                case WaitForSeconds _: return Time.frameCount > yieldFrame && Time.time >= resumeTime;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case IEnumerator e: return !e.MoveNext();
                default: return Time.frameCount > yieldFrame;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                if (!Object.IsAlive(owner) || owner.go == null || !owner.go.activeInHierarchy) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); Finished(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); Finished(); return; }
                    continue;
                }
                var y = top.Current;
                waitOn = y; phase = Phase.Update; yieldFrame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: resumeTime = Time.time + w.seconds; break;
                    case WaitForEndOfFrame _: phase = Phase.EndOfFrame; waitOn = null; break;
                    case WaitForFixedUpdate _: phase = Phase.Fixed; waitOn = null; break;
                    case Coroutine c: if (c.done) continue; c.waiters.Add(this); break;
                    case AsyncOperation op: if (op.isDone) continue; break;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; break;
                    case IEnumerator e: stack.Push(e); continue;
                }
                return;
            }
        }

        void Finished()
        {
            foreach (var w in waiters.ToArray()) if (!w.done && w.waitOn == this) w.Advance();
            waiters.Clear();
        }
    }
}
