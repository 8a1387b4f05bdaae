/*
 * Turns mouse input into movement for a UserPlayer. A left click sends it to the point under the
 * cursor, and a short right-click tap tries to mark a drilling spot there. Each Update also
 * rescales the NavMeshAgent speed by the distance left.
 */
using UnityEngine;

public class RTSMovement : UserMovement {
	UserPlayer player;
	/// <summary>
	/// Cursor position and time at the right-button press, compared on release to tell a tap from a
	/// drag.
	/// </summary>
	Vector3 prevMousePos;
	float drillButtonDownTime = 0;

	public RTSMovement(UserPlayer player) {
		this.player = player;
	}

	public void Update(NavMeshAgent navigation)
	{
		if (player.MovementEnabled == false)
			return;

		if (player.CurrentState == Player.PlayerState.Idle || navigation.hasPath)
			player.CheckDestination();
		if (Input.GetMouseButtonDown(0)) {
            player.DestinationMarker.SetMoveMaterial();
			player.MoveToMouse(RayToWorld(Input.mousePosition));
		}
		if (Input.GetMouseButtonDown(1)) {
			prevMousePos = Input.mousePosition;
			drillButtonDownTime = Time.time;
		}
		else if (Input.GetMouseButtonUp(1)) {

			// A tap means under 40 pixels of cursor travel and under half a second held.
			if (Vector3.Distance(prevMousePos, Input.mousePosition) < 40 &&
			    drillButtonDownTime + 0.5f > Time.time)
			{
				RaycastHit hit = RayToWorld(Input.mousePosition);
				if (player.CanDrillAtPoint(hit.point))
				{
					player.MoveToMouse(hit);
					player.DestinationMarker.SetDrillMaterial(true);
					// The flag is set only when the player is idle; otherwise it keeps its earlier
					// value.
					if (player.CurrentState == Player.PlayerState.Idle)
					player.StartDrillingOnStop = true;
				} else
				{
					player.DestinationMarker.SetDrillMaterial(false);
					player.DestinationMarker.SetPosition(hit.point);
					player.StartDrillingOnStop = false;
				}
			}
		}
		// Slows the agent near the goal: 3 units left gives 6, capped at MaxSpeed, and under 0.75
		// units left the floor of 1.5 applies.
		if (navigation.isActiveAndEnabled) {
			navigation.speed = Mathf.Clamp (navigation.remainingDistance * 2, 1.5f, player.MaxSpeed);
		}

	}


	protected virtual RaycastHit RayToWorld(Vector3 screenPos)
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		Physics.Raycast(ray, out hit, 100);
		return hit;
	}

}
