/*
 * Fills a map information popup with the map's fish species, its maximum depth, the heaviest catch
 * recorded on it and a reward table. Initialize runs each part in turn. A competitionTime of zero
 * or more builds the per-place rewards of one competition, while the default of -1 lists the
 * current tournament's rewards instead. Reward lines are prefab instances placed under a
 * container, and the container is emptied before it is refilled so that repeated calls don't stack
 * lines.
 */
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;
using SQLite;

public class PopupMapInfo : PopupWithOkSubmit
{
    public Text fishList, depthLabel, biggestFish;
    public GameObject rewardsLine, rewardsLinePrefab;
    public Transform rewardsLineContainer;
    public GameObject scrollBar;

    public void Initialize(string mapID, int competitionTime = -1)
    {
        InitFishList(mapID);
        depthLabel.text = Formatter.Distance(CompetitionSetup.Instance.GetMapByID(mapID).maxDepth);

        InitBiggestFish(mapID);

        if (competitionTime >= 0)
        {
            InitRewards(mapID, competitionTime);
        }
        else
        {
            
            InitTournamentRewards();
        }
    }

    /// <summary>
    /// Joins the species names with commas and spaces, so two fish give "A, B"; an empty array
    /// leaves the text empty.
    /// </summary>
    void InitFishList(string mapID)
    {
        Fish[] fishes = FishStats.GetFishArray(mapID);
        string fishNames = string.Empty;
        for (int i = 0; i < fishes.Length; i++)
        {
            if (i > 0)
            {
                fishNames += ", ";
            }
            fishNames += fishes[i].Name;
        }
        fishList.text = fishNames;
    }

    /// <summary>
    /// Reads the map's records from the statistics database and keeps the heaviest one; on equal
    /// weights the first record read wins. If there are no records, or no weight above zero, a dash
    /// is shown.
    /// </summary>
    void InitBiggestFish(string mapID)
    {
        var dbConn = DatabaseConnection.GetConnection("FishStatistics.db", true);

        TableQuery<FishStatistic> records = dbConn.LoadFromMap(mapID);
        if (records == null || records.Count() == 0)
        {
            biggestFish.text = "-";
            return;
        }

        int count = records.Count();
        int biggestFishID = -1;
        float largestWeight = -1;

        for (int i = 0; i < count; i++)
        {
            FishStatistic record = records.ElementAt(i);
            if (record.Weight > largestWeight)
            {
                biggestFishID = record.FishID;
                largestWeight = record.Weight;
            }
        }

        if (largestWeight > 0)
        {
            biggestFish.text = FishStats.GetFishName((Fishes)(biggestFishID)) + " - " + Formatter.FishWeight(largestWeight);
        }
        else
        {
            biggestFish.text = "-";
        }

    }

    void InitRewards(string mapID, int competitionTime)
    {
        TournamentInfoLine line = null;

        // Zero minutes means free fishing, which gets one explanatory line and no scroll bar.
        if (competitionTime == 0)
        {
            ClearRewardsContainer();
            scrollBar.SetActive(false);
            line = CreateLine(rewardsLineContainer);
            line.number.enabled = true;
            line.number.horizontalOverflow = HorizontalWrapMode.Overflow;
            line.number.text = Translate.String("#FREE_FISHING_REWARD_INFO");
            line.mapName.enabled = false;
            line.coin.enabled = false;
        }
        else
        {
            ClearRewardsContainer();

            line = CreateLine(rewardsLineContainer);
            line.number.enabled = true;
            line.number.horizontalOverflow = HorizontalWrapMode.Overflow;
            line.number.text = Translate.String("#COMPETITION_REWARD_DEPENDS_ON_LENGTH");
            line.mapName.enabled = false;
            line.coin.enabled = false;

            // Shows at most six places. The loop stops at the first place whose reward equals the
            // next place's reward, because from there on the value is shared and the rest line
            // shows it once. With rewards 100, 50, 20, 20 the table reads 1st 100, 2nd 50, then
            // the rest line.
            for (int i = 0; i < 6; i++)
            {
                int reward = 0;
                int nextReward = 0;

                // Online, the rewards also depend on how many players the network manager lists.
                if (Configure.Instance.IsOnline)
                {
                    int playerCount = (UnityEngine.Networking.NetworkManager.singleton as MyNetworkManager).PlayerList.Length;
                    reward = CompetitionResults.SingleGameReward_MultiPlayer(competitionTime, i + 1, playerCount);
                    nextReward = CompetitionResults.SingleGameReward_MultiPlayer(competitionTime, i + 2, playerCount);
                }
                else
                {
                    reward = CompetitionResults.SingleGameReward_SinglePlayer(competitionTime, i + 1);
                    nextReward = CompetitionResults.SingleGameReward_SinglePlayer(competitionTime, i + 2);
                }

                if(nextReward == reward)
                {
                    break;
                }

                line = CreateLine(rewardsLineContainer);
                // The ordinal suffix key is clamped to 4, so place 4 and every later place share
                // the same suffix.
                line.number.text = (i + 1) + Translate.String("#ORDINAL_" + Mathf.Clamp(i + 1, 1, 4));
                line.mapName.text = reward.ToString();
                line.mapName.enabled = true;
            }

            // The rest line shows the reward for place 10 as the value for every place not listed.
            line = CreateLine(rewardsLineContainer);
            line.number.text = Translate.String("#REST");

            if (Configure.Instance.IsOnline)
            {
                int playerCount = (UnityEngine.Networking.NetworkManager.singleton as MyNetworkManager).PlayerList.Length;
                line.mapName.text = CompetitionResults.SingleGameReward_MultiPlayer(competitionTime, 10, playerCount).ToString();
            }
            else
            {
                line.mapName.text = CompetitionResults.SingleGameReward_SinglePlayer(competitionTime, 10).ToString();
            }




            line.mapName.enabled = true;
        }
    }

    /// <summary>
    /// SetParent with false keeps the prefab's local layout instead of its world position, so the
    /// line fits into the container.
    /// </summary>
    TournamentInfoLine CreateLine(Transform parent)
    {

        GameObject go = null;
        go = Instantiate(rewardsLinePrefab) as GameObject;
        go.transform.SetParent(parent, false);

        return go.GetComponent<TournamentInfoLine>();
    }

    void InitTournamentRewards()
    {
        Tournament t = Game.CurrentTournament;
        // Without a current tournament, the reward line and the scroll bar are hidden and nothing
        // is built.
        if (t == null)
        {
            scrollBar.SetActive(false);
            rewardsLine.SetActive(false);
            return;
        }

        ClearRewardsContainer();

        GameObject go = null;
        TournamentInfoLine line = null;
        for (int i = 0; i < t.Rewards.Length; i++)
        {
            go = Instantiate(rewardsLinePrefab) as GameObject;
            go.transform.SetParent(rewardsLineContainer, false);
            line = go.GetComponent<TournamentInfoLine>();

            line.number.text = (i + 1) + Translate.String("#ORDINAL_" + Mathf.Clamp(i + 1, 1, 4));
            line.mapName.text = t.Rewards[i].ToString();
            line.mapName.enabled = true;
        }
    }


    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during the loop and
    /// every old line is removed.
    /// </summary>
    void ClearRewardsContainer()
    {
        for (int i = 0; i < rewardsLineContainer.childCount; i++)
        {
            Destroy(rewardsLineContainer.GetChild(i).gameObject);
        }
    }
}
