// Stand-in for Unity's lights and render/quality settings (engine host, not rebuilt): values are kept.
namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public class Flare : Object { }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, bounceIntensity = 1f, shadowStrength = 1f;
        public LightShadows shadows;
        public Flare flare;
    }

    public class LensFlare : Behaviour
    {
        public Flare flare;
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class ReflectionProbe : Behaviour { }

    // A scene loaded on its own (not additively) starts from these defaults.
    public static class RenderSettings
    {
        public static Material skybox;   // a scene's lighting has its default skybox
        public static Color fogColor, ambientSkyColor, ambientEquatorColor, ambientGroundColor;
        static RenderSettings() => Reset();
        internal static void Reset()
        {
            skybox = new Material { name = "Default-Skybox" };
            fogColor = ambientSkyColor = ambientEquatorColor = ambientGroundColor = Color.gray;
        }
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
        public static int vSyncCount = 1, antiAliasing, masterTextureLimit, shadowCascades = 4;
        public static float shadowDistance = 150f, shadowCascade2Split = 1f / 3f;
        public static Vector3 shadowCascade4Split = new Vector3(0.0667f, 0.2f, 0.467f);
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
    }
}
