/// <summary>
/// One rule of an achievement: it holds when stat valAName has reached stat valBName (the target, e.g. the studs an
/// unlock needs, kept as a stat so that screens can show it).
/// </summary>
public class AchievementRulePair
{
	public string valAName;
	public string valBName;

	internal bool Holds(AchievementStats stats)
	{
		return stats.GetStatFloat(valAName) >= stats.GetStatFloat(valBName);
	}
}
