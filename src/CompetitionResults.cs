/*
 * Builds the results screen shown after a competition. Start reads the per-player results from
 * CompetitionStats and creates one ResultsListObject row for each. It assigns shared positions,
 * pays coins or tournament points, updates achievements and the biggest-fish label, then saves.
 * The static reward functions compute coins from bout time, rank and player count, and the
 * single-player version delegates to the multiplayer one. On a dedicated server the UI work is
 * skipped and a coroutine moves to the next map before continuing. OnContinue, also reached from
 * the back button, routes to the tournament screens, the online lobby or the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorvaDex;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CompetitionResults : GameScreen
{
	[SerializeField] private Text mapName;
	[SerializeField] private Text gameType;
	[SerializeField] private Text time;
	[SerializeField] private Text biggestFishLabel;
	[SerializeField] private Text playerPosition;
	[SerializeField] private Text coinsEarned;
	[SerializeField] private Transform listContent;
	[SerializeField] private GameObject listObjectPrefab;
	[Space(10)]
	public Image rewardIcon;
	public Sprite sprite_first;
	public Sprite sprite_second;
	public Sprite sprite_third;
	public Sprite sprite_fourth;
	public float listAnimationInterval = 0.1f;
	public float listAnimationDelay = 5f;

	public override void Start() {
		base.Start();

		// A dedicated server skips all UI, reward and achievement work here and only moves on to
		// the next map.
		if(Configure.Instance.Dedicated) {
			StartCoroutine(BeginNextCompetition());
			return;
		}

		// Remove old results
		for (int i = listContent.childCount - 1; i >= 0; --i)
			Destroy(listContent.GetChild(i).gameObject);

		// Populate top of scene
		mapName.text = Game.CurrentCompetition.mapInfo.mapName;
		time.text = string.Format("{0} {1}", Game.CurrentCompetition.competitionTime, Translate.String("#MINUTES"));

		int type = (int)Game.CurrentCompetition.competitionType;
		// The competition type's enum value is used as the index into the translation table.
		gameType.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[type];

		// Populate player result list

		CompetitionType ctype = Game.CurrentCompetition.competitionType;

		CompetitionStats.PlayerResults[] results = CompetitionStats.Instance.GetPlayerResults();
		string biggestFishHolder = string.Empty;
		// Later fish must exceed this fresh CaughtFish's Size; if none does, the holder stays
		// empty and the label is cleared after the loop.
		CaughtFish biggestFish = new CaughtFish();

		Debug.Log("Initializing results, array length:" + results.Length);

		for (int i = 0, position = 1; i < results.Length; i++) {
			GameObject go = Instantiate(listObjectPrefab) as GameObject;
			ResultsListObject entry = go.GetComponent<ResultsListObject>();
			// Row animations are staggered: with the default values, row 0 waits 5 s and row 3
			// waits 0.1*3+5 = 5.3 s.
			entry.PlayAnimation(this.listAnimationInterval * i + this.listAnimationDelay);

			CompetitionStats.PlayerResults result = results[i];
			bool isPlayer = result.name == UserPlayerConfigure.UserName;

			// Handle biggest fish
			for (int j = 0; j < result.fishes.Length; ++j) {
				// The comparison is strictly greater, so among fish of equal size the first one
				// found keeps the title.
				if (result.fishes[j].Size > biggestFish.Size) {
					biggestFish = result.fishes[j];

					if (isPlayer)  biggestFishHolder = UserPlayerConfigure.UserName;
					else           biggestFishHolder = result.name;
				}
			}

			//Determine the position of a player
			if (i > 0) { 
				// Equal scores share a position, and a new score takes the row index plus one, so
				// scores 10, 10, 8 rank 1, 1, 3.
				if (result.GetScore(ctype) != results[i - 1].GetScore(ctype)) {
					position = i + 1;
				}
			}

			// Handle reward rank_text
			string reward = "-";

			// A DNF or a non-positive score marks the row disqualified and earns nothing. This
			// runs before Init, which then leaves the DNF/DNQ rank text in place.
			if (result.didNotFinish) {
				entry.Disqualified(Translate.String("#DNF"));
			} else if (result.GetScore(ctype) <= 0f) {
				entry.Disqualified(Translate.String("#DNQ"));
			} else {
				// Achievement handling
				if (isPlayer && position == 1) {
					AchievementManager.Instance.CompetitionsWon++;
					if (Game.CurrentCompetition.timeOfDay == TimeOfDay.Night) {
						AchievementManager.Instance.CompetitionsWon_Night++;
					}
				}

				// Rewarding
				if (Game.CurrentCompetition.isTournament) {
					// Positions beyond the end of the points table are clamped to its last entry,
					// so every lower finisher gets that value.
					int points = TournamentSetup.TOURNAMENT_POINTS_TABLE[Mathf.Clamp(position - 1, 0, TournamentSetup.TOURNAMENT_POINTS_TABLE.Length - 1)];
					if (points > 0) reward = "" + points + " p";
					// Points are added for every qualifying entry, not only for the local player.
					AddTournamentPoints(result.name, points);
					entry.RemoveCoinIcon();
				} else {
					int money;
					if (Configure.Instance.IsOnline) {
						money = SingleGameReward_MultiPlayer(Game.CurrentCompetition.competitionTime, position, results.Length);
					} else {
						money = SingleGameReward_SinglePlayer(Game.CurrentCompetition.competitionTime, position);
					}
					if (money > 0)  reward = money.ToString();

					if (isPlayer) {
						// Coins go only to the local inventory; the other rows just display their
						// amount.
						UserPlayerConfigure.Instance.UserInventory.AddMoney(money);
						if (position <= 3 && Game.CurrentCompetition.competitionTime >= 180) {
							AchievementManager.Instance.Top3InLongestCompetition();
						}
					}
				}
			}

			// Handle player highlight
			bool disqualified = result.GetScore(ctype) <= 0;
			if (isPlayer) {
				AchievementManager.Instance.CompetitionCompleted(result.didNotFinish || disqualified);

				string message = string.Empty;
				if (result.didNotFinish) {
					message = Translate.String ("#DNF");
				} else if (disqualified) {
					message = Translate.String ("#DNQ");
				}
				entry.PlayerHilight(result.didNotFinish || disqualified, message);
			}
			// In tournaments these labels are left untouched here, and coinsEarned is later
			// overwritten with the running tournament score.
			if (isPlayer && !Game.CurrentCompetition.isTournament) {
				coinsEarned.text = reward;
				if (result.didNotFinish || disqualified) {
					coinsEarned.text = "0";
					rewardIcon.sprite = this.sprite_fourth;
					playerPosition.text = "-";
				} else switch (position) {
					case 1:
						playerPosition.text = "" + position + Translate.String("#ORDINAL_1");
						rewardIcon.sprite = this.sprite_first;
						break;
					case 2:
						playerPosition.text = "" + position + Translate.String("#ORDINAL_2");
						rewardIcon.sprite = this.sprite_second;
						break;
					case 3:
						playerPosition.text = "" + position + Translate.String("#ORDINAL_3");
						rewardIcon.sprite = this.sprite_third;
						break;
					default:
						playerPosition.text = "" + position + Translate.String("#ORDINAL_4");
						rewardIcon.sprite = this.sprite_fourth;
						break;
				}
			}
			// The rank text passed here is ignored for rows already marked as disqualified.
			entry.Init("" + position, result.name,
			           Formatter.FishWeight(result.GetWeight(ctype)),
			           result.GetAmount(ctype).ToString(),
			           reward);
				
			go.transform.SetParent(listContent);
			// Resets the scale that SetParent kept from world space, so the row matches the list's
			// scale.
			go.transform.localScale = Vector3.one;
		} 
		// Biggest fish handling

		if (string.IsNullOrEmpty(biggestFishHolder)) {
			biggestFishLabel.text = string.Empty;
		} else {
			biggestFishLabel.text = string.Format("{0} - {1} {2}",
				biggestFishHolder,
				Formatter.FishWeight(biggestFish.Size),
				FishStats.GetFishName(biggestFish.Type)
			);
			if (biggestFishHolder == UserPlayerConfigure.UserName) {
				AchievementManager.Instance.GotBiggestFish();
			}
			// The tournament is told about this competition's biggest fish, whoever holds it.
			if (Game.CurrentCompetition.isTournament) {
				Game.CurrentTournament.CheckBiggestFish(biggestFishHolder, biggestFish.Size, (int)biggestFish.Type);
			}
		}

		if (Game.CurrentCompetition.isTournament) {
			coinsEarned.text = (Game.CurrentTournament.scores[UserPlayerConfigure.UserName]).ToString();
		}

		// Persists the money and achievement counters changed above.
		DataManager.Instance.Save();
	}

	public static int SingleGameReward_SinglePlayer(int competitionTime, int rank) {
		// A player count of 900 makes the reward factor clamp to 1, so no headcount reduction
		// applies.
		return SingleGameReward_MultiPlayer(competitionTime, rank, 900);
	}

	public static int SingleGameReward_MultiPlayer(int competitionTime, int rank, int playerAmount) {

		int limit = 4;
		int characterFactor = 5;
		int timeIndex = 0;

		// This is evaluated while timeIndex is still 0, giving ((0-1)/2)+1 = 0+1 = 1 under integer
		// division.
		int curmod = ((timeIndex - 1) / 2) + 1;

		// timeIndex becomes the position of competitionTime in BOUT_TIMES, or stays 0 when no
		// entry matches.
		for (int i = 0; i < CompetitionSetup.Instance.BOUT_TIMES.Length; ++i) {
			if (competitionTime == CompetitionSetup.Instance.BOUT_TIMES[i]) {
				timeIndex = i;
				break;
			}
		}

		int reward = competitionTime * characterFactor;
		// Example with curmod 1: time 180 at index 2 and rank 1 give a base of 180*5 = 900 plus a
		// bonus of (2+(4-1))*250 = 1250, so 2150. A negative bonus for low ranks is dropped rather
		// than subtracted.
		int bonus = ((timeIndex + ((limit) - rank) * curmod)*250);

		if (bonus > 0) {
			reward += bonus;
		}

		// Reward factor
		float rewardFactor = Mathf.Clamp01(Mathf.Pow(4f*playerAmount/14f, 2f)); // 1 when 4+ players

		return (int)(reward * rewardFactor);
	}

	public void AddTournamentPoints(string name, int points) {
		Game.CurrentTournament.AddPoints(name, points);
	}

	public override void OnBackButton() {
		OnContinue();
	}
	/// <summary>
	/// Shared by the continue button, the back button and the dedicated-server coroutine.
	/// </summary>
	public void OnContinue()
	{
		if (Game.CurrentCompetition.isTournament) {
			OnContinueTournament();
		} else {
			OnContinueSingle();
		}
	}

	private void OnContinueTournament() {
		if (Game.CurrentTournament.hasTournamentEnded) {
			ScreenManager.Instance.PopScene();
			ScreenManager.Instance.PushScene("FinalTournamentResults");
		} else {
			ScreenManager.Instance.PopScene();
			ScreenManager.Instance.PushScene("CurrentTournament");
		}
	}

	private void OnContinueSingle() {
		// The results screen is popped before the lobby or the main menu replaces the scene.
		ScreenManager.Instance.PopScene();
		if (Configure.Instance.IsOnline) {
			ScreenManager.Instance.ReplaceScene("OnlineLobby");
		} else {
			ScreenManager.Instance.ReplaceScene("MainMenuScene");
		} 	
	}

	private IEnumerator BeginNextCompetition() {
		// Waits half a second after requesting the next map before leaving the results screen.
		DedicatedServer.NextMap();

		yield return new WaitForSeconds(0.5f);
		
		OnContinue();
	}
}
