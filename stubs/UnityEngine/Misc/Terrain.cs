// Stand-in for Unity's Terrain (engine host, not rebuilt): a flat terrain at its transform height; data values are kept.
using System.Linq;

namespace UnityEngine
{
    public class SplatPrototype
    {
        public Texture2D texture, normalMap;
    }

    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
    }

    public class Terrain : Behaviour
    {
        TerrainData data;
        public TerrainData terrainData { get => data ??= new TerrainData(); set => data = value; }

        public static Terrain activeTerrain => Object.FindObjectsOfType<Terrain>().FirstOrDefault(t => t.enabled);

        // Flat ground: the height is the terrain's own height wherever it is sampled.
        public float SampleHeight(Vector3 worldPosition) => transform.position.y;
    }
}
