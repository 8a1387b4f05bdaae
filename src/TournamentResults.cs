/*
 * Builds the results screen for the tournament that just ended. Awake clears old rows, ranks all
 * scores, pays the player's prize and updates the tournament's best rank, then sums the player's
 * catches for fish count, total weight and biggest fish. The tournament is cleared last, after
 * everything has read it, and the ranking step calls DataManager's save. Leaving the screen clears
 * the tournament setup and returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using NorvaDex;
using UnityEngine.UI;

public class TournamentResults : GameScreen
{

    [SerializeField]
    Text tournamentName;

    [SerializeField]
    Text fishAmount;

    [SerializeField]
    Text fishWeight;

    [SerializeField]
    Text biggestFish;

    [SerializeField]
    Text playerPosition;

    [SerializeField]
    Text playerReward;

    [SerializeField]
    Text playerPoints;

    [SerializeField]
    Image rewardIcon;

    public Sprite sprite_first;
    public Sprite sprite_second;
    public Sprite sprite_third;
    public Sprite sprite_fourth;

    [SerializeField]
    Transform listContent;

    [SerializeField]
    GameObject listObjectPrefab;

    public float listAnimationInterval = 0.1f;
    public float listAnimationDelay = 5f;

    void Awake()
    {
        ClearList();

        var currentTournament = Game.CurrentTournament;

        // With no tournament the list stays empty and no text is filled.
        if (currentTournament == null) return;
        PopulateRankings(currentTournament);

        tournamentName.text = currentTournament.Name;
        // Holds the largest catch; it is replaced only by a strictly larger size, so the first of
        // equal fish is kept.
        CaughtFish fish = new CaughtFish();

        // If the player has no entry, the fish count and weight texts stay as they were.
        if (currentTournament.PlayerFishes.ContainsKey(UserPlayerConfigure.UserName))
        {
            List<CaughtFish[]> playerCatches = currentTournament.PlayerFishes[UserPlayerConfigure.UserName];

            if (playerCatches.Count > 0)
            { 
                int fishCount = 0;
                float totalWeight = 0f;
                for (int i = 0; i < playerCatches.Count; i++)
                {
                    CaughtFish[] fishes = playerCatches[i];

                    for (int j = 0; j < fishes.Length; j++)
                    {
                        totalWeight += fishes[j].Size;

                        if (fish.Size < fishes[j].Size)
                        {
                            fish = fishes[j];
                        }
                        fishCount++;
                    }


                }

                fishAmount.text = fishCount.ToString();
                fishWeight.text = Formatter.FishWeight(totalWeight);
            }
            else
            {
                fishAmount.text = "-";
                fishWeight.text = "-";
                biggestFish.text = "-";
            }
            
        }

        // The biggest-fish text is written only when a catch larger than zero was found.
        if(fish.Size > 0f)
        {
            biggestFish.text = string.Format("{0} {1}", Formatter.FishWeight(fish.Size), FishStats.GetFishName(fish.Type));
        }

        // Runs last because the steps above read this tournament's data.
        currentTournament.Clear();
    }

    void PopulateRankings(Tournament tournament)
    {
        List<KeyValuePair<string, int>> valuePair = new List<KeyValuePair<string, int>>();

        foreach(KeyValuePair<string, int> pair in tournament.scores)
        {
            valuePair.Add(pair);
        }

        // Compare reverses the order, so the highest score comes first.
        valuePair.Sort(Compare);

        string[] tourneyPlayers = new string[valuePair.Count];
        int[] score = new int[tourneyPlayers.Length];

        for (int i = 0; i < valuePair.Count; i++)
        {
            tourneyPlayers[i] = valuePair[i].Key;
            score[i] = valuePair[i].Value;
        }

        // Only the top four become rows, but the loop goes through every score so the player's
        // placing and reward are found even below fourth.
        int listAmount = score.Length;
        if (listAmount > 4) listAmount = 4;
        int rank = 1;
        for (int i = 0; i < score.Length; i++)
        {
            string playerName = tourneyPlayers[i];
            bool isPlayer = playerName.Equals(UserPlayerConfigure.UserName);

            // Standard competition ranking: scores 10, 10, 7 get ranks 1, 1, 3.
            if(i > 0 && score[i] != score[i - 1])
            {
                rank = i + 1;
            }
            int reward = 0; 

            // Tied players share the same reward, and a score of zero earns nothing even at a
            // rewarded rank; rank 2 takes Rewards[1].
            if (rank <= tournament.Rewards.Length && score[i] > 0)
            {
                reward = tournament.Rewards[rank - 1];

                if (isPlayer)
                {
                    UserPlayerConfigure.Instance.UserInventory.AddMoney(reward);

                    if(score[i] == tournament.MaxPoints)
                    {
                        AchievementManager.Instance.PerfectTournament();
                    }
                }
            }

            if (isPlayer)
            {
                playerReward.text = Formatter.Money(reward);
                playerPoints.text = score[i].ToString();

                // record keeps the best rank ever reached; zero or below means none yet.
                if (tournament.record <= 0)
                {
                    tournament.record = rank;
                }
                else
                {
                    if(rank < tournament.record)
                    {
                        tournament.record = rank;
                    }
                }

                string ordNo = string.Empty;

                switch (rank)
                {
                    case 1:
                        ordNo = 1 + Translate.String("#ORDINAL_1");
                        rewardIcon.sprite = sprite_first;
                        break;
                    case 2:
                        ordNo = 2 + Translate.String("#ORDINAL_2");
                        rewardIcon.sprite = sprite_second;
                        break;
                    case 3:
                        ordNo = 3 + Translate.String("#ORDINAL_3");
                        rewardIcon.sprite = sprite_third;
                        break;
                    // Ranks from four up share the fourth suffix key and sprite.
                    default:
                        ordNo = rank + Translate.String("#ORDINAL_4");
                        rewardIcon.sprite = sprite_fourth;
                        break;
                }
                playerPosition.text = ordNo;
            }



            if (i >= listAmount) continue;

            GameObject listObject = (GameObject)Instantiate(listObjectPrefab);
            ResultsListObject listComp = listObject.GetComponent<ResultsListObject>();
            // Rows start one after another: with the defaults, row 2 gets 0.1 * 2 + 5 = 5.2.
            listComp.PlayAnimation(listAnimationInterval * i + listAnimationDelay);
            if (isPlayer)
            {
                listComp.Hilight();
            }
           
            listComp.Init((string.Empty + rank), playerName, string.Empty, reward + (string.Empty), score[i] + " " + Translate.String("#POINTS_TOURN"));
            listObject.transform.SetParent(listContent);
            // Reset after SetParent, which keeps world scale by default, so the row matches the
            // list's scale.
            listObject.transform.localScale = Vector3.one;
        }

        // Saves after the money and record updates above.
        DataManager.Instance.Save();
    }
    void ClearList()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indexes stay valid
        // while looping.
        for(int i = 0; i < listContent.childCount; i ++)
        {
            Destroy(listContent.GetChild(i).gameObject);
        }
    }

    public override void OnBackButton()
    {
        TournamentSetup.ClearTournament();

        ScreenManager.Instance.ReplaceScene("MainMenuScene");
    }

    int Compare(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        return b.Value.CompareTo(a.Value);
    }
}
