/*
 * Checks the world map, the quit and no-internet dialogs and back-button routing by booting the
 * game headless onto the map and tapping UI paths. Back presses Escape and then runs a second of
 * engine time so transitions finish before the asserts. The tests pin down which dialog each back
 * or close returns to, and that only the quit dialog's button sets EngineHost.QuitRequested.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The world map (job 5), the quit and no-internet dialogs and the back button's routing (job 38).</summary>
public class MapTests
{
	const string Map = "GUIMap/MAP/Content/";

	static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Seconds(1);
	}

	[Fact]
	public void MapShowsTheSavedStarsLocksRaysAndPin()
	{
		// With level 0 passed, the map shows two of its three stars and no rays. Level 1 is
		// unlocked with rays, level 2 is locked with no stars, and the pin sits at (550, 150).
		TestGame.BootOnMap(TestGame.PastLevel0);
		Assert.True(TestGame.Active(Map + "Level0/StarOFF2/StarON"));
		Assert.False(TestGame.Active(Map + "Level0/StarOFF3/StarON"));
		Assert.False(TestGame.Active(Map + "Level0/Rays"));
		Assert.True(TestGame.Active(Map + "Level1/UnLocked"));
		Assert.True(TestGame.Active(Map + "Level1/Rays"));
		Assert.True(TestGame.Active(Map + "Level2/Locked"));
		Assert.False(TestGame.Active(Map + "Level2/StarOFF1"));
		RectTransform pin = EngineHost.FindNoCreate(Map + "Pin").GetComponent<RectTransform>();
		Assert.Equal(new Vector2(550, 150), pin.anchoredPosition);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LockedLevelOrNoLivesLoadsNothing()
	{
		// Zero health with the fail time set to now means no life comes back while the test runs.
		TestGame.BootOnMap(s =>
		{
			TestGame.PastLevel0(s);
			s.LivesAndConfig.CurrentHealth = 0;
			s.LivesAndConfig.LastLevelFailedTime = DateTime.Now.ToString("yyyy MM dd HH mm ss");
		});
		// A locked level ignores the tap. No lives dialog opens and map clicks stay enabled.
		TestGame.Tap(Map + "Level2");
		Assert.False(TestGame.Get<DialogLives>().IsOpened());
		Assert.True(TestGame.Get<DialogWorldSelection>().m_EnabledClicks);

		// An unlocked level with no lives opens the lives dialog instead of loading, and the map
		// stays up.
		TestGame.Tap(Map + "Level1");
		EngineHost.Seconds(3);
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(TestGame.Get<DialogLives>().IsOpened());
		Assert.False(App.m_Instance.m_LoadedLevel);
		Assert.True(TestGame.Active("GUIMap/MAP"));
	}

	[Fact]
	public void BackClosesTheOpenDialogAndOnTheMapAsksToQuit()
	{
		TestGame.BootOnMap(TestGame.PastLevel0);
		// Back on the bare map opens the quit dialog and hides the navigation. A second back
		// closes it and brings the navigation back.
		Back();
		Assert.True(TestGame.Get<DialogQuitApp>().IsOpened());
		Assert.False(TestGame.Active("GUI/HUD/Navigation"));
		Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/QuitApp"));
		Assert.True(TestGame.Active("GUI/HUD/Navigation"));

		// The gem store over the character dialog it came from: back closes the store, which returns there.
		TestGame.Tap("GUI/HUD/Navigation/Character");
		// Buying a character with the starting gems opens the gem store, so the starting balance
		// falls short of that price.
		TestGame.Tap("GUI/DIALOGS/Character/ScrollRect/Content/Character1/Buy/BuyButton");
		Assert.True(TestGame.Get<DialogGemStore>().IsOpened());
		Back();
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));
		Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/Character"));

		// Each HUD dialog closes with a single back and leaves none of the four open.
		foreach (string open in new[] { "GUI/HUD/Navigation/PowerUp", "GUI/HUD/Navigation/Collection", "GUI/HUD/Navigation/DailyTasks", "GUI/HUD/Settings" })
		{
			TestGame.Tap(open);
			Back();
			Assert.True(TestGame.Active("GUI/HUD/Navigation"));
			Assert.False(TestGame.Get<DialogPowerUp>().IsOpened() || TestGame.Get<DialogCollections>().IsOpened()
				|| TestGame.Get<DialogDailyTasks>().IsOpened() || TestGame.Get<DialogSettings>().IsOpened());
		}
		Assert.False(EngineHost.QuitRequested);
		Back();
		TestGame.Tap("GUI/DIALOGS/QuitApp/ButtonQuitApp");
		Assert.True(EngineHost.QuitRequested);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OfflineTheStoreShowsNoInternetWhichOnlyClosesAndComesBack()
	{
		TestGame.BootOnMap(TestGame.PastLevel0);
		// Offline, the HUD diamonds button opens the no-internet dialog in place of the store.
		Application.internetReachability = NetworkReachability.NotReachable;
		TestGame.Tap("GUI/HUD/Diamonds");
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.False(TestGame.Active("GUI/DIALOGS/GemStore/Diamonds1"));
		Assert.True(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		Back();
		Assert.False(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));

		// Short of gems for a character: the no-internet dialog stands for the store and returns to the characters.
		TestGame.Tap("GUI/HUD/Navigation/Character");
		TestGame.Tap("GUI/DIALOGS/Character/ScrollRect/Content/Character1/Buy/BuyButton");
		Assert.True(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		// This button only closes the dialog and returns to the character dialog. It does not set
		// QuitRequested.
		TestGame.Tap("GUI/DIALOGS/NoInternetConnection/ButtonQuitApp");
		Assert.False(TestGame.Active("GUI/DIALOGS/NoInternetConnection"));
		Assert.True(TestGame.Active("GUI/DIALOGS/Character"));
		Assert.False(EngineHost.QuitRequested);
		TestGame.Tap("GUI/DIALOGS/Character/Exit");

		// Online again, the store opened from the HUD closes to the map.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		TestGame.Tap("GUI/HUD/Diamonds");
		TestGame.Tap("GUI/DIALOGS/GemStore/Exit");
		Assert.False(TestGame.Get<DialogGemStore>().IsOpened());
		Assert.False(TestGame.Active("GUI/DIALOGS/Character"));
		Assert.True(TestGame.Active("GUI/HUD/Navigation"));
		Assert.Empty(EngineHost.Exceptions);
	}
}
