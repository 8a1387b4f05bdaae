/*
 * Asset holding a yearly date window as a start and end day and month, edited in the inspector
 * within calendar ranges.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "Date", menuName = "TimePeriod")]
public class TimePeriod : ScriptableObject {

    // 15.02 - 28.02 would mean enabling object between those days
    // Possible because dates at the game are not at realtime,
    // so we're working with fixed days.
    [Serializable]
    public struct TimeStruct {
        [Header("Start")]
        [Range(1, 31)]
        public int startDay;

        [Range(1, 12)]
        public int startMonth;

        [Range(1, 31)]
        [Header("End")]
        public int endDay;

        [Range(1, 12)]
        public int endMonth;
    }
    /// <summary>
    /// No year is stored, so whatever reads this window has to supply one.
    /// </summary>
    public TimeStruct date;
}
