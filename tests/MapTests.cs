using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Starts for the menu tests: a fresh engine, and a player back on the map after level 0.</summary>
internal static class MenuStart
{
	/// <summary>First start (level 0), level 0 recorded as the finish records it (intro done, 2 stars,
	/// level 1 open, tutorial step, pin on level 1), seed, quit (saves), then the next start on the map.</summary>
	public static string Map(Action seed = null)
	{
		string prefs = TestGame.Fresh();
		Host.Boot(prefs);
		Defaults.SetLvl1IntroFallToChairDone(true);
		TestGame.Get<Defaults>().ChangeLevelData(0, 2, 40, 0, MatchStatus.Won);
		TestGame.Get<Defaults>().ChangeLevelData(1, 0, 0, 0, MatchStatus.Ready);
		LevelTutorial.SetTutorialFinishedForLvl(0);
		PlayerPrefs.SetInt("LastPlayed", 1);
		if (seed != null)
			seed();
		Restart(prefs);
		return prefs;
	}

	/// <summary>Quits (the state is saved) and starts again with the same prefs.</summary>
	public static void Restart(string prefs)
	{
		Host.Command("quit", TextWriter.Null);
		TestGame.Fresh();
		Host.Boot(prefs);
	}

	/// <summary>Taps path and runs a second of frames (slide tweens end); false if nothing was there to tap.</summary>
	public static bool Tap(string path)
	{
		bool tapped = EngineHost.Tap(path);
		EngineHost.Seconds(1);
		return tapped;
	}

	public static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1);
	}

	public static int Currency(string key) { return TestGame.Get<Defaults>().GetCurrencyCount(key); }
}

/// <summary>The world map (job 5), the quit and no-internet dialogs and the back button's routing (job 38).</summary>
public class MapTests
{
	const string Map = "GUIMap/MAP/Content/";

	[Fact]
	public void MapShowsSavedLevelsAndTheOpenLevelLoads()
	{
		MenuStart.Map();
		Assert.True(TestGame.Active(Map + "Level0/StarOFF2/StarON"));
		Assert.False(TestGame.Active(Map + "Level0/StarOFF3/StarON"));
		Assert.False(TestGame.Active(Map + "Level0/Rays"));
		Assert.True(TestGame.Active(Map + "Level1/UnLocked"));
		Assert.True(TestGame.Active(Map + "Level1/Rays"));
		Assert.True(TestGame.Active(Map + "Level2/Locked"));
		Assert.False(TestGame.Active(Map + "Level2/StarOFF1"));
		RectTransform pin = EngineHost.FindNoCreate(Map + "Pin").GetComponent<RectTransform>();
		Assert.Equal(new Vector2(550, 150), pin.anchoredPosition);

		Assert.True(EngineHost.Tap(Map + "Level1"));
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel, 30 * 10));
		EngineHost.Frames(Host.ReactFrames);

		Assert.Empty(EngineHost.Exceptions);
		Assert.Equal(1, TestGame.Get<LevelGeneration>().GetLevelIndex());
		Assert.True(TestGame.Get<Levels>().IsPlaying());
		Assert.False(TestGame.Active("GUIMap/MAP"));
		Assert.Equal(1, PlayerPrefs.GetInt("LastPlayed"));
	}

	[Fact]
	public void LockedLevelOrNoLivesLoadsNothing()
	{
		MenuStart.Map(() =>
		{
			Defaults.m_StateData.LivesAndConfig.CurrentHealth = 0;
			TestGame.Get<Defaults>().SetLastLevelFailedTime();
		});
		MenuStart.Tap(Map + "Level2");
		Assert.False(TestGame.Get<DialogLives>().IsOpened());
		Assert.True(TestGame.Get<DialogWorldSelection>().m_EnabledClicks);

		MenuStart.Tap(Map + "Level1");
		EngineHost.Seconds(3);
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(TestGame.Get<DialogLives>().IsOpened());
		Assert.False(App.m_Instance.m_LoadedLevel);
		Assert.True(TestGame.Active("GUIMap/MAP"));
	}

	[Fact]
	public void BackClosesTheOpenDialogAndOnTheMapAsksToQuit()
	{
		MenuStart.Map();
		MenuStart.Back();
		Assert.True(TestGame.Get<DialogQuitApp>().IsOpened());
		Assert.False(TestGame.Active("GUI/HUD/Navigation"));
		MenuStart.Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/QuitApp"));
		Assert.True(TestGame.Active("GUI/HUD/Navigation"));

		// The gem store over the character dialog it came from: back closes the store, which returns there.
		MenuStart.Tap("GUI/HUD/Navigation/Character");
		MenuStart.Tap("GUI/DIALOGS/Character/ScrollRect/Content/Character1/Buy/BuyButton");
		Assert.True(TestGame.Get<DialogGemStore>().IsOpened());
		MenuStart.Back();
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));
		MenuStart.Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/Character"));

		foreach (string open in new[] { "GUI/HUD/Navigation/PowerUp", "GUI/HUD/Navigation/Collection", "GUI/HUD/Navigation/DailyTasks", "GUI/HUD/Settings" })
		{
			Assert.True(MenuStart.Tap(open));
			MenuStart.Back();
			Assert.True(TestGame.Active("GUI/HUD/Navigation"));
			Assert.False(TestGame.Get<DialogPowerUp>().IsOpened() || TestGame.Get<DialogCollections>().IsOpened()
				|| TestGame.Get<DialogDailyTasks>().IsOpened() || TestGame.Get<DialogSettings>().IsOpened());
		}
		Assert.False(EngineHost.QuitRequested);
		MenuStart.Back();
		MenuStart.Tap("GUI/DIALOGS/QuitApp/ButtonQuitApp");
		Assert.True(EngineHost.QuitRequested);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OfflineTheStoreShowsNoInternetWhichOnlyClosesAndComesBack()
	{
		MenuStart.Map();
		Application.internetReachability = NetworkReachability.NotReachable;
		MenuStart.Tap("GUI/HUD/Diamonds");
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.True(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		MenuStart.Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));

		// Short of gems for a character: the no-internet dialog stands for the store and returns to the characters.
		MenuStart.Tap("GUI/HUD/Navigation/Character");
		MenuStart.Tap("GUI/DIALOGS/Character/ScrollRect/Content/Character1/Buy/BuyButton");
		Assert.True(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		MenuStart.Tap("GUI/DIALOGS/NoInternetConnection/ButtonQuitApp");
		Assert.False(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));
		Assert.False(EngineHost.QuitRequested);
		MenuStart.Tap("GUI/DIALOGS/Character/Exit");

		// Online again, the store opened from the HUD closes to the map.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		MenuStart.Tap("GUI/HUD/Diamonds");
		MenuStart.Tap("GUI/DIALOGS/GemStore/Exit");
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.False(TestGame.Active("GUI/DIALOGS/Character"));
		Assert.True(TestGame.Active("GUI/HUD/Navigation"));
		Assert.Empty(EngineHost.Exceptions);
	}
}
