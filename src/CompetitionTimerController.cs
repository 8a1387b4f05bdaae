/*
 * Turns the competition timer text to hurryColor once a timed competition has 60 seconds or less
 * left. Free competitions skip both the check and the subscription. ChangeColor can run twice
 * without harm.
 */
using NorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class CompetitionTimerController : MonoBehaviour {

	public Color hurryColor;

	// Use this for initialization
	void Start () {
		if (Game.CurrentCompetition.competitionType == CompetitionType.Free) {
			return;
		}

		if (Game.CurrentCompetition.timeLeft <= 60) {
			this.ChangeColor();
		}
		LevelScene.On60SecondsLeft += ChangeColor;
	}

	private void OnDestroy() {
		LevelScene.On60SecondsLeft -= ChangeColor;
	}
	
	private void ChangeColor() {
		// Any Gradient on this object is switched off first so that the plain Text color is what
		// shows.
		NorvaDex.Gradient grad = this.GetComponent<NorvaDex.Gradient>();
		if (grad) {
			grad.enabled = false;
		}
		this.GetComponent<Text>().color = this.hurryColor;
	}
}
