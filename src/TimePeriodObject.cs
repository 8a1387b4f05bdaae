/*
 * On Awake, checks whether today falls inside any of the assigned yearly date windows. If it does,
 * it activates activateObjects and deactivates disableObjects; if not, it does the reverse. With
 * no dates assigned it only logs a warning and changes nothing.
 */
using System;
using UnityEngine;

public class TimePeriodObject : MonoBehaviour {
    [SerializeField]
    GameObject[] activateObjects;

    [SerializeField]
    GameObject[] disableObjects;

    [SerializeField]
    TimePeriod[] activeDates;

    void Awake() {
        if(activeDates.Length == 0) {
            Debug.LogWarning("Missing active dates for object " + this.gameObject, this.gameObject);
            return;
        }

        //Construct TimeStructs to DateTimes
        DateTime now = DateTime.Now;

        bool setactive = false;

        for (int i = 0; i < activeDates.Length; i++) {
            if (activeDates[i] == null) continue;
            TimePeriod.TimeStruct date = activeDates[i].date;
            // Both bounds use the current year, so a window ending on 28 February still matches
            // until 23:59:59 on that day.
            DateTime start = new DateTime(now.Year, date.startMonth, date.startDay, 0, 0, 0, now.Kind);
            DateTime end = new DateTime(now.Year, date.endMonth, date.endDay, 23, 59, 59, now.Kind);

            if (start <= end ? (now >= start && now <= end) : (now >= start || now <= end)) {
                setactive = true;
                break;
            }
        }

        for (int i = 0; i < activateObjects.Length; i++) {
            if (activateObjects[i]) {
                activateObjects[i].SetActive(setactive);
            }
        }
        for (int i = 0; i < disableObjects.Length; i++) {
            if (disableObjects[i]) {
                disableObjects[i].SetActive(!setactive);
            }
        }
    }
}
