/*
 * Rabbit version of the fleeing animal, walking and running at 1.4x.
 */
using UnityEngine;

public class Rabbit : ScaredAnimal {
    protected override void Start() {
        base.Start();
        anim[walk.name].speed = 1.4f;
        anim[run.name].speed = 1.4f;
    }
}
