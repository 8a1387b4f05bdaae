/*
 * Bear version of the fleeing animal, with walk slowed and run sped up.
 */
using UnityEngine;

public class Bear : ScaredAnimal {
    protected override void Start() {
        base.Start();
        anim[walk.name].speed = 0.75f;
        anim[run.name].speed = 1.4f;
    }
}
