/// <summary>
/// Answers game-mode and level-progress questions. The mode is read from which generator is
/// running, with level generation taking precedence, so endless and multiplayer count only while it
/// is idle. Lock state, score and earnings come from Defaults level data.
/// </summary>
public class Levels : MainComponent
{
	public bool IsPlaying()
	{
		return Get<LevelGeneration> ().IsGenerating () || Get<EndlessGeneration> ().IsGenerating ();
	}

	public bool IsPlayingEndless()
	{
		return !Get<LevelGeneration> ().IsGenerating () && Get<EndlessGeneration> ().IsGenerating ();
	}

	public bool isPlayingMultiplayer()
	{
		return !Get<LevelGeneration> ().IsGenerating () && Get<MultiplayerGeneration> ().IsGenerating ();
	}

	public bool IsLevelLocked(int level)
	{
		if (level == 0) return false;
		LevelsStateData data = Defaults.GetLevelData (level);
		return !(data.status == (int)LevelMenuState.Available || data.status == (int)LevelMenuState.Finished);
	}

	public static int GetMaxUnlockedLevel()
	{
		// Walks up from level 0 while data exists and is Available or Finished (level 0 needs only
		// data), then returns the last such index; e.g. levels 0–2 open and 3 locked gives 2, and
		// no data for level 0 gives -1.
		int level = 0;
		while(true)
		{
			LevelsStateData data = Defaults.GetLevelData (level);
			bool isOpen = data != null && (data.status == (int)LevelMenuState.Available || data.status == (int)LevelMenuState.Finished);
			if(level==0)
				isOpen = true;
			if(data == null || !isOpen)
			{
				level--;
				break;
			}
			level++;

		}
		return level;
	}

	public bool IsLevelFinished(int level)
	{
		return Defaults.GetLevelData (level).status == (int)LevelMenuState.Finished;
	}
	
	public int GetStartCount(int level)
	{
		return Defaults.GetLevelData (level).score;
	}
	
	public int GetHighScore(int level)
	{
		return Defaults.GetLevelData (level).currenciesEarned.value;
	}
}
