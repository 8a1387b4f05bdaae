/*
 * Shows or hides its object once, at Start, based on the current competition's time of day and the
 * four inspector flags.
 */
using UnityEngine;

public class DayTimeToggle : MonoBehaviour {
    public bool morning = true;
    public bool noon = true;
    public bool evening = true;
    public bool night = true;

    void Start() {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        // If the matching flag is false, the object deactivates itself, and this script never
        // turns it back on.
        switch (Game.CurrentCompetition.timeOfDay) {
            case TimeOfDay.Morning:
                gameObject.SetActive(morning);
                break;
            case TimeOfDay.Noon:
                gameObject.SetActive(noon);
                break;
            case TimeOfDay.Evening:
                gameObject.SetActive(evening);
                break;
            case TimeOfDay.Night:
                gameObject.SetActive(night);
                break;
            default:
                break;
        }
    }
}
