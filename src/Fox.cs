/*
 * Fox version of the fleeing animal, tuning walk and run clip speeds.
 */
using UnityEngine;

public class Fox : ScaredAnimal {
    protected override void Start() {
        base.Start();
        anim[walk.name].speed = 1.1f;
        anim[run.name].speed = 1.4f;
    }
}
