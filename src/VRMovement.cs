/*
 * Every frame, this lets the player check its destination. Then, only when movement is enabled and
 * the player is not fishing, drilling, disabled or in a hut, it shows a pointed-at hitPoint on the
 * destination marker and resets hitPoint so each point is used once. Another caller writes
 * hitPoint.
 */
using UnityEngine;

public class VRMovement : UserMovement {
	private UserPlayer player;
	public Vector3 hitPoint;
	public Ray rayy;

	public VRMovement(UserPlayer player) {
		this.player = player;
	}
	
	public void Update(NavMeshAgent navigation) {
		#region Set player destination
		if (player.CurrentState == Player.PlayerState.Running || navigation.hasPath) {
			player.CheckDestination();
		}

		if (!player.MovementEnabled || !navigation.enabled) {
			return;
		}

		//handle movement towards new destination point
		//only allow this under certain cirumstances
		if (player.CurrentState == Player.PlayerState.Fishing 
			|| player.CurrentState == Player.PlayerState.Drilling
			|| player.CurrentState == Player.PlayerState.Disabled) {
			return;
		}

		if (player.IsInHut) {
			return;
		}

		// Vector3.zero means no pending point, so a point exactly at the origin is never shown.
		if (hitPoint != Vector3.zero) {
			player.DestinationMarker.SetMoveMaterial();
			player.DestinationMarker.SetPosition(hitPoint);

			hitPoint = Vector3.zero;
		}
		if (navigation.isActiveAndEnabled) {
			// Speed is twice the remaining distance, kept between 1.5 and MaxSpeed: 0.5 m left
			// gives 1.5, and 3 m gives 6 if MaxSpeed allows it.
			navigation.speed = Mathf.Clamp(navigation.remainingDistance * 2f, 1.5f, player.MaxSpeed);
		}
		#endregion
	}

	protected virtual RaycastHit RayToWorld(Vector3 screenPos) {
		RaycastHit hit;
		var ray = Camera.main.ScreenPointToRay(screenPos);
		Physics.Raycast(ray, out hit, 200f);
		return hit;
	}
}
