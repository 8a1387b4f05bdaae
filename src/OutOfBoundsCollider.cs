/*
 * Marks an invisible trigger zone. When the local player enters, it pushes them five units back
 * toward the level's start area, plays a sound and shows an out-of-bounds message through the VR
 * tutorial or the info popup.
 */
using UnityEngine;

public class OutOfBoundsCollider : MonoBehaviour {

	private Collider boxCollider;

	private void Awake() {
		boxCollider = GetComponent<Collider>();
		// Forced to a trigger so it detects entry without blocking, and its mesh is hidden.
		boxCollider.isTrigger = true;
		var renderer = GetComponent<MeshRenderer>();
		if(renderer != null) {
			renderer.enabled = false;
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.tag.Equals("Player")) {
            var player = other.GetComponent<UserPlayer>();
            // Copies of other players are ignored, so only the owning client reacts.
            if (!player.isLocalPlayer) return;
			var playerPos = player.transform.position;
			
            var startPos = Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position;
            // The target is five units along the direction to the start. For a player at (10,0,0)
            // and start (0,0,0), it is (5,0,0).
            player.OverrideMovement(playerPos + (startPos - playerPos).normalized * 5);

            UISoundEffects.Instance.PlayOneShot("return_game_area", true);
            if(Configure.Instance.VR) {
                VRTutorial.Instance.Show("#PLAYER_OUT_OF_BOUNDS", 3, 0);
            } else {
                InfoPopupHandler.DisplayInfoMessage(NorvaDex.Translate.String("#PLAYER_OUT_OF_BOUNDS"), 3, 0);
            }
		}
	}
}
