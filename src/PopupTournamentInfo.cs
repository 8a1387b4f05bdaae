/*
 * Fills the tournament information popup with three lists built from one line prefab. The first
 * list has one line per competition with its map, translated game type and length in minutes. The
 * second is a single line with the player count, and the third has one line per placement reward
 * with a coin icon. InitPopup clears all three lists first, so it can be called again for another
 * tournament.
 */
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;

public class PopupTournamentInfo : PopupScreen
{
    [SerializeField]
    private Transform competitions, players, rewards;
    [SerializeField]
    private GameObject linePrefab;

    public void InitPopup(Tournament tournament)
    {
        ClearContent(competitions);
        ClearContent(players);
        ClearContent(rewards);

        Competition[] comps = tournament.GetCompetitions();
        TournamentInfoLine line = null;

        for (int i = 0; i < comps.Length; i++)
        {
            line = CreateLine(competitions);

            line.number.text = (i + 1).ToString() + ".";
            line.mapName.text = comps[i].mapInfo.mapName;
            // The numeric value of the competition type indexes the translation array, so the
            // array must follow the enum's order.
            line.gameType.text = CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)comps[i].competitionType];
            line.time.text = comps[i].competitionTime.ToString() + " " + Translate.String("#MIN");

            line.coin.enabled = false;
        }

        line = CreateLine(players);
        line.number.text = tournament.PlayerAmount.ToString();
        line.coin.enabled = false;

        for (int i = 0; i < tournament.Rewards.Length; i++)
        {
            line = CreateLine(rewards);
            line.number.text = (i + 1) + Translate.String("#ORDINAL_" + Mathf.Clamp(i + 1, 1, 4));
            line.mapName.text = tournament.Rewards[i].ToString();
            line.coin.enabled = true;
        }
    }

    TournamentInfoLine CreateLine(Transform parent)
    {
        GameObject go = null;
        go = Instantiate(linePrefab) as GameObject;
        go.transform.SetParent(parent, false);

        return go.GetComponent<TournamentInfoLine>();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the loop visits every existing child.
    /// </summary>
    void ClearContent(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }
}
