// Stand-in for Unity's animation (engine host, not rebuilt): parameters are kept; the state last played reports itself finished.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public float normalizedTime => 1f;
        public float length => 0f;
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
        public float weight;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> layerState = new Dictionary<int, string>();
        public float speed = 1f;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => layerState[layer < 0 ? 0 : layer] = stateName;
        // A trigger is taken at once: its name becomes the state reported as played.
        public void SetTrigger(string name) { parameters[name] = true; layerState[0] = name; }
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = layerState.TryGetValue(layerIndex, out var s) ? s : "" };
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

    // Legacy clips finish at once: nothing is ever reported as playing.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool isPlaying => false;

        public AnimationState this[string name] => State(name);
        AnimationState State(string name)
        {
            if (name == null) return null;
            if (!states.TryGetValue(name, out var s))
            {
                var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                states[name] = s = new AnimationState { name = name, clip = c };
            }
            return s;
        }
        public bool Play() => Play(clip != null ? clip.name : null);
        public bool Play(string animation) { State(animation); return animation != null; }
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public bool IsPlaying(string name) => false;
        public void Stop() { }
        public AnimationClip GetClip(string name) => State(name)?.clip;
    }
}
