/*
 * Pause popup shown during a competition. It freezes offline play, suspends key bindings and game
 * sound, and fills a panel with competition info, the local player's catch and walking stats, and
 * the time left. Awake places start, market and player markers on the map image by scaling world
 * x/z into map-local coordinates. Start builds the text sections and raises the static onPause
 * event. Continuing restores the time scale and raises onUnpause, while OnDisable undoes the key
 * and sound changes made in Awake. Confirm popups offer a forfeit, which stops networking and
 * returns to the main menu, or a level restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using NorvaDex;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PauseScene : PopupScreen
{
	public GameObject textPrefab;
	public GameObject subCategoryPrefab;
	public GameObject textContent;
	public GameObject restartButton;
	public GameObject settingsButton;
	public Text timerText;
	public LoadLevelMap mapLoader;
	public Image playerPointer;
	[SerializeField] private RectTransform startMarker;
	[SerializeField] private RectTransform marketMarker;
	[SerializeField] private GameObject mapInfoButton;

	/// <summary>
	/// Both events start with an empty handler so they can be raised without a null check. Because
	/// they are static, subscribers stay attached across pause screens.
	/// </summary>
	public static event System.Action onPause = delegate { }, onUnpause = delegate { };

	void Awake()
	{
		// Tournament rounds cannot be restarted from here, and Start also hides the button when
		// online.
		if (Game.CurrentCompetition.isTournament) {
			restartButton.SetActive(false);
		}

		// Keys and game sound stay suspended until OnDisable turns them back on.
		KeyBindings.Instance.EnableKeys(false);
		SoundTable.Instance.SetGamePaused(true);

		this.mapLoader.LoadMapImage(string.Empty);

		Transform playerTransform = Configure.Instance.CurrentLevel.LocalPlayer.transform;
		this.startMarker.transform.localPosition = WorldToMap(Configure.Instance.CurrentLevel.GetComponent<StartEndArea>().position);
		this.marketMarker.localPosition = WorldToMap(Configure.Instance.CurrentLevel.MarketPosition);
		this.playerPointer.transform.localPosition = WorldToMap(playerTransform.position);
		// Uses the player's horizontal facing (x, z) as the image's up direction, so the arrow
		// turns with the player on the map.
		this.playerPointer.transform.LookAt(this.playerPointer.transform.position + Vector3.forward, new Vector3(playerTransform.forward.x, playerTransform.forward.z, 0f).normalized);
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// The VR raycaster is enabled only while this popup is the active screen.
		this.SetVRTKRaycaster(true);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this.SetVRTKRaycaster(false);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		SoundTable.Instance.SetGamePaused(false);
		KeyBindings.Instance.EnableKeys(true);
	}

	private Vector3 WorldToMap(Vector3 worldPos)
	{
		float mapWidth = this.mapLoader.MapWidth;
		float mapHeight = this.mapLoader.MapHeight;
		float maxWidth = 250;
		// The active terrain's width is preferred; a level without one falls back to the level's
		// own terrain size.
		if (Terrain.activeTerrain) {
			maxWidth = Terrain.activeTerrain.terrainData.size.x;
		} else {
			maxWidth = Configure.Instance.CurrentLevel.TerrainSize.x;
		}
		// Maps world x/z to coordinates centred on the map image, dividing both axes by the
		// terrain width. For example, a width of 500 and a 200x200 map put world (250, 125) at (0,
		// -50).
		Vector3 position = new Vector3(worldPos.x / maxWidth * mapWidth - mapWidth/2, worldPos.z / maxWidth * mapHeight - mapHeight/2, 0f);
		return position;
	}

	public override void Start()
	{
		base.Start();
		if (Configure.Instance.IsOnline) {
			restartButton.SetActive(false);
		}
		UpdateContent();

		if (!Configure.Instance.IsOnline) {
			// Online games keep running for the other players, so only offline play is frozen.
			Time.timeScale = 0.0f;
		}
		
		onPause();
	}

	public void OnContinue()
	{
		// This is set every time; in online play it was never changed from 1.
		Time.timeScale = 1.0f;
		base.OnBackButton();
		UISoundEffects.Instance.PlayOneShot("general_menu_change_1_end");

		onUnpause();
	}
	public override void OnBackButton() {
		OnContinue();
	}
	public void OnExit()
	{
		// The competition is quit only when the confirmation popup closes with OK.
		ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_CONFIRM_FORFEIT", "#POPUP_CONFIRM_FORFEIT").OnClose += delegate (bool ok) {
			if (ok)
				QuitCompetition();
		};
	}

	public void ShowMapDetails()
	{
		string mapId = Game.CurrentCompetition.mapInfo.mapId;
		if (string.IsNullOrEmpty(mapId))
			return;
		int competitionType = (int)Game.CurrentCompetition.competitionType;
		int timeLimit = Game.CurrentCompetition.competitionTime;
		PopupMapInfo popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo");
		if (Configure.Instance.VR){
			this.SetVRPopupAsDialog(popup);
		}
		// When the competition type value is 1, 0 is passed in place of the time limit.
		popup.Initialize(mapId, (competitionType != 1) ? timeLimit : 0);
	}
	public void OnSettings()
	{
		var popup = ScreenManager.Instance.PushPopup("PopupSettings");

		if(Configure.Instance.VR){
			// In VR this screen hides while the settings popup is open and reappears when it
			// closes, whatever the result.
			transitionAnimator.Play("Hide");
			this.SetVRPopupAsDialog(popup);
			popup.OnClose += (bool ok) => {
				transitionAnimator.Play("Show");
			};
		}
	}

	private void QuitCompetition()
	{
		//SoundManager.Instance is DontDestroyOnLoad, so set it's parent to something that gets unloaded
		SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
		// A host stops both server and client; otherwise a connected client disconnects on its
		// own.
		if (NetworkServer.active)
		{
			NetworkManager.singleton.StopHost();
		}
		else if (NetworkManager.singleton.IsClientConnected())
		{
			NetworkManager.singleton.StopClient();
		}
		Time.timeScale = 1.0f;
		// The time scale is restored before the level's own quit runs and data is saved, then the
		// main menu replaces the scene.
		Configure.Instance.CurrentLevel.QuitCompetition();

		DataManager.Instance.Save();

		ScreenManager.Instance.ReplaceScene("MainMenuScene");
	}

	private void UpdateContent()
	{
		// Old children are destroyed so repeated calls don't stack sections. Destroy is deferred,
		// so the count taken first stays valid for GetChild.
		int childs = textContent.transform.childCount;
		for (int i = 0; i < childs; ++i) {
			GameObject.Destroy(textContent.transform.GetChild(i).gameObject);
		}

		CaughtFish[] fish = Configure.Instance.CurrentLevel.LocalPlayer.CaughtFishes;

		// Sections appear in this call order: competition, fish caught, then general stats; the
		// timer is a separate label.
		UpdateCompetition();
		UpdateFishCaught(fish);
		UpdateGeneralStats();
		UpdateTimeLeft();
	}

	private Transform AddSubCategory(string title)
	{
		GameObject sub = Instantiate(subCategoryPrefab) as GameObject;
		// Passing false keeps the prefab's local layout under the content object instead of
		// preserving its world position.
		sub.transform.SetParent(textContent.transform, false);
		sub.GetComponent<LabelWithDetails>().Title = title;

		return sub.transform;
	}

	private LabelWithDetails AddToSubCategory(Transform subCategory)
	{
		GameObject go = Instantiate(textPrefab) as GameObject;
		go.transform.SetParent(subCategory, false);

		return go.GetComponent<LabelWithDetails>();
	}

	private void UpdateTimeLeft()
	{
		timerText.text = Game.CurrentCompetition.TimeLeftString;
	}

	private void UpdateCompetition()
	{
		Transform subCategory = AddSubCategory(Translate.String("#COMPETITION"));
		
		LabelWithDetails ldMap = AddToSubCategory(subCategory);
		ldMap.Title = Translate.String("#MAP");
		ldMap.Label = Game.CurrentCompetition.mapInfo.mapName;

		LabelWithDetails ldGameMode = AddToSubCategory(subCategory);
		ldGameMode.Title = Translate.String("#MODE");

		if (Game.CurrentCompetition.isTournament) {
			// Shows the round as a 1-based index over the total, so index 1 of 3 competitions
			// shows 2/3.
			ldGameMode.Label = string.Format("{0} {1}/{2}", Translate.String("#TOURNAMENT_LOWER"),
			                                 (Game.CurrentTournament.CurrentCompetitionIndex + 1),
			                                 Game.CurrentTournament.GetCompetitions().Length);
		} else {
			ldGameMode.Label = Translate.String("#SINGLE_GAME");
		}

		LabelWithDetails ldGameType = AddToSubCategory(subCategory);
		ldGameType.Title = Translate.String("#GAME_TYPE_LOWER");
		// The translation key is #COMPETITION_ followed by the enum value's name in upper case.
		ldGameType.Label = Translate.String("#COMPETITION_" + Game.CurrentCompetition.competitionType.ToString().ToUpper());
	}

	private void UpdateGeneralStats()
	{
		Transform subCategory = AddSubCategory(Translate.String("#GENERAL_STATS"));

		LabelWithDetails ldWalked = AddToSubCategory(subCategory);
		ldWalked.Title = Translate.String("#DISTANCE_WALKED");
		// The cast throws if the local player is not a UserPlayer, the type that carries these
		// stats.
		ldWalked.Label = Formatter.Distance(((UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer).DistanceWalked);

		LabelWithDetails ldDrilled = AddToSubCategory(subCategory);
		ldDrilled.Title = Translate.String("#HOLES_DRILLED");
		ldDrilled.Label = ((UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer).HolesDrilled.ToString();
	}

	private void UpdateFishCaught(CaughtFish[] fish)
	{
		// Counts are kept per species display name and stored as floats, so two types with the
		// same name share one row.
		Dictionary<string, float> additional = new Dictionary<string, float>();

		Transform subCategory = AddSubCategory(Translate.String("#FISH_CAUGHT_UPPER"));

		float totalWeight = 0f;
		int totalCount = 0;

		// Each fish adds its Size to the total weight and one to the count. Three fish of one kind
		// at 0.2 each give weight 0.6, amount 3 and a species row showing 3.
		for (int i = 0; i < fish.Length; ++i) {
			string name = FishStats.GetFishName(fish[i].Type);
			if (additional.ContainsKey(name)) {
				additional[name] += 1f;
				totalWeight += fish[i].Size;
				++totalCount;
			}
			else {
				additional.Add(name, 1f);
				totalWeight += fish[i].Size;
				++totalCount;
			}
		}
		LabelWithDetails ldCount = AddToSubCategory(subCategory);
		ldCount.Title = Translate.String("#WEIGHT");
		ldCount.Label = Formatter.FishWeight(totalWeight);

		LabelWithDetails ldWeight = AddToSubCategory(subCategory);
		ldWeight.Title = Translate.String("#AMOUNT");
		ldWeight.Label = totalCount.ToString();
		
		// Dictionary enumeration order is not guaranteed, so species rows may not follow catch
		// order.
		foreach (KeyValuePair<string, float> kvp in additional) {
			LabelWithDetails ld = AddToSubCategory(subCategory);
			ld.Title = kvp.Key;
			ld.Label = kvp.Value.ToString();
		}
	}
	
	public void OnRestart() {
		var popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_RESTART_LEVEL", "#POPUP_RESTART_LEVEL");
		if (Configure.Instance.VR) {
			this.SetVRPopupAsDialog(popup);
		}
		popup.OnClose += delegate(bool ok) {
			if (ok) {
				// On confirm, the luck timer and time scale are reset and the competition is
				// restarted before the level scene is reloaded.
				Configure.Instance.luckTimer = 0f;
				Time.timeScale = 1f;
				//SoundManager.Instance is DontDestroyOnLoad, so set it's parent to something that gets unloaded
				SoundManager.Instance.transform.parent = ScreenManager.Instance.transform;
				Game.CurrentCompetition.Restart();
				// Removes the local player controller with id 1 before the scene is replaced.
				ClientScene.RemovePlayer(1);
				LoadingScene.Load();
				ScreenManager.Instance.ReplaceScene(Configure.Instance.ActiveLevel);
			}
		};
	}
}
