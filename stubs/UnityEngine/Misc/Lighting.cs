// Stand-in for Unity's lights and render/quality settings (engine host, not rebuilt): values are kept.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum ShadowQuality { Disable, HardOnly, All }

    public class Flare : Object { }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, bounceIntensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f, shadowBias = 0.05f, cookieSize = 10f;
        public LightShadows shadows;
        public Flare flare;
        public Texture cookie;
        public int cullingMask = -1;
    }

    public class LensFlare : Behaviour
    {
        public Flare flare;
        public float brightness = 1f, fadeSpeed = 3f;
        public Color color = Color.white;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode;
        public float intensity = 1f;
        public int RenderProbe() => 0;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Light sun;
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f, ambientIntensity = 1f, reflectionIntensity = 1f;
        public static AmbientMode ambientMode;
        public static Color ambientLight = Color.gray, ambientSkyColor = Color.gray, ambientEquatorColor = Color.gray, ambientGroundColor = Color.gray;
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
        public static int vSyncCount = 1, antiAliasing, masterTextureLimit, shadowCascades = 4, pixelLightCount = 4, maxQueuedFrames = 2;
        public static float shadowDistance = 150f, shadowCascade2Split = 1f / 3f, lodBias = 1f;
        public static Vector3 shadowCascade4Split = new Vector3(0.0667f, 0.2f, 0.467f);
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
        public static ShadowQuality shadows = ShadowQuality.All;
        public static bool softParticles, realtimeReflectionProbes = true;
    }
}
