/*
 * Drives a UserPlayer directly from held movement keys, relative to the main camera, instead of by
 * navigation. Key codes come from KeyBindings and are reloaded whenever settings are saved. Each
 * Update moves and turns the player, records the water depth under it, announces entering or
 * leaving drillable ground, and feeds walk speeds to the animator.
 */
using UnityEngine;

public class ThirdPersonMovement : UserMovement {
    KeyCode upKey;
    KeyCode downKey;
    KeyCode leftKey;
    KeyCode rightKey;
    UserPlayer player;
    bool        canDrillHere;

	public ThirdPersonMovement(UserPlayer player) {
		this.player = player;
        SettingsBase.onSettingsSaved += GetMovementKeys;
        GetMovementKeys();
	}

    void GetMovementKeys()
    {
        upKey    = KeyBindings.Instance.GetKeyCode("up");
        downKey  = KeyBindings.Instance.GetKeyCode("down");
        leftKey  = KeyBindings.Instance.GetKeyCode("left");
        rightKey = KeyBindings.Instance.GetKeyCode("right");
    }

    public void Update(NavMeshAgent navigation)
	{
		// Runs before the enabled checks below, so destinations are still checked while movement
		// is off.
		if (player.CurrentState == Player.PlayerState.Idle || navigation.hasPath)
			player.CheckDestination();

		if (player.MovementEnabled== false || !navigation.enabled)
			return;
		if (player.CurrentState == Player.PlayerState.Fishing ||
		    player.CurrentState == Player.PlayerState.Drilling ||
		    player.CurrentState == Player.PlayerState.Disabled)
			return;

		Vector3 walkVector = new Vector3();
		if (Input.GetKey(upKey))
			walkVector += Camera.main.transform.forward;
		if (Input.GetKey(leftKey))
			walkVector -= Camera.main.transform.right;
		if (Input.GetKey(downKey))
			walkVector -= Camera.main.transform.forward;
		if (Input.GetKey(rightKey))
			walkVector += Camera.main.transform.right;
        
		if (walkVector != Vector3.zero) {
                player.SetMyHole(null);
			// Dropping the vertical part before normalizing keeps camera pitch from slowing the
			// walk, and diagonal keys are not faster.
			walkVector.y = 0;
			player.Move(walkVector.normalized * Time.deltaTime * player.MaxSpeed);
			// Turns at most 360 degrees per second toward the walk direction.
			player.transform.rotation = Quaternion.RotateTowards(player.transform.rotation, Quaternion.LookRotation(walkVector, Vector3.up), 360 * Time.deltaTime);
            float depth = Configure.Instance.CurrentLevel.GetWaterDepth(player.transform.position);
            Configure.Instance.PlayerLocationDepth = depth;
            bool prev = canDrillHere;
            canDrillHere = player.CanDrillAtPoint(player.transform.position);
            // The event fires only when drillability changes between frames, not on every step.
            if (prev != canDrillHere && UserPlayer.EnterDrillableArea != null)
            {
                UserPlayer.EnterDrillableArea(canDrillHere);
            }

		} else if (navigation.enabled && player.isLocalPlayer) {
			navigation.velocity = Vector3.zero;
		}

		// Uses the un-normalized vector: one key with a level camera and MaxSpeed 3 gives Speed 3
		// and WalkSpeed 1.67, while no keys give WalkSpeed 0.5.
		float speed = walkVector.magnitude * player.MaxSpeed;
		player.myAnimator.SetFloat("WalkSpeed", Mathf.Clamp(speed/1.8f, 0.5f,50));
		player.myAnimator.SetFloat("Speed", speed);

		if (navigation.velocity == Vector3.zero && player.CurrentState == Player.PlayerState.Idle)
			player.SetState(Player.PlayerState.Idle);
	}

}
