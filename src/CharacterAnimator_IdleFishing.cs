/*
 * Links the character animator's states to game logic by comparing short name hashes. Entering
 * IdleToDrill starts the drill, DrillEnd switches to fishing, IdleSitting starts a fishing
 * session, and FishingToIdle ends it. Leaving FishingToIdle returns the player to Idle and frees
 * its hole. The Player component is fetched once and cached.
 */
using UnityEngine;

public class CharacterAnimator_IdleFishing : StateMachineBehaviour {
    private Player player;
    private int hash_DrillEnd = Animator.StringToHash("DrillEnd");
    private int hash_IdleToDrill = Animator.StringToHash("IdleToDrill");
    private int hash_IdleSitting = Animator.StringToHash("IdleSitting");
    private int hash_FishingToIdle = Animator.StringToHash("FishingToIdle");

    /// <summary>
    /// A negative value means a twitch is due. The first sitting update therefore fires one
    /// immediately, and each later one comes 5–15 seconds apart.
    /// </summary>
    private float sittingAnimTimer = -1f;

    //Completing a drilling, fishing state starts
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName(animator.gameObject.GetComponent<Player>().QuitKey))
        {
            animator.SetBool("Drilling", false);
        }

        if (stateInfo.shortNameHash == hash_DrillEnd)
        {
            if (!player)
            {
                player = animator.gameObject.GetComponent<Player>();
            }
            // normalizedTime times length gives the seconds already spent in this state.
            player.drill.EndDrilling(stateInfo.normalizedTime * stateInfo.length);
            player.SetState(Player.PlayerState.Fishing);
            animator.SetBool("Drilling", false);
            animator.SetBool("Fishing", true);
            // The coroutine runs on the backbag's own MonoBehaviour, so the detach delay follows
            // that object's lifetime.
            player.backbag.StartCoroutine(player.backbag.WaitForDetach());
        }

        if (stateInfo.shortNameHash == hash_IdleToDrill)
        {
            if (!player)
            {
                player = animator.gameObject.GetComponent<Player>();
            }
            player.drill.StartDrilling(stateInfo.normalizedTime);
            player.StartCoroutine(player.MoveHoleUp());
#region UNET
            if (player.isLocalPlayer)
            {
                player.Invoke("EnterFishingScene", 1.0f);
            }
#endregion
        }

        if(stateInfo.shortNameHash == hash_IdleSitting)
        {
            if(!player)
            {
                player = animator.gameObject.GetComponent<Player>();
            }
            // The state can be entered more than once per session, and this flag makes
            // EnterFishing run only once until FishingToIdle exits.
            if(player.inFishingState)
            {
                return;
            }
            player.inFishingState = true;

#region UNET
            // Online, only the local player's copy starts fishing; offline, the call is made
            // unconditionally.
            if (Configure.Instance.IsOnline)
            {
                if (player.isLocalPlayer)
                {
                    player.EnterFishing();
                }
            }
            else
#endregion
            {
                player.EnterFishing();
            }
        }

        if (stateInfo.shortNameHash == hash_FishingToIdle)
        {
            if (!player)
            {
                player = animator.gameObject.GetComponent<Player>();
            }
            player.drill.myState = Drill.DrillingState.End;
            player.drill.EndFishing(player, stateInfo.normalizedTime);
            player.backbag.PrepareAttach(stateInfo.normalizedTime);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.shortNameHash == hash_IdleSitting)
        {
            if (sittingAnimTimer < 0f)
            {
                sittingAnimTimer = 5f + UnityEngine.Random.value * 10f;
                animator.SetTrigger("SittingIdleTwitch");
            }
            else
            {
                sittingAnimTimer -= Time.deltaTime;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.shortNameHash == hash_FishingToIdle)
        {
            if (!player)
            {
                player = animator.gameObject.GetComponent<Player>();
            }
            player.SetState(Player.PlayerState.Idle);
            player.inFishingState = false;
            // This is a Unity object test, so a destroyed hole counts as absent.
            if(player.MyHole)
            {
                player.MyHole.Occupied = false;
            }
        }

        if (stateInfo.shortNameHash == hash_DrillEnd)
        {
            animator.SetBool("Drilling", false);
            animator.SetBool("Fishing", true);
        }
    }
}
