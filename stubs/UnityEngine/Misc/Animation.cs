// Stand-in for Unity's animation (engine host, not rebuilt): parameters are kept; the state last played reports itself finished.
// An Animator with a controller (a text resource, see RuntimeAnimatorController) follows its transitions, one a frame, and
// calls the controller's StateMachineBehaviours and animation events as states are entered, updated and left.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public float normalizedTime => time;
        public float length => 0f;
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
        public float weight;
    }

    // A controller asset, loaded from a text resource of that name: "behaviours <Type> ..." names the StateMachineBehaviours
    // put on every state; each other line is a transition "<From> > <To> [when [!]<Parameter>]" (a bool or trigger; without
    // a condition it is taken once the state has played). The first state named is the default one. "event <State> <Method> ..."
    // names the animation events of the state's clip: entering the state sends each method to the Animator's object.
    public class RuntimeAnimatorController : Object
    {
        internal string[] behaviours = new string[0];
        internal List<(string from, string to, string param, bool value)> transitions = new List<(string, string, string, bool)>();
        internal List<(string state, string method)> events = new List<(string, string)>();

        internal static RuntimeAnimatorController Parse(string text, string name)
        {
            var c = new RuntimeAnimatorController { name = name };
            foreach (var raw in text.Split('\n'))
            {
                var w = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                if (w[0] == "behaviours") c.behaviours = w.Skip(1).ToArray();
                else if (w[0] == "event" && w.Length >= 3) c.events.AddRange(w.Skip(2).Select(m => (w[1], m)));
                else if (w.Length >= 3 && w[1] == ">")
                {
                    string p = w.Length >= 5 && w[3] == "when" ? w[4] : null;
                    c.transitions.Add((w[0], w[2], p?.TrimStart('!'), p == null || !p.StartsWith("!")));
                }
            }
            return c;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> layerState = new Dictionary<int, string>();
        readonly HashSet<string> triggers = new HashSet<string>();
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        List<StateMachineBehaviour> smbs;

        List<StateMachineBehaviour> Behaviours()
        {
            if (smbs == null)
            {
                smbs = new List<StateMachineBehaviour>();
                foreach (var n in runtimeAnimatorController.behaviours)
                {
                    var t = AssetList.ResolveType(n, typeof(StateMachineBehaviour));
                    if (t != null) smbs.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(t));
                }
            }
            return smbs;
        }

        // Leaves the layer's state for another one, calling the behaviours as Unity does.
        void Enter(int layer, string state)
        {
            if (runtimeAnimatorController == null) { layerState[layer] = state; return; }
            if (layerState.TryGetValue(layer, out var old))
                foreach (var b in Behaviours()) b.OnStateExit(this, new AnimatorStateInfo { stateName = old, time = 1f }, layer);
            layerState[layer] = state;
            foreach (var b in Behaviours()) b.OnStateEnter(this, new AnimatorStateInfo { stateName = state }, layer);
            foreach (var ev in runtimeAnimatorController.events) if (ev.state == state) gameObject.SendMessage(ev.method);
        }

        void Update()
        {
            var c = runtimeAnimatorController;
            if (c == null || c.transitions.Count == 0) return;
            if (!layerState.TryGetValue(0, out var state)) { Enter(0, c.transitions[0].from); return; }
            foreach (var b in Behaviours()) b.OnStateUpdate(this, new AnimatorStateInfo { stateName = state, time = 1f }, 0);
            if (layerState[0] != state) return;
            foreach (var t in c.transitions)
            {
                if (t.from != state) continue;
                if (t.param != null)
                {
                    if (!parameters.TryGetValue(t.param, out var v) || !(v is bool b) || b != t.value) continue;
                    if (triggers.Remove(t.param)) parameters[t.param] = false;
                }
                Enter(0, t.to);
                return;
            }
        }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(layer < 0 ? 0 : layer, stateName);
        // Without a controller a trigger is taken at once: its name becomes the state reported as played.
        public void SetTrigger(string name) { parameters[name] = true; if (runtimeAnimatorController == null) layerState[0] = name; else triggers.Add(name); }
        public void ResetTrigger(string name) { parameters[name] = false; triggers.Remove(name); }
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = layerState.TryGetValue(layerIndex, out var s) ? s : "", time = 1f };
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
            => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = GetCurrentAnimatorStateInfo(layerIndex).stateName }, weight = 1f } };
        public bool IsInTransition(int layerIndex) => false;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f, time;
        public float length => clip != null ? clip.length : 0f;
    }

    // Legacy clips finish at once: nothing is ever reported as playing. The clip last played, when it has events, runs on in
    // a loop at its state's speed and sends each event's message to the object as its time passes. A state takes its clip
    // from the ones the component holds (Unity's animations list; clips= in the asset list), else a blank one.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip[] clips = new AnimationClip[0];
        AnimationState current;
        public AnimationClip clip;
        public bool isPlaying => false;

        void Update()
        {
            var c = current?.clip;
            if (c == null || c.length <= 0f) return;
            float from = current.time, to = current.time += Time.deltaTime * current.speed;
            foreach (var e in c.events)
                if (Mathf.Floor((to - e.time) / c.length) > Mathf.Floor((from - e.time) / c.length)) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
        }

        public AnimationState this[string name] => State(name);
        AnimationState State(string name)
        {
            if (name == null) return null;
            if (!states.TryGetValue(name, out var s))
            {
                var c = clips.FirstOrDefault(x => x != null && x.name == name) ?? (clip != null && clip.name == name ? clip : new AnimationClip { name = name });
                states[name] = s = new AnimationState { name = name, clip = c };
            }
            return s;
        }
        public bool Play() => Play(clip != null ? clip.name : null);
        public bool Play(string animation) { current = State(animation); return animation != null; }
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public bool IsPlaying(string name) => false;
        public void Stop() { }
        public AnimationClip GetClip(string name) => State(name)?.clip;
    }
}
