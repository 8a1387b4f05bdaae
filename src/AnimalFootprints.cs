/*
 * Footprint component whose mesh setup and drawing do nothing.
 */
using UnityEngine;

public class AnimalFootprints : MonoBehaviour {
    public void InitMesh(Material material, float scale) {}

    public void Draw(Vector3 point, Vector3 direction) {}
}
