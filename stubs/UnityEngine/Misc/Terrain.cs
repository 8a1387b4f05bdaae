// Stand-in for Unity's Terrain (engine host, not rebuilt): a flat terrain at its transform height; data values are kept.
using System.Linq;

namespace UnityEngine
{
    public class SplatPrototype
    {
        public Texture2D texture, normalMap;
        public Vector2 tileSize = new Vector2(15f, 15f), tileOffset;
        public float metallic, smoothness;
    }

    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public int heightmapResolution = 513, alphamapResolution = 512;
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
        public int alphamapLayers => splatPrototypes.Length;
        public void RefreshPrototypes() { }
    }

    public class Terrain : Behaviour
    {
        TerrainData data;
        public TerrainData terrainData { get => data ??= new TerrainData(); set => data = value; }
        public bool drawTreesAndFoliage = true;
        public Material materialTemplate;

        public static Terrain activeTerrain => Object.FindObjectsOfType<Terrain>().FirstOrDefault(t => t.enabled);
        public static Terrain[] activeTerrains => Object.FindObjectsOfType<Terrain>().Where(t => t.enabled).ToArray();

        // Flat ground: the height is the terrain's own height wherever it is sampled.
        public float SampleHeight(Vector3 worldPosition) => transform.position.y;
        public Vector3 GetPosition() => transform.position;
        public void Flush() { }
    }
}
