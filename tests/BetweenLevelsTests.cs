using UnityEngine;
using Xunit;

/// <summary>Between levels (job 15): the finish dialog's Next leads to the rate prompt, the buy suggester or the
/// next level.</summary>
public class BetweenLevelsTests
{
	const string Rate = "GUI/DIALOGS/RateMe/";

	/// <summary>Plays level n, runs through its finish, then taps Next.</summary>
	static void FinishAndNext(int n, float seconds = 4f)
	{
		Story.Play(n);
		Story.Finish();
		EngineHost.Seconds(1f);
		TestGame.Tap("GUI/DIALOGS/Finish/Next", seconds);
	}

	[Theory]
	[InlineData(2, 0)]
	[InlineData(6, 1)]    // the rate level, but the player said not to ask again
	public void NextMovesThePinAndLoadsTheNextLevel(int level, int dontAsk)
	{
		TestGame.BootOnMap(s => TestGame.Unlock(s, level));
		PlayerPrefs.SetInt("RateDontAskAgain", dontAsk);
		FinishAndNext(level, 0f);
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel && App.m_Instance.Get<LevelGeneration>().GetLevelIndex() == level + 1, 30 * 30));
		Assert.False(TestGame.Active(Rate + "ButtonLater"));
		Assert.False(TestGame.Active("GUI/DIALOGS/SuggesterToBuy"));
		Assert.Equal((int)MatchStatus.Ready, Defaults.GetLevelData(level + 1).status);
		Assert.Equal(level + 1, PlayerPrefs.GetInt("LastPlayed"));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>The navigation tutorial (job 16): after a level the config names, with something to buy, Next goes to
	/// the menu, where the counters and navigation slide in and the step is recorded.</summary>
	[Fact]
	public void AfterANamedLevelWithSomethingToBuyNextGoesToTheMenuNavigation()
	{
		TestGame.BootOnMap(s => { TestGame.Unlock(s, 1); TestGame.Set(s, CurrencyTypes.Smiles, 30); });
		FinishAndNext(1);   // "GoToMapAfterLevel" names level 2
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel && TestGame.Active("GUIMap/MAP"), 30 * 10));
		Assert.Equal(Defaults.NavigationOrder.PowerUps, App.m_Instance.Get<Defaults>().m_CurrentNavigationTutorialMode);
		Assert.Contains((int)Defaults.NavigationOrder.PowerUps, Defaults.m_StateData.TutorialNavigationCompleted);
		Assert.True(TestGame.Active("GUI/HUD/Navigation/Character"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData("ButtonLater", false, 0)]
	[InlineData("ButtonDontAsk", true, 1)]
	[InlineData("ButtonRate", false, 1)]
	public void TheRatePromptAfterLevelSeven(string button, bool stillOpen, int dontAskAgain)
	{
		TestGame.BootOnMap(s => { TestGame.Unlock(s, 6); TestGame.Set(s, CurrencyTypes.Smiles, 30); });
		FinishAndNext(6);
		Assert.True(TestGame.Active(Rate + "ButtonRate"));
		Assert.False(TestGame.Active("GUI/DIALOGS/SuggesterToBuy"));
		Assert.Equal(0f, Time.timeScale);

		TestGame.Tap(Rate + button);
		if (button == "ButtonRate")
		{
			Assert.Equal("market://details?id=com.example.app", EngineHost.LastOpenedURL);
			EngineHost.ApplicationPause(true);
			EngineHost.ApplicationPause(false);
			EngineHost.Seconds(1f);
		}
		Assert.Equal(stillOpen, TestGame.Active(Rate + "ButtonRate"));
		Assert.Equal(dontAskAgain, PlayerPrefs.GetInt("RateDontAskAgain", 0));
		Assert.Equal(stillOpen ? 0f : 1f, Time.timeScale);
		// The prompt does not go on to the next level (a dead end the code has).
		EngineHost.Seconds(3f);
		Assert.False(App.m_Instance.m_LoadedLevel);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheSuggesterOffersAnAffordableCharacterThenTheNextLevelLoads()
	{
		TestGame.BootOnMap(s => { TestGame.Unlock(s, 2); TestGame.Set(s, CurrencyTypes.Smiles, 30); });
		FinishAndNext(2);
		Assert.True(TestGame.Active("GUI/DIALOGS/SuggesterToBuy/Characters"));
		Assert.False(TestGame.Active("GUI/DIALOGS/SuggesterToBuy/PowerUps"));
		Assert.False(App.m_Instance.m_LoadedLevel);

		TestGame.Tap("GUI/DIALOGS/SuggesterToBuy/Exit", 0f);
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel && App.m_Instance.Get<LevelGeneration>().GetLevelIndex() == 3, 30 * 30));
		Assert.Equal(30, Defaults.GetCurrencyCount(CurrencyTypes.Smiles));
		Assert.Empty(EngineHost.Exceptions);
	}
}
