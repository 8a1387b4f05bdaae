/*
 * Wolf version of the fleeing animal, walking at 1.3x and running at 1.5x.
 */
using UnityEngine;

public class Wolf : ScaredAnimal {
    protected override void Start()
    {
        base.Start();
        anim[walk.name].speed = 1.3f;
        anim[run.name].speed = 1.5f;
    }
}
