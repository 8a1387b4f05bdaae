/// <summary>
/// Initialize replaces the shared LeaderboardManager instance with this subclass, which keeps the
/// base download and upload behavior.
/// </summary>
public class SteamLeaderboards : LeaderboardManager
{
    public static void Initialize()
    {
        LeaderboardManager.instance = new SteamLeaderboards();
    }
}
