/*
 * Drives the tournament menu screen. Awake resolves the tournament, falling back to the first
 * configured one, and takes its current competition. It then resets the timer, fills the
 * competition and ranking lists, and loads the lake's name, map, background and info text. The
 * buttons start the competition by storing it in Game and replacing the scene with the lake's
 * level, or forfeit after a confirmation popup. Two toggle handlers write the fish-fight setting
 * to Configure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NorvaDex;

// Class handling tournament competition menu screen
public class CurrentTournamentScene : GameScreen {

	[SerializeField]
	private Transform competitionsContent;				// Competition list

	[SerializeField]
	private Image lakeMap;								// Displayed lake map

	[SerializeField]
	private GameObject competitionPrefab;

	[SerializeField]
	private TournamentMapSettings mapSettings;

	[SerializeField]
	private LoadLevelMap mapLoader;

	[SerializeField]
	private Text lakeNameLabel, competitionTypeLabel;

	[SerializeField]
	private Transform rankingsContent;

	[SerializeField]
	private GameObject rankingsObjectPrefab;

	[SerializeField]
	private Text competitionInfoBox;

	[SerializeField]
	private Image background;

	private Competition currentCompetition;
	private Tournament currentTournament;

	[SerializeField]
	private Toggle fishFightToggle;

	[SerializeField]
	private Text fishFightVR;

	[SerializeField]
	private GameObject mobileFishfightObject, pcFishfightObject;

	void Awake () {
		currentTournament = Game.CurrentTournament;

		if (currentTournament == null) {
			currentTournament = TournamentSetup.Instance.GetTournaments()[0];
			Debug.Log("CurrentTournament " + currentTournament);
		}

		currentCompetition = currentTournament.GetCurrentCompetition();
		// competitionTime is in minutes and timeLeft in seconds, so 20 becomes 1200.
		currentCompetition.timeLeft = currentCompetition.competitionTime * 60;
		mapSettings.SetUp(currentCompetition);

		PopulateCompetitionsList();
		PopulateRankingsList();

		lakeNameLabel.text = currentCompetition.mapInfo.mapName;
		competitionTypeLabel.text = currentCompetition.TypeString;
		mapLoader.LoadMapImage(currentCompetition.mapInfo.mapId);

		background.LoadSpriteFromResources("Levels/Backgrounds/" + currentCompetition.mapInfo.mapId);

		// The info text is chosen by the competition type's enum value used as an array index.
		competitionInfoBox.text = CompetitionSetup.Instance.COMPETITION_INFO_TRANSLATIONS[(int)currentCompetition.competitionType];

		// Set the toggle values
		fishFightVR.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
		fishFightToggle.isOn = Configure.Instance.FishFights;
	}

	public override void Start() {
		base.Start();

		// This screen always shows the mobile fish-fight control and hides the PC one.
		mobileFishfightObject.SetActive(true);
		pcFishfightObject.SetActive(false);

	}

	public void OnStart() {
		Configure.Instance.IsOnline = false;
		currentTournament.StartCompetition();
		// Only the fallback case stores the tournament; one already set in Game is left as is.
		if (Game.CurrentTournament == null) { 
			Game.CurrentTournament = currentTournament;
		}
		Game.CurrentCompetition = currentCompetition;
		Configure.Instance.ActiveLevel = currentCompetition.mapInfo.mapId;
		LoadingScene.Load();
		// The lake's map id doubles as the scene name to load.
		ScreenManager.Instance.ReplaceScene(Configure.Instance.ActiveLevel);

	}

	// User clicked the forfeit button
	public void OnForfeit() {
		PopupScreen cancelPopup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_FORFEIT_CONFIRM", "#POPUP_CONFIRM_FORFEIT", string.Empty);

		if(Configure.Instance.VR) {
			this.SetVRPopupAsDialog(cancelPopup);
		}

		// Handle user response
		cancelPopup.OnClose += ok => {
			if (ok) {
				Forfeit();
			} 
		};
	}

	// Actually handle forfeiting
	private void Forfeit() {
		// Clears and saves the tournament before leaving, so the main menu no longer finds one in progress.
		TournamentSetup.ClearTournament();
		DataManager.Instance.Save();

		OnBackButton ();
	}

	// Back button, return to tournament overview
	public override void OnBackButton() {
		ScreenManager.Instance.ReplaceScene("MainMenuScene");
	}

	// Show a popup with competition details
	public void ShowCompetitionInfo () {
		PopupMapInfo popup = (PopupMapInfo)ScreenManager.Instance.PushPopup("PopUpMapInfo", string.Empty, string.Empty, string.Empty);
		popup.Initialize(currentCompetition.mapInfo.mapId, -1);
	}

	// List each scheduled competition
	private void PopulateCompetitionsList() {
		Competition[] arr = currentTournament.GetCompetitions();

		for(int i = 0; i < arr.Length; i++) {
			GameObject competitionRow = Instantiate<GameObject>(competitionPrefab);
			CompetitionListObject listObject = competitionRow.GetComponent<CompetitionListObject>();
			listObject.Init(arr[i].mapInfo.mapName, (i - currentTournament.CurrentCompetitionIndex));
			competitionRow.transform.SetParent(competitionsContent);
			// Resets the scale after parenting, because SetParent keeps the world scale and so
			// changes the local scale under the UI container.
			competitionRow.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Copies the scores, sorts them by score from highest to lowest and adds a row for each. The
	/// player whose name matches the user's name is highlighted.
	/// </summary>
	private void PopulateRankingsList() {
		var sortedDict = new List<KeyValuePair<String,int>>();
		foreach(var score in currentTournament.scores) {
			sortedDict.Add(score);
		}

		sortedDict.Sort(delegate (KeyValuePair<string, int> first, KeyValuePair<string, int> second) {
						return second.Value.CompareTo(first.Value);
				});

		// Equal scores share a rank
		int rank = 1;

		for( int i = 0 ; i < sortedDict.Count; i++) {
			// Ties share a rank and the next different score skips ahead. Scores 100, 90, 90, 80
			// get ranks 1, 2, 2, 4, because rank is reset to i + 1 only when the score changes.
			if (i > 0 && sortedDict[i].Value != sortedDict[i - 1].Value) {
				rank = i + 1;
			}

			GameObject rankingRow = Instantiate<GameObject>(rankingsObjectPrefab);
			RankingListObject rankingObject = rankingRow.GetComponent<RankingListObject>();
			string playerName = sortedDict[i].Key;
			rankingObject.Init(rank, playerName, sortedDict[i].Value);

			if (playerName.Equals(UserPlayerConfigure.UserName)) {
				rankingObject.Hilight();
			}

			rankingRow.transform.SetParent(rankingsContent);
			rankingRow.transform.localScale = Vector3.one;
		}

	}

	/// <summary>
	/// Flips the setting and refreshes the on/off label.
	/// </summary>
	public void ToggleFishFight() {
		Configure.Instance.FishFights = !Configure.Instance.FishFights;
		fishFightVR.text = Translate.String(Configure.Instance.FishFights ? "#ON" : "#OFF");
	}

	/// <summary>
	/// Sets the setting from the toggle's value; the label is not updated here.
	/// </summary>
	public void ToggleFishFight(bool ok) {
		Configure.Instance.FishFights = ok;
	}
}
