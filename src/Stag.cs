/*
 * Stag version of the fleeing animal, with walk at normal speed.
 */
using UnityEngine;

public class Stag : ScaredAnimal {
    protected override void Start() {
        base.Start();
        anim[walk.name].speed = 1;
        anim[run.name].speed = 1.4f;
    }
}
