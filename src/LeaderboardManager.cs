using UnityEngine;
using System;

public class LeaderboardManager
{
    protected static LeaderboardManager instance;
    public static LeaderboardManager Instance
    {
        get
        {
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

    public virtual void DownloadLeaderboard(string boardName, Action<LeaderboardEntry[], int> callback, LeaderboardType leaderboardType, int page)
    {

    }

    public virtual void UploadScore(string map ,Fishes fish, float fishSize)
    {

    }
    
}
