// Stand-in for Unity's animation (engine host, not rebuilt): parameters are kept; the state last played reports itself finished.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length, frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + stateName);
        public int nameHash => fullPathHash;
        public float normalizedTime => 1f;
        public float length => 0f;
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
        public bool IsTag(string tag) => false;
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
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public float speed = 1f;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorCullingMode cullingMode;
        public AnimatorUpdateMode updateMode;
        public bool isInitialized => true;
        public int layerCount => 1;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            int r = (int)h;
            lock (names) names[r] = name;
            return r;
        }
        static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => layerState[layer < 0 ? 0 : layer] = stateName;
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateNameHash, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1) => Play(stateName, layer);

        public void SetTrigger(string name) { parameters[name] = true; layerState[0] = name; }
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(string name) => parameters[name] = false;
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public bool GetBool(int id) => GetBool(NameOf(id));
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public float GetFloat(int id) => GetFloat(NameOf(id));
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public int GetInteger(int id) => GetInteger(NameOf(id));

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = layerState.TryGetValue(layerIndex, out var s) ? s : "" };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
            => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = GetCurrentAnimatorStateInfo(layerIndex).stateName }, weight = 1f } };
        public bool IsInTransition(int layerIndex) => false;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) => 1f;
        public void Rebind() { parameters.Clear(); layerState.Clear(); }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f, time, normalizedTime, weight;
        public bool enabled;
        public WrapMode wrapMode;
        public float length => clip != null ? clip.length : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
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
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) { State(animation); return animation != null; }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation);
        public AnimationState PlayQueued(string animation) => State(animation);
        public bool IsPlaying(string name) => false;
        public void Stop() { }
        public void Stop(string name) { }
        public void Sample() { }
        public AnimationClip GetClip(string name) => State(name)?.clip;
        public void AddClip(AnimationClip c, string newName) { State(newName).clip = c; }
        public int GetClipCount() => states.Count;
        public IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }
}
