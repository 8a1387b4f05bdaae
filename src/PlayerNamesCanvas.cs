/*
 * Shows each online player's name as a screen-space label above them. Offline, the canvas destroys
 * itself. Join and leave events from LevelScene add or remove a label, keyed by the player's
 * Transform. Each LateUpdate places each label over its player, or moves it far off screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerNamesCanvas : MonoBehaviour {

	private Dictionary<Transform, Text> names;
	public GameObject textPrefab;
	private Camera cam;

	public float maxDistance = 150f;
	void Awake () {
		if (!Configure.Instance.IsOnline) {
			Destroy(this.gameObject);
			return;
		}
		names = new Dictionary<Transform, Text>();
		LevelScene.onPlayerJoined += AddPlayer;
		LevelScene.onPlayerleft += RemovePlayer;
		cam = Camera.main;
	}

	private void OnDestroy() {
		LevelScene.onPlayerJoined -= AddPlayer;
		LevelScene.onPlayerleft -= RemovePlayer;
	}

	private void AddPlayer(Player player) {
		// A player who joins twice keeps one label; the second join only logs a warning.
		if (names.ContainsKey(player.transform)) {
			Debug.LogWarning("Names list already contains player " + player.playerName);
			return;
		}

		GameObject textGO = (GameObject)Instantiate(textPrefab);
		textGO.transform.SetParent(this.transform, false);
		Text text = textGO.GetComponent<Text>();
		text.text = player.playerName;
		names.Add(player.transform, text);
	}

	private void RemovePlayer(Player player) {
		// Leaving without a label only logs. Otherwise the label's object is destroyed and its
		// entry removed.
		if (!names.ContainsKey(player.transform)) {
			Debug.Log("Names doesn't contain player " + player, player);
			return;
		}
		
		Destroy(names[player.transform].gameObject);
		names.Remove(player.transform);
	}

	private void LateUpdate() {
		// A label is hidden if the camera is inactive, if the angle to the player is greater than
		// the camera's fieldOfView, or if the player is farther than maxDistance.
		foreach(KeyValuePair<Transform, Text> pair in names) {
			
			//Are the objects too far away or off screen?
			if (!cam.gameObject.activeInHierarchy || Vector3.Angle(cam.transform.forward, pair.Key.position - cam.transform.position) > cam.fieldOfView || Vector3.Distance(cam.transform.position, pair.Key.position) > maxDistance) {

				//it doesn't matter where it is off screen, so lets just move it off screen. This will save CPU processing time
				pair.Value.rectTransform.anchoredPosition = Vector3.up * 99999;
				continue;
			}
			// The label is anchored 0.65 units above the player's transform position.
			pair.Value.rectTransform.anchoredPosition = cam.WorldToScreenPoint(pair.Key.position + Vector3.up * 0.65f);
		}
	}
}
