/// <summary>
/// Holds the per-level data array; the empty constructor leaves Levels null.
/// </summary>
public class LevelConfig {
	public LevelData[] Levels;

	public LevelConfig ()
	{
	}
}
