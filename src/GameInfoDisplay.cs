/*
 * Writes two lines about the current game when the scene starts. The first gives the tournament
 * progress, free fishing or single game. The second gives the competition type's text, taken from
 * CompetitionSetup.
 */
using NorvaDex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameInfoDisplay : MonoBehaviour {

	public Text info1, info2;
	
	// Use this for initialization
	void Start () {
		Competition competition = Game.CurrentCompetition;

		if (competition.isTournament) {
			// The index is zero-based, so the first of three competitions shows as 1/3.
			info1.text = string.Format("{0} {1}/{2}", Translate.String("#TOURNAMENT_LOWER"), Game.CurrentTournament.CurrentCompetitionIndex + 1, Game.CurrentTournament.GetCompetitions().Length);
		}else {
			if (competition.competitionType == CompetitionType.Free) {
				info1.text = Translate.String("#FREE_FISHING");
			}else {
				info1.text = Translate.String("#SINGLE_GAME");
			}
		}

		
		// The array is indexed by the competition type's integer value.
		info2.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)competition.competitionType];
	}
	
}
