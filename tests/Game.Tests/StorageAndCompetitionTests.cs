using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StorageAndCompetitionTests
{
    [Fact]
    public void SavedSectionsComeBackThroughDataManagerLoad()
    {
        string folder = GameFixture.Boot();
        GameFixture.Frames(2);
        UserPlayerConfigure.UserName = "Tester";
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        inventory.AddGear("#ROD_2");
        inventory.EquipItem("#ROD_2");
        inventory.EquipItem("#JIG_MOR_1");
        inventory.Money = 1234;
        AchievementManager.Instance.HolesDrilled = 7;
        AchievementManager.Instance.CompetitionsWon = 2;
        AchievementManager.Instance.CompetitionCompleted(false);
        TournamentSetup.Instance.GetTournament("#TOURNAMENT_1").record = 3;
        DataManager.Instance.Save();
        Assert.True(File.Exists(Path.Combine(folder, "IceLakesData.bytes")));

        // A new run on the same data folder: its Game loads the save file.
        TournamentSetup.Instance.GetTournament("#TOURNAMENT_1").record = 0;
        GameFixture.Boot(folder);

        inventory = UserPlayerConfigure.Instance.UserInventory;
        Assert.Equal("Tester", UserPlayerConfigure.UserName);
        Assert.Equal(1234, inventory.Money);
        Assert.True(inventory.Contains("#ROD_2"));
        Assert.Equal("#ROD_2", inventory.EquippedRod);
        Assert.Equal("#JIG_MOR_1", inventory.EquippedJig);
        Assert.Equal(20, inventory.GetConsumableAmount("#BAIT_1"));
        Assert.Equal(7, AchievementManager.Instance.HolesDrilled);
        Assert.Equal(2, AchievementManager.Instance.CompetitionsWon);
        Assert.Equal(1, AchievementManager.Instance.CompetitionsCompleted);
        Assert.Equal(3, TournamentSetup.Instance.GetTournament("#TOURNAMENT_1").record);
    }

    [Theory]
    [InlineData(CompetitionType.Total_Weight, "Big")]
    [InlineData(CompetitionType.Total_Amount, "Many")]
    [InlineData(CompetitionType.Total_Amount_Smelt, "Many")]
    public void CompetitionStatsRanksPlayersByTheCompetitionType(CompetitionType type, string winner)
    {
        Engine.Reset();
        Engine.DataPath = GameFixture.NewDataFolder();
        Game.CurrentCompetition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, type, Season.Winter, 5, false);
        CompetitionStats stats = CompetitionStats.Instance;
        stats.Clear();
        stats.AddPlayer("Many", Enumerable.Repeat(new CaughtFish(Fishes.Smelt, 30f, 1.1f), 3).ToArray(), false);
        stats.AddPlayer("Big", new[] { new CaughtFish(Fishes.Smelt, 100f, 1.3f) }, false);
        stats.AddPlayer("Gone", Enumerable.Repeat(new CaughtFish(Fishes.Pike, 9000f, 1.8f), 4).ToArray(), true);

        string[] ranking = stats.GetPlayerResults().Select(p => p.name).ToArray();

        Assert.Equal(winner, ranking[0]);
        Assert.Equal("Gone", ranking[2]);
    }
}
