/*
 * Each time the closed state is entered, it finds the Backbag on the animated object once and
 * reattaches it.
 */
using UnityEngine;

public class BackbagAnimator_BackbagClosed : StateMachineBehaviour
{
    private Backbag backbag;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!backbag)
        {
            backbag = animator.gameObject.GetComponent<Backbag>();
        }

        backbag.Attach();
    }
}
