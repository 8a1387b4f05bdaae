/*
 * Drives the left VR controller. It manages a world-space map canvas that shows the local player's
 * position and heading, market and start icons, and opponent markers, and it handles rig zoom and
 * a map info popup. Start wires up controller input, pause, teleport and player events, and loads
 * the map. LoadMap stores the terrain size and InitMapIcons the map size, which WorldToMap needs.
 * Enemy markers come from the online match size, or offline from the AI players when they are
 * created. Update moves the markers only while the map canvas is active.
 */
using System.Collections;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRTK;

/*
 * Class that holds all the controls/updates for the left hand controller
 */
public class VRControllerLeft : VRControllerBase
{
	[SerializeField][Space(10)]
	private Transform cameraRig;
	
	private LoadLevelMap	mapLoader;
	private FollowCamera	followCamera;
	private PopupScreen     activePopup;

	/// <summary>
	/// Set in Start, and cleared in OnDestroy only if it still refers to this instance.
	/// </summary>
	private static VRControllerLeft instance;
	
	/*
	 * Overridden from VRControllerBase
	 */
	protected override void Start()
	{
		instance = this;
		base.Start();

		// start loading map
		LoadMap();

		// start searching for minimap icons
		StartCoroutine(InitMapIcons());

		// On Oculus, the base's menu handler is replaced: the menu button toggles the map, the
		// stick axis zooms, and the A-pressed event opens drills.
		if ( Configure.Instance.Oculus )
		{
			VRTK_ControllerEvents controllerEvents = GetComponent<VRTK_ControllerEvents>();

		    if ( !controllerEvents ) 
			{
                controllerEvents = gameObject.AddComponent<VRTK_ControllerEvents>();
		    }

            trackedController.MenuButtonClicked -= OnMenuClicked;
		    controllerEvents.TouchpadAxisChanged += TouchJoysticChanged;
		    trackedController.MenuButtonClicked += OculusTouchYButton;
		    controllerEvents.ButtonAPressed += OculusTouchXButton;
		}
		else
		{
			// On other controllers, one pad-click handler uses the press angle to choose between
			// zoom, drills and the map.
			trackedController.PadClicked += PadClicked;
		}

		// cameraRig must contain a FollowCamera, because SetCameraRigScale uses it on the next
		// line.
		followCamera = cameraRig.GetComponentInChildren<FollowCamera>();

		// start zoomed out
		SetCameraRigScale(0);

		PauseScene.onPause   += OnPause;
		PauseScene.onUnpause += OnUnpause;

		FollowCamera.onTeleport += CloseInfoPopup;

		// initiall hidden
		canvas.SetActive(false);

		// online game -> use msg handler
		// otherwise -> get the AI players straight from the player array
		if ( Configure.Instance.IsOnline )
		{
			LevelScene.onPlayerJoined += AddEnemy;
			LevelScene.onPlayerleft   += RemoveEnemy;

			// create the right amount of enemy markers. (players - 1 including ourselves)
			enemyMarkers = new RectTransform[ ( (MyNetworkManager)NetworkManager.singleton ).matchSize - 1 ];
			// Each other player gets one marker, so a matchSize of 4 gives 3 markers. Each marker
			// sits next to the location marker, is parked at y -10000 off the map until a player
			// takes the slot, and is placed first among its siblings so it draws beneath the other
			// icons.
			for ( int i = 0; i < enemyMarkers.Length; ++i )
			{
				GameObject marker = Instantiate(enemyMarkerPrefab);
				marker.transform.SetParent(locationMarker.transform.parent, false);
				marker.transform.localPosition = Vector3.up * -10000;
				marker.transform.localScale    = Vector3.one * 0.3f;
				marker.transform.SetAsFirstSibling();
				enemyMarkers[i] = marker.GetComponent<RectTransform>();

			}

			// create the matchsize too. unoccupied indexes will be null
			enemies = new Transform[enemyMarkers.Length];
		}
		else
		{
			// Offline, markers are built only when LevelScene reports that the AI players exist.
			LevelScene.OnAIPlayersCreated += MakeAIMarkers;
		}
	}

	/// <summary>
	/// Pausing hides the map, and ToggleCanvas keeps it hidden while paused; unpausing does not
	/// show it again on its own.
	/// </summary>
	private void OnPause()
	{
		paused = true;
		canvas.SetActive(false);
	}
	
	private void OnUnpause()
	{
		paused = false;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if ( instance == this ) 
		{
			instance = null;
		}

		PauseScene.onPause   -= OnPause;
		PauseScene.onUnpause -= OnUnpause;

		// Unity's overloaded null check skips this removal when the controller is already
		// destroyed.
		if ( trackedController )
		{
			trackedController.PadClicked   -= PadClicked;
		}

		LevelScene.onPlayerJoined -= AddEnemy;
		LevelScene.onPlayerleft   -= RemoveEnemy;
		LevelScene.OnAIPlayersCreated -= MakeAIMarkers;

		FollowCamera.onTeleport -= CloseInfoPopup;
	}
	
	private IEnumerator InitMapIcons()
	{
		// LoadMap runs before this coroutine starts, so mapLoader is set and mapSize can be taken
		// from the map image's rect.
		mapSize = new Vector2(mapLoader.image.rectTransform.rect.width, mapLoader.image.rectTransform.rect.height);

		MapIconContainer icons = canvas.GetComponent<MapIconContainer>();
		// Polls once per frame until the map canvas carries a MapIconContainer; the markers stay
		// null until then, and Update skips its work.
		while (!icons)
		{
			yield return null;
			icons = canvas.GetComponent<MapIconContainer>();
		}
		locationMarker = icons.playerIcon.GetComponent<RectTransform>();
		marketMarker = icons.marketIcon.GetComponent<RectTransform>();
		startMarker = icons.startAreaIcon.GetComponent<RectTransform>();
		
		// The market and start icons are placed only once, because those positions are not updated
		// afterwards.
		marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		
		startMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);

		icons.infoButton.onClick.AddListener(() => { ShowMapDetails(); });
	}

    private void TouchJoysticChanged(object sender, ControllerInteractionEventArgs e)
    {
		// Works as a one-shot: a y value past 0.9 zooms once in its sign's direction, then input
		// is ignored until the stick returns within 0.1 of centre. For example, 0.95 zooms +1, a
		// held 0.95 does nothing, and 0.05 re-arms it.
		if ( waitForJoystickReset )
		{
			if ( Mathf.Abs(e.touchpadAxis.y) < 0.1f )
			{
				waitForJoystickReset = false;
			}
			return;
		}
		else if ( Mathf.Abs(e.touchpadAxis.y) > 0.9f )
		{
			waitForJoystickReset = true;
            SetCameraRigScale((int)Mathf.Sign(e.touchpadAxis.y));
        }
    }

    private void OculusTouchYButton(object sender, ClickedEventArgs e)
    {
        ToggleCanvas(!canvas.activeSelf);
    }

    private void OculusTouchXButton(object sender, ControllerInteractionEventArgs e)
    {
	    OnDrillCanvas();
    }

    private void PadClicked(object sender, ClickedEventArgs e)
    {
		if ( !gameObject.activeInHierarchy )
		{
			return;
		}

		// The unsigned angle from +x runs from 0 to 180. A press at (0, 0.8) gives 90 and zooms
		// +1; 20 drills; 150 toggles the map. Presses between 50 and 60 or between 120 and 130 do
		// nothing.
		float angle = Vector2.Angle(new Vector2(e.padX, e.padY), new Vector2(1, 0));

		// scale rig up/down
		if ( angle > 60 && angle < 120 )
		{
			if ( e.padY > 0.1f )
			{
				SetCameraRigScale(1);
			}
			else if ( e.padY < -0.1f )
			{
				SetCameraRigScale(-1);
			}
		}
		// oncanvas
		else if ( angle < 50 )
		{
			OnDrillCanvas();
		}
		else if ( angle > 130 )
		{
			ToggleCanvas(!canvas.activeSelf);
		}
	}

	private void OnDrillCanvas()
	{ // try to get local users user player.
		// Caches the local player the first time it exists, so Update can track it.
		if ( !player && Configure.Instance.CurrentLevel
   		     && Configure.Instance.CurrentLevel.LocalPlayer )
		{
			player = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		}
		
		// don't show if a popup is open
		if ( !NorvaDex.ScreenManager.Instance.PeekScene().transform.GetComponentFromChildrenRecursive<PopupScreen>() )
		{
			// Drills are opened through the "showdrills" key action, and the map is hidden so the
			// two do not overlap.
			KeyBindings.Instance.TriggerAction("showdrills");
			ToggleCanvas(false);
		}
	}
	
	public void ShowMapDetails()
	{
		// When the competition has no map id, no popup is shown.
		string mapId = Game.CurrentCompetition.mapInfo.mapId;
		if ( string.IsNullOrEmpty(mapId) )
		{
			return;
		}
		
		// The map's visibility is remembered so closing the popup restores it, subject to
		// ToggleCanvas's own checks.
		bool canvasActive = canvas.activeSelf;
		ToggleCanvas(false);

		int compType = (int)Game.CurrentCompetition.competitionType;
		int time     = Game.CurrentCompetition.competitionTime;
		
		// The popup is kept so CloseInfoPopup can close it when the player teleports.
		popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo");

		popup.OnClose += (bool ok) => { ToggleCanvas(canvasActive); };

		if ( Configure.Instance.VR )
		{
			ScreenToVR screen = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR>();
			// With useMenuBG off, ScreenToVR places the popup through its manual, dialog or
			// head-relative branches instead of the fixed menu pose.
			screen.useMenuBG = false;
		}

		// Competition type 1 passes a time of 0; every other type passes competitionTime.
		popup.Initialize(mapId, compType == 1 ? 0 : time);
	}
	
	private void CloseInfoPopup()
	{
		if ( !popup )
		{
			return;
		}
		
		popup.ClosePopup(false);
		popup = null;
	}

	private void ToggleCanvas(bool active)
	{
		// Any requested state becomes hidden while the equipment panel or a popup is open, or
		// while paused.
		if ( EquipmentPanel.PanelDisplaying || ScreenManager.Instance.PeekScene().transform.GetComponentFromChildrenRecursive<PopupScreen>() )
		{
			active = false;
		}

		active = !paused && active;
		
		canvas.SetActive(active);
	}
	
	private void SetCameraRigScale(int direction)
	{
		// The direction is +1 or -1 from input, and 0 when Start sets the initial zoom.
		followCamera.VRZoom(direction);
	}

	#region Map

		[Space(10)]
		public RectTransform locationMarker;
		public RectTransform marketMarker;
		public RectTransform startMarker;
		private Vector2 mapSize;
        private UserPlayer player;

		[SerializeField][Space(10)] 
		private GameObject enemyMarkerPrefab;
		private Transform[] enemies;
		private RectTransform[] enemyMarkers;
		private bool paused;
		private bool waitForJoystickReset;
		
		private void LoadMap()
		{
			// Registers the map canvas as VRTK's world canvas for UI pointers.
			VRTK_UIPointer.SetWorldCanvas(canvas.GetComponent<Canvas>());
			
			// fix box collider size
			BoxCollider col = canvas.GetComponent<BoxCollider>();
			if ( col )
			{
				// The collider is flattened to 0.01 deep and its centre moved to z 0.002, while x
				// and y stay as they were.
				col.size   = new Vector3(col.size.x, col.size.y, .01f);
				col.center = new Vector3(col.center.x, col.center.y, .002f);
			}

			mapLoader = canvas.GetComponentInChildren<LoadLevelMap>();
			mapLoader.LoadMapImage(string.Empty);

			// Terrain.activeTerrain must exist here; its size scales world positions in
			// WorldToMap.
			terrainSize = Terrain.activeTerrain.terrainData.size;
		}
		
		Vector3 terrainSize = new Vector3();

		private PopupMapInfo popup;

		private void Update()
		{
			// Nothing is updated while the map is hidden or before InitMapIcons has found the
			// icons.
			if ( !canvas.activeInHierarchy || !locationMarker )
			{
				return;
			}

            // try to get local users user player.
		    if ( !player && Configure.Instance.CurrentLevel
		         && Configure.Instance.CurrentLevel.LocalPlayer )
		    {
		        player = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		    }

		    if ( player )
			{
				UpdatePlayerLocation();
			}

			// update enemy locations
			if ( enemyMarkers != null && enemyMarkers.Length > 0 )
			{
				for ( int i = 0; i < enemyMarkers.Length; ++i )
				{
					// Empty slots are skipped, so their markers stay where they were last placed
					// or parked.
					if ( enemies[i] != null )
					{
						enemyMarkers[i].localPosition = WorldToMap(enemies[i].position);
					}
				}
			}
		}

		/// <summary>
		/// Places and rotates the player icon. Facing +x gives a direction of (1,0): the angle is
		/// 90, and because x is positive it becomes -90, so the icon turns clockwise to point right
		/// on the map.
		/// </summary>
		private void UpdatePlayerLocation()
		{
			// Move icon to represent player location on the map
			locationMarker.localPosition = WorldToMap(player.transform.position);
			
			// Calculate angle between a vector pointing up and the z,x directions (no y)
			Vector3 direction = new Vector3(player.transform.forward.x, player.transform.forward.z, 0).normalized;
			float   angle     = Vector2.Angle(new Vector2(direction.x, direction.y), new Vector2(0, 1));
			if ( direction.x > 0 )
			{
				angle = -angle;
			}
			
			// Rotate user icon across the screen
			locationMarker.localRotation = Quaternion.Euler(0, 0, angle);
		}

		/// <summary>
		/// Maps world x and z onto map x and y by the ratio of map size to terrain size, without
		/// subtracting the terrain's position. For example, terrain 1000x1000 and map 500x500 turn
		/// world (250, y, 800) into (125, 400).
		/// </summary>
		private Vector3 WorldToMap(Vector3 worldPos)
		{
			return new Vector3
			{
				x = worldPos.x / terrainSize.x * mapSize.x,
				y = worldPos.z / terrainSize.z * mapSize.y
			};
		}

		// Loop through AI opponents and create a marker for each;
		private void MakeAIMarkers()
		{
			Player[] players = Configure.Instance.CurrentLevel.Players;
			enemyMarkers = new RectTransform[players.Length];
			enemies = new Transform[enemyMarkers.Length];
			// The loop starts at 1, so index 0, taken to be the local player, stays null in both
			// arrays and Update skips it; 4 players give 3 markers.
			for(int i = 1; i < enemyMarkers.Length; ++i)
			{
				GameObject marker = Instantiate(enemyMarkerPrefab);
				marker.transform.SetParent(locationMarker.transform.parent, false);
				marker.transform.localPosition = Vector3.up * -10000;
				enemyMarkers[i] = marker.GetComponent<RectTransform>();
				marker.transform.SetAsFirstSibling();
				enemies[i] = players[i].transform;
			}
		}

		/// <summary>
		/// Fills the first empty slot; when every slot is taken, the new player gets no marker.
		/// </summary>
		public void AddEnemy(Player enemy)
		{
			// find the first non-active enemy transform, assign it to the new enemy
			for ( int i = 0; i < enemies.Length; ++i )
			{
				if ( enemies[i] == null )
				{
					enemies[i] = enemy.transform;
					return;
				}
			}
		}

		/// <summary>
		/// Clears every slot holding this player's transform and parks its marker off the map
		/// again.
		/// </summary>
		public void RemoveEnemy(Player enemy)
		{
			// find the exact transform, assign it to null and move icon out of view.
			for ( int i = 0; i < enemies.Length; ++i )
			{
				if ( enemies[i] == enemy.transform )
				{
					enemies[i] = null;
					enemyMarkers[i].localPosition = Vector3.up * -10000;
				}
			}
		}
		#endregion
}
