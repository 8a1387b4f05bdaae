/// <summary>
/// Three leaderboard scopes; a default-initialised value (0) is GLOBAL.
/// </summary>
public enum LeaderboardType
{
	GLOBAL,
	AROUND,
	FRIENDS
}
