/*
 * Footprints of one animal: FootprintGenerator's ring of print quads on a dynamic mesh, built on
 * this object with the given material and print size instead of the player's single generator.
 */
using UnityEngine;

public class AnimalFootprints : FootprintGenerator {
    // Not the player's generator: no single instance, and the mesh waits for InitMesh.
    protected override void Awake() {}

    public void InitMesh(Material material, float scale) {
        this.scale = scale;
        gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>().material = material;
        InitMesh();
    }

    public new void Draw(Vector3 point, Vector3 direction) {
        DrawImage(point, direction);
    }
}
