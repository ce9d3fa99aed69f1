/// <summary>
/// A leaderboard is either local or global.
/// </summary>
public enum LeaderboardType
{
	LOCAL,
	GLOBAL,
}
