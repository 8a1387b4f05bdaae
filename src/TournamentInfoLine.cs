/*
 * A row of texts and a coin icon used in reward and tournament lists. Awake blanks all four texts
 * when the row is created, so any column the caller doesn't fill stays empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoLine : MonoBehaviour
{
    public Text number, mapName, gameType, time;
    public Image coin;

    void Awake()
    {
        time.text = gameType.text = mapName.text = number.text = string.Empty;
    }
}
