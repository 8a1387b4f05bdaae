/*
 * Draws footprints as quads in one shared dynamic mesh that works as a ring buffer. Awake keeps a
 * single instance and builds every quad up front. The static Draw filters points by water depth
 * and passes the rest to DrawImage. DrawImage turns a texture-shaped rectangle toward the walking
 * direction, lifts it onto the terrain and overwrites the next slot.
 */
using UnityEngine;

public class FootprintGenerator : MonoBehaviour
{
    public float scale;
    public bool showPrintsOnIce;
    public float heightOffset;

    public int totalFootPrints = 500;

    private MeshRenderer meshRenderer;
    private MeshFilter filter;
    private Mesh mesh;
    private Terrain terrain;
    private Vector3[] vertices;
    private Vector3 printScale;

    private static FootprintGenerator instance;
    float f; //to store the final angle
    int printCounter; //to keep track of amount of footprints;
    Vector3 footprintDirection;

    Vector3[] corners;

    protected virtual void Awake()
    {
        // A second generator destroys its own GameObject, so only the first one builds a mesh and
        // receives Draw calls.
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
            InitMesh();
        }
    }

    protected void InitMesh()
    {
        terrain = Terrain.activeTerrain;
        meshRenderer = GetComponent<MeshRenderer>();
        Texture2D texture = (Texture2D)meshRenderer.material.mainTexture;
        // These are half-extents: the texture's aspect as a unit vector times scale, so a 256x128
        // texture gives about (0.894, 0, 0.447) times scale.
        printScale = new Vector3(texture.width, 0f, texture.height).normalized * scale;
        filter = GetComponent<MeshFilter>();
        mesh = filter.mesh;
        mesh.MarkDynamic();
        // The pool holds a tenth of the field's value, so the default 500 gives 50 quads, 200
        // vertices and 300 triangle indices.
        totalFootPrints /= 10;
        Vector3[] v = new Vector3[totalFootPrints * 4];
        int[] t = new int[totalFootPrints * 2 * 3]; //2 triangles per footprint, each with 3 vertices

        //1. CREATE MESH
        for (int i = 0; i < totalFootPrints; i++)
        {
            // Every quad starts as the same unit square and only gets a real position when
            // DrawImage writes it.
            v[i * 4] = new Vector3(0, 0, 0);
            v[i * 4 + 1] = new Vector3(1, 0, 0);
            v[i * 4 + 2] = new Vector3(1, 0, 1);
            v[i * 4 + 3] = new Vector3(0, 0, 1);
        }
        //2. CREATE TRIANGLES IN CLOCKWISE FASHION
        int v0, t0;
        for (int i = 0; i < totalFootPrints; i++)
        {
            v0 = i * 4;
            t0 = i * 6; //6 because every 6 positions in the t array holds 3 vertex indices per "i"
            t[t0] = v0;
            t[t0 + 1] = v0 + 1;
            t[t0 + 2] = v0 + 2;

            t[t0 + 3] = v0 + 3;
            t[t0 + 4] = v0;
            t[t0 + 5] = v0 + 2;
        }

        //3. UV UNWRAP
        Vector2[] uvs = new Vector2[v.Length];
        for (int i = 0; i < uvs.Length; i += 4)
        {
            uvs[0 + i] = new Vector2(0, 0);
            uvs[1 + i] = new Vector2(0, 1);
            uvs[2 + i] = new Vector2(1, 1);
            uvs[3 + i] = new Vector2(1, 0);
        }
        mesh.Clear();
        mesh.vertices = v;
        mesh.triangles = t;
        mesh.RecalculateNormals();
        mesh.uv = uvs;

        corners = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            corners[i] = new Vector3();
        }

        // This working copy is edited by DrawImage and assigned back to the mesh whole.
        vertices = mesh.vertices;
    }

    public static void Draw(Vector3 point, Vector3 direction)
    {
        if (instance == null)
        {
            return;
        }
        // A print is drawn when no level is loaded, when prints on ice are enabled, or where the
        // level reports a water depth of zero or less.
        if(!Configure.Instance.CurrentLevel || instance.showPrintsOnIce || Configure.Instance.CurrentLevel.GetWaterDepth(point) <= 0)
            instance.DrawImage(point, direction);
    }

    protected void DrawImage(Vector3 point, Vector3 direction)
    {
        corners[0] = new Vector3(point.x - printScale.x, 0, point.z - printScale.z);
        corners[1] = new Vector3(point.x - printScale.x, 0, point.z + printScale.z);
        corners[2] = new Vector3(point.x + printScale.x, 0, point.z + printScale.z);
        corners[3] = new Vector3(point.x + printScale.x, 0, point.z - printScale.z);
        f = Vector3.Angle(Vector3.forward, direction.normalized);
        // Vector3.Angle is unsigned, so a negative x flips the yaw: walking along -x gives 90,
        // then -90.
        if (direction.x < 0)
        {
            f = -f;
        }

        for (int i = 0; i < 4; i++)
        {
            footprintDirection = corners[i] - point;
            footprintDirection = Quaternion.Euler(0f, f, 0f) * footprintDirection;
            corners[i] = footprintDirection + point;
            // Each corner takes the terrain height sampled at its own rotated position, so the
            // quad follows slopes.
            vertices[(printCounter * 4) + i] = corners[i] + (Vector3.up * terrain.SampleHeight(corners[i])) + (Vector3.up * heightOffset);
        }

        mesh.vertices = vertices;
        // The bounds are recomputed so that culling includes new prints.
        mesh.RecalculateBounds();
        ++printCounter;
        // After the last slot the counter wraps to zero, so the oldest print is overwritten next.
        if (printCounter >= totalFootPrints)
        {
            printCounter = 0;
        }
    }

}
