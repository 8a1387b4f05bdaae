// Stand-in for Unity's Gradient and AnimationCurve (engine host, not rebuilt): keyed colour and float curves with real interpolation.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_color.Clone(); set => m_color = Sorted(value, k => k.time); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_alpha.Clone(); set => m_alpha = Sorted(value, k => k.time); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var k = (T[])(keys ?? new T[0]).Clone();
            Array.Sort(k, (p, q) => time(p).CompareTo(time(q)));
            return k;
        }

        // Index i of the last key at or before t and blend factor toward key i + 1.
        float Sample(int n, Func<int, float> time, Func<int, float> val, float t)
        {
            if (n == 0) return 1f;
            if (t <= time(0)) return val(0);
            for (int i = 0; i < n - 1; i++)
            {
                float t0 = time(i), t1 = time(i + 1);
                if (t <= t1)
                {
                    if (mode == GradientMode.Fixed) return val(i + 1);
                    float f = t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
                    return val(i) + (val(i + 1) - val(i)) * f;
                }
            }
            return val(n - 1);
        }

        public Color Evaluate(float time)
        {
            var c = m_color; var al = m_alpha;
            return new Color(
                Sample(c.Length, i => c[i].time, i => c[i].color.r, time),
                Sample(c.Length, i => c[i].time, i => c[i].color.g, time),
                Sample(c.Length, i => c[i].time, i => c[i].color.b, time),
                Sample(al.Length, i => al[i].time, i => al[i].alpha, time));
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_keys.Clone();
            set { m_keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time)); }
        }
        public int length => m_keys.Length;
        public Keyframe this[int i] => m_keys[i];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            var k = new Keyframe[m_keys.Length + 1]; m_keys.CopyTo(k, 0); k[m_keys.Length] = key; keys = k;
            return Array.IndexOf(m_keys, key);
        }

        // Cubic Hermite between neighbouring keys; constant before the first and after the last key.
        public float Evaluate(float t)
        {
            var k = m_keys;
            if (k.Length == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (t > k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float slope = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0f;
            return new AnimationCurve(new Keyframe(t0, v0, 0f, slope), new Keyframe(t1, v1, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) =>
            new AnimationCurve(new Keyframe(t0, v0, 0f, 0f), new Keyframe(t1, v1, 0f, 0f));
        public static AnimationCurve Constant(float t0, float t1, float v) => Linear(t0, v, t1, v);
    }
}
