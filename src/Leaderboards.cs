/*
 * Holds one leaderboard row (LeaderboardEntry) and the UI component that shows it. SetEntry turns
 * the packed date into day, month and year text, and picks either a map name or a fish name for
 * the middle column based on the board type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public struct LeaderboardEntry
{
    public int rank;
    public string user;
    /// <summary>
    /// A packed integer that SetEntry reads as year × 10000 + month × 100 + day.
    /// </summary>
    public int date;
    public string map;
    public int score;
    public bool isMe;
    public ulong id;
    public int fishID;
    public string leaderboard;
    public override string ToString()
    {
        // For example, rank 3, user "x" and score 120 give "3. x - 120".
        return String.Format("{0}. {1} - {2}", rank, user, score);
    }
}

public class LeaderboardListItem : MonoBehaviour
{
    [SerializeField]
    private Text rank;
    [SerializeField]
    private Text user;
    [SerializeField]
    private Text date;
    [SerializeField]
    private Text map;
    [SerializeField]
    private Text weight;
    [SerializeField]
    private Image avatar;

    public void SetEntry(LeaderboardEntry entry, int entryType)
    {
        rank.text = entry.rank + ".";
        user.text = entry.user;
        // For example, 70512 gives day 12, month 5 and year 7, shown as "12.5.7".
        date.text = string.Format("{0}.{1}.{2}", entry.date % 100, (entry.date / 100) % 100, entry.date / 10000);
        // A FISH board shows where the catch was made and a MAP or ALL board shows which fish. Any
        // other type leaves the text unchanged.
        if (entryType == Leaderboard.FISH)
        {
            map.text = CompetitionSetup.Instance.GetMapByID(entry.map).mapName;
        }
        else if (entryType == Leaderboard.MAP || entryType == Leaderboard.ALL)
        {
            map.text = FishStats.GetFish((Fishes)entry.fishID).Name;
        }
        weight.text = Formatter.FishWeight(entry.score);
        if (entry.isMe)
        {
            // Highlights the player's own row by jumping the Animator to the "PlayerState" state.
            GetComponent<Animator>().Play("PlayerState");
        }
    }
}
