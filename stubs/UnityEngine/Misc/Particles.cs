// Stand-in for Unity's ParticleSystem (engine host, not rebuilt): settings and play state are kept; nothing is simulated.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        bool playing, emitting = true;
        float rate = 10f;
        public float startLifetime = 5f, startSpeed = 5f;
        public int maxParticles = 1000;
        public bool playOnAwake = true;
        public int particleCount { get; private set; }
        public bool isPlaying => playing;
        public EmissionModule emission => new EmissionModule(this);

        void Awake() { if (playOnAwake) playing = true; }
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear() => particleCount = 0;
        public void Emit(EmitParams emitParams, int count) => particleCount = System.Math.Min(maxParticles, particleCount + System.Math.Max(0, count));

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
        }

        // A view on its system, as in Unity: setting a copy's values changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
            public MinMaxCurve rate { get => new MinMaxCurve(ps.rate); set => ps.rate = value.constantMax; }
        }

        public struct EmitParams
        {
            public Vector3 position, rotation3D;
            public float startLifetime;
            public Color32 startColor;
        }
    }
}
