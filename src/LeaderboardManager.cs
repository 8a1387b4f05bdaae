/*
 * Lazily created singleton that the leaderboard screen talks to. It turns a Fishes value into its
 * enum name and passes a string board name through unchanged. Its download answers at once with an
 * empty list and a maximum of 0, and its upload does nothing. A subclass takes over by assigning
 * instance before the first access.
 */
using UnityEngine;
using System;

public class LeaderboardManager
{
    protected static LeaderboardManager instance;
    public static LeaderboardManager Instance
    {
        get
        {
            // Created only if nothing has assigned instance yet. Otherwise the subclass set there
            // is returned.
            if (instance == null)
            {
                instance = new LeaderboardManager();
            }
            return instance;
        }
    }

    //Fish info
    public static string GetBoardName(Fishes fish)
    {
        string boardName = fish.ToString();
        return boardName;
    }

    public static string GetBoardName(string board)
    {
        return board;
    }

    // No leaderboard service here: the board comes back empty.
    public virtual void DownloadLeaderboard(string boardName, Action<LeaderboardEntry[], int> callback, LeaderboardType leaderboardType, int page)
    {
        // The callback runs synchronously, before DownloadLeaderboard returns.
        callback(new LeaderboardEntry[0], 0);
    }

    public virtual void UploadScore(string map ,Fishes fish, float fishSize)
    {

    }
    
}
