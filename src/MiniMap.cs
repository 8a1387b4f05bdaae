/*
 * Draws a scrolling minimap that follows the local player. World x/z positions become local
 * positions on mapRect. Each frame mapRect slides inside maskRect so the player marker stays
 * centred without showing past the map's edges. Enemy markers fill fixed slots: online there is
 * one per other player in the match, and offline one per AI player once the AIs exist. Unused
 * markers are parked off-map. Zoom resizes the map and repositions the fixed markers. The static
 * instance lets SetActive show or hide the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour {
	
	private LoadLevelMap mapLoader = null;

	public RectTransform mapRect, maskRect;

	[Space(5)]
	public RectTransform locationMarker, marketMarker, startMarker;
	[SerializeField]
	private GameObject enemyMarkerPrefab = null;

	public float zoomAmount = 100;
	private float zoomLevel = 0;

	private Button mapToggle = null;

	private Vector3 terrainSize = new Vector3();

	private Transform player;
	private Transform[] enemies;
	private RectTransform[] enemyMarkers;

	private static MiniMap instance;

	#region SetActive

	public static void SetActive(bool active) {
		// The instance is set only at the end of Start, so calls made before then do nothing.
		if (!instance) {
			return;
		}
		instance.gameObject.SetActive(active);
	}

	#endregion
	#region Unity
	// Use this for initialization
	void Start () {
		mapLoader = mapRect.GetComponentInChildren<LoadLevelMap>();
		mapLoader.LoadMapImage(Configure.Instance.ActiveLevel);
		// terrainSize has to be set before any WorldToMap call, because every position is divided
		// by it.
		terrainSize = Configure.Instance.CurrentLevel.TerrainSize;

		this.StartCoroutine(WaitForLocalPlayer());

		marketMarker.localPosition = this.WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		startMarker.localPosition = this.WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);

		if (Configure.Instance.IsOnline) {
			LevelScene.onPlayerJoined += AddEnemy;
			LevelScene.onPlayerleft += RemoveEnemy;
			// One marker per possible opponent: a match size of 4 gives 3 markers.
			enemyMarkers = new RectTransform[((MyNetworkManager)MyNetworkManager.singleton).matchSize - 1];
			for (int i = 0; i < enemyMarkers.Length; i++) {
				GameObject enemyMarker = Instantiate(enemyMarkerPrefab);
				enemyMarker.transform.SetParent(locationMarker.transform.parent, false);
				// Markers are parked far below the visible area until a player takes their slot.
				enemyMarker.transform.localPosition = Vector3.up * -10000;
				// Moving it to first sibling draws the enemy marker behind the other markers.
				enemyMarker.transform.SetAsFirstSibling();
				enemyMarkers[i] = enemyMarker.GetComponent<RectTransform>();
			}
			enemies = new Transform[enemyMarkers.Length];
		}else {
			LevelScene.OnAIPlayersCreated += MakeAIMarkers;
		}

		// Applies the starting size for zoom level 0.
		this.Zoom(0);
		instance = this;
	}
	#endregion
	void OnDestroy() {
		instance = null;
		LevelScene.onPlayerJoined -= AddEnemy;
		LevelScene.onPlayerleft -= RemoveEnemy;
		LevelScene.OnAIPlayersCreated -= MakeAIMarkers;
	}

	private void MakeAIMarkers() {
		Player[] enemies = Configure.Instance.CurrentLevel.Players;
		// Both arrays match the player list, but slot 0 stays empty, so Update skips it.
		this.enemyMarkers = new RectTransform[enemies.Length];
		this.enemies = new Transform[enemyMarkers.Length];
		//Skip one because that is the local player
		for (int i = 1; i < enemyMarkers.Length; i++) {
			GameObject enemyMarker = Instantiate(enemyMarkerPrefab);
			enemyMarker.transform.SetParent(locationMarker.transform.parent, false);
			enemyMarker.transform.localPosition = Vector3.up * -10000;
			enemyMarkers[i] = enemyMarker.GetComponent<RectTransform>();
			enemyMarker.transform.SetAsFirstSibling();
			this.enemies[i] = enemies[i].transform;
		}
	}

	private IEnumerator WaitForLocalPlayer() {
		while (Configure.Instance.CurrentLevel.LocalPlayer == null) {
			yield return null;
		}

		player = Configure.Instance.CurrentLevel.LocalPlayer.transform;
	}

	void Update () {
		// Nothing moves until WaitForLocalPlayer has found the local player.
		if (!player) {
			return;
		}

		locationMarker.localPosition = this.WorldToMap(player.position);
		Vector3 projForward = new Vector3(player.forward.x, player.forward.z, 0).normalized;
		// The player's heading on the ground is turned into an up direction in the map plane, so
		// the marker rotates to show which way the player faces.
		locationMarker.LookAt(locationMarker.position + Vector3.forward, projForward);

		Vector3 buffer = new Vector3();
		// Shifts the map so the marker sits at the mask's centre.
		buffer.x = -locationMarker.localPosition.x + maskRect.rect.width / 2;
		buffer.y = -locationMarker.localPosition.y + maskRect.rect.height / 2;

		// Clamps the shift between -(map size - mask size) and 0. With a 200 mask and a 250 map, a
		// marker at x 200 would give -100, which is clamped to -50.
		buffer.x = Mathf.Clamp(buffer.x, -mapRect.rect.width + maskRect.rect.width, 0);
		buffer.y = Mathf.Clamp(buffer.y, -mapRect.rect.height + maskRect.rect.height, 0);

		mapRect.localPosition = buffer;

		if (enemyMarkers != null && enemyMarkers.Length > 0) {
			for (int i = 0; i < enemyMarkers.Length; i++) {
				// Empty slots are skipped, so their markers stay parked.
				if (enemies[i] != null) {
					enemyMarkers[i].localPosition = this.WorldToMap(enemies[i].position);
				}
			}
		}
	}
	#region Enemies
	public void AddEnemy(Player enemy) {
		// A new player takes the first empty slot. If all slots are full, the player gets no
		// marker.
		for (int i = 0; i < this.enemies.Length; i++) {
			if (this.enemies[i] == null) {
				this.enemies[i] = enemy.transform;
				return;
			}
		}
	}
	public void RemoveEnemy(Player enemy) {
		for (int i = 0; i < this.enemies.Length; i++) {
			// Every slot holding this player is cleared, and its marker is parked again.
			if (this.enemies[i] == enemy.transform) {
				this.enemies[i] = null;
				this.enemyMarkers[i].localPosition = Vector3.up * - 10000;
			}
		}
	}
	#endregion
	/// <summary>
	/// Scales world position, measured from the world origin, by the terrain size onto mapRect's
	/// current size. With terrain 1000 wide and the map 250 wide, x 400 maps to 100.
	/// </summary>
	private Vector3 WorldToMap(Vector3 worldPos) {
		return new Vector3{
			x = (worldPos.x / terrainSize.x) * mapRect.rect.width,
			y = (worldPos.z / terrainSize.z) * mapRect.rect.height
		};
	}
	#region Zoom
	public void Zoom(int direction) {

		// Zoom levels run from 0 to 3. A step outside that range is ignored.
		if (zoomLevel + direction < 0 || zoomLevel + direction > 3) {
			return;
		}
		zoomLevel += direction;
		// Map size is the mask size plus (level + 0.5) × zoomAmount. With a 200 mask and
		// zoomAmount 100, that is 250 at level 0 and 550 at level 3.
		mapRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,		maskRect.rect.height + (zoomLevel + 0.5f) * zoomAmount);
		mapRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,	maskRect.rect.width  + (zoomLevel + 0.5f) * zoomAmount);

		// The market and start markers are placed only here and in Start, so they are set again
		// after each resize.
		if (marketMarker) {
			marketMarker.localPosition	= this.WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		}
		startMarker.localPosition = this.WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);
	}
	#endregion
}
