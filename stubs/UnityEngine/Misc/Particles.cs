// Stand-in for Unity's ParticleSystem (engine host, not rebuilt): settings and play state are kept; nothing is simulated.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
        public ParticleSystemRenderMode renderMode;
        public float lengthScale = 2f, velocityScale;
    }

    public class ParticleSystem : Component
    {
        bool playing, paused;
        float rate = 10f;
        bool emitting = true;
        public float startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation, startDelay, gravityModifier, playbackSpeed = 1f, duration = 5f, time;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public bool loop = true, playOnAwake = true;
        public ParticleSystemSimulationSpace simulationSpace;
        public int particleCount { get; private set; }
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing;
        public bool isEmitting => playing && emitting;
        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        void Awake() { if (playOnAwake) playing = true; }
        public void Play(bool withChildren = true) { playing = true; paused = false; foreach (var c in Children(withChildren)) c.Play(false); }
        public void Stop(bool withChildren = true) { playing = false; paused = false; foreach (var c in Children(withChildren)) c.Stop(false); }
        public void Pause(bool withChildren = true) { paused = true; foreach (var c in Children(withChildren)) c.Pause(false); }
        public void Clear(bool withChildren = true) { particleCount = 0; foreach (var c in Children(withChildren)) c.Clear(false); }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        public void Emit(int count) => particleCount = System.Math.Min(maxParticles, particleCount + System.Math.Max(0, count));
        public void Emit(EmitParams emitParams, int count) => Emit(count);
        public bool IsAlive(bool withChildren = true) => playing || particleCount > 0;
        ParticleSystem[] Children(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new ParticleSystem[0];
            return System.Array.FindAll(GetComponentsInChildren<ParticleSystem>(true), p => p != this);
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve, curveMin, curveMax;
            public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradient, gradientMin, gradientMax;
            public MinMaxGradient(Color color) : this() { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public Color color { get => colorMax; set => colorMin = colorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
            public MinMaxCurve rate { get => new MinMaxCurve(ps.rate); set => ps.rate = value.constantMax; }
            public MinMaxCurve rateOverTime { get => rate; set => rate = value; }
            public float rateOverTimeMultiplier { get => ps.rate; set => ps.rate = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constantMax; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value.constantMax; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constantMax; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public float simulationSpeed { get => ps.playbackSpeed; set => ps.playbackSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
        }

        public struct EmitParams
        {
            public Vector3 position, velocity, rotation3D, angularVelocity3D, startSize3D;
            public float startLifetime, startSize, rotation, angularVelocity;
            public Color32 startColor;
            public uint randomSeed;
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime, startLifetime, startSize, rotation;
            public Color32 startColor;
        }
    }
}
