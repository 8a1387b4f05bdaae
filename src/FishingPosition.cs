/*
 * Keeps a set of circular fishing areas and answers where fishing can happen: random deep-water
 * points inside an area, free drill holes inside an area, and whether a point lies in any area.
 * Start snaps each area centre down onto the terrain and creates the hole lists. GetAvailableHole
 * and AddHole therefore only work after Start has run. The single instance is published statically
 * in OnEnable. Holes register once through AddHole and are filtered by their Occupied flag on
 * every query.
 */
using UnityEngine;
using System.Collections.Generic;
public class FishingPosition : MonoBehaviour {

    [System.Serializable]
    public struct Position {
        public float radius;
        public Vector3 position;
    }

    [SerializeField]
    public Position[] positions;
    public int AreasAmount {
        get; private set;
    }
    private static FishingPosition instance;
    private List<DrillHole> holeList;
    private List<DrillHole> availableHoles;
    [SerializeField]
    private bool drawGizmo = true;
    public bool DrawGizmo {
        get {
            return drawGizmo;
        }
    }
    public static FishingPosition Instance {
        get {
            return instance;
        }
    }

    private void OnEnable() {
        instance = this;
    }
    void Start () {
        for(int i = 0; i < positions.Length; i++) {
            RaycastHit hit;
            // Casts from 20 units above the authored centre straight down for up to 100 units. The
            // centre only moves when the hit object's name starts with "Terrain", so a miss or any
            // other collider keeps the authored point.
            if(Physics.Raycast(positions[i].position + Vector3.up * 20, Vector3.down, out hit, 100f)) {
                if(hit.transform.name.StartsWith("Terrain")) {
                    positions[i].position = hit.point;
                }
            }
            
        }

        AreasAmount = positions.Length;
        holeList = new List<DrillHole>();
        availableHoles = new List<DrillHole>();
    }
    public Vector3 GetPosition(int areaIndex = -1) {
        if(areaIndex == -1)
            areaIndex = Random.Range(0, positions.Length);
        else
            areaIndex = Mathf.Clamp(areaIndex, 0, positions.Length - 1);
        Position pos = positions[areaIndex];
        // The square root of a uniform value spreads points evenly over the disc instead of
        // bunching them at the centre. The 0.5 factor keeps them within half the area's radius;
        // for example, radius 10 gives r from 0 to 5.
        float r = 0.5f * positions[areaIndex].radius * Mathf.Sqrt(Random.Range(0F, 1F));
        float angle = Random.Range(0, 360F);
        // Sine drives x and cosine drives z, so angle 0 points along +z, and the point keeps the
        // centre's height.
        Vector3 po = new Vector3(pos.position.x + Mathf.Sin(angle * Mathf.PI / 180) * r, pos.position.y, pos.position.z + Mathf.Cos(angle * Mathf.PI / 180) * r);
        int tryAmount = 10;
        // Rerolls while the water under the point is shallower than 0.5. On the eleventh pass
        // through the loop it gives up and returns Vector3.zero, which callers must read as "no
        // spot found".
        while(Configure.Instance.CurrentLevel.GetWaterDepth(po.x, po.z) < 0.5f) {
            r = 0.5f * positions[areaIndex].radius * Mathf.Sqrt(Random.Range(0F, 1F));
            angle = Random.Range(0, 360F);
            po = new Vector3(pos.position.x + Mathf.Sin(angle * Mathf.PI / 180) * r, pos.position.y, pos.position.z + Mathf.Cos(angle * Mathf.PI / 180) * r);
            if(tryAmount-- == 0) {
                return Vector3.zero;
            }
        }
        return po;
    }
    public DrillHole GetAvailableHole(int areaIndex = -1) {
        if(areaIndex == -1)
            areaIndex = Random.Range(0, positions.Length);
        // The reused buffer is cleared on every call. An out-of-range area index is clamped inside
        // Contains, and null means no free hole lies in that area.
        availableHoles.Clear();
        for(int i = 0; i < holeList.Count; i++) {
            if(!holeList[i].Occupied && Contains(holeList[i].transform.position, areaIndex)) {
                availableHoles.Add(holeList[i]);
            }
        }
        if(availableHoles.Count > 0) {
            return availableHoles[Random.Range(0, availableHoles.Count)];
        }

        return null;
    }
    /// <summary>
    /// Distance is measured in 3D, so height differences count. With -1, any area containing the
    /// point is enough; any other index is clamped to a valid area.
    /// </summary>
    public bool Contains(Vector3 position, int fishingAreaIndex = -1) {
        if(fishingAreaIndex == -1) {
            for(int i = 0; i < positions.Length; i++) {
                if(Vector3.Distance(position, positions[i].position) <= positions[i].radius) {
                    return true;
                }
            }
        } else {
            fishingAreaIndex = Mathf.Clamp(fishingAreaIndex, 0, positions.Length - 1);
            if(Vector3.Distance(position, positions[fishingAreaIndex].position) <= positions[fishingAreaIndex].radius) {
                return true;
            }
        }

        return false;
    }
    public void AddHole(DrillHole hole) {
        holeList.Add(hole);
    }
}
