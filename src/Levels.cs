public class Levels : MainComponent
{
	public bool IsPlaying()
	{
		return Get<LevelGeneration> ().IsGenerating () || Get<EndlessGeneration> ().IsGenerating ();
	}

	/// <summary>
	/// Endless mode means the endless generator runs while the level generator does not.
	/// </summary>
	public bool IsPlayingEndless()
	{
		return !Get<LevelGeneration> ().IsGenerating () && Get<EndlessGeneration> ().IsGenerating ();
	}

	public bool isPlayingMultiplayer()
	{
		return !Get<LevelGeneration> ().IsGenerating () && Get<MultiplayerGeneration> ().IsGenerating ();
	}

	/// <summary>
	/// Level 0 is always open; other levels are open only when Available or Finished.
	/// </summary>
	public bool IsLevelLocked(int level)
	{
		if (level == 0) return false;
		LevelsStateData l = Defaults.GetLevelData (level);
		return !(l.status == (int)LevelMenuState.Available || l.status == (int)LevelMenuState.Finished);
	}

	/// <summary>
	/// Walks up from level 0 until data is missing or a level is locked and returns the last open
	/// index, so the result is at least 0.
	/// </summary>
	public static int GetMaxUnlockedLevel()
	{
		int l = 0;
		while(true)
		{
			LevelsStateData dat = Defaults.GetLevelData (l);
			bool alwaysTrue = dat != null && (dat.status == (int)LevelMenuState.Available || dat.status == (int)LevelMenuState.Finished);
			if(l==0)
				alwaysTrue = true;
			if(dat == null || !alwaysTrue)
			{
				l--;
				break;
			}
			l++;

		}
		return l;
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
		LevelsStateData lsd = Defaults.GetLevelData (level);
		return Defaults.GetLevelData (level).currenciesEarned.value;
	}
}
