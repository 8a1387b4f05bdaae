/*
 * Fills three labels for one competition. Time of day and season come from CompetitionSetup arrays
 * indexed by the competition's enum values, and the duration is shown with the translated minutes
 * word.
 */
using UnityEngine;
using UnityEngine.UI;
public class TournamentMapSettings : MonoBehaviour 
{

	[SerializeField]
	private Text dayTimeLabel;
	[SerializeField]
	private Text competitionTimeLabel;
	[SerializeField]
	private Text seasonLabel;

	public void SetUp(Competition comp)
	{
		dayTimeLabel.text = CompetitionSetup.Instance.DAY_TIME[(int)comp.timeOfDay];
		competitionTimeLabel.text = string.Format("{0} {1}", comp.competitionTime, NorvaDex.Translate.String("#MINUTES"));
		seasonLabel.text = CompetitionSetup.Instance.SEASONS[(int)comp.season];
	}
}
