public static class WaypointLinks
{
	public const int TOTAL_NUM_LINKS_PER_POS = 8;	// links of each LevelMap position, one per direction
}
