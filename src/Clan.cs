public static class Clan
{
	// NGUI colour codes by clan level, from level 1 up; higher levels keep the last colour.
	static readonly string[] levelColors = { "ffffff", "7cd34f", "3fa9f5", "b05ee8", "f7931e", "e53935" };

	public static string LevelToColor(byte level)
	{
		int i = level < 1 ? 0 : level - 1;
		return levelColors[i < levelColors.Length ? i : levelColors.Length - 1];
	}
}
