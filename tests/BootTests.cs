/*
 * Drives the app's start through the host and checks what it leaves behind. A fresh prefs string
 * goes through the intro's Play into level 0, and a second start with the same string lands on the
 * map with the saved progress. With no level data, the game scene goes back to the intro and the
 * data is served again. Timed analytics events sent right after TestGame.Fresh() throw nothing.
 * Each test builds its own prefs with TestGame.Fresh(), so no state carries over from another
 * test.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start as the host joins it: Init (PsdkInit), the intro, then App.Start in scene Edit.</summary>
public class BootTests
{
	[Fact]
	public void FirstStartBootsThroughIntroIntoLevelZero()
	{
		Host.Start(TestGame.Fresh());
		Assert.True(AppIntroController.instance);
		Assert.NotNull(Defaults.m_StateData);
		Assert.NotNull(PSDKWrapper.GameLevelData);
		Assert.Equal(StoreService.PurchaseProductResult.Ok, StoreService.GetInstance().IsStoreAvailable());

		Assert.True(EngineHost.Tap("UI/IntroSceneCanvas/ButtonPlay"));
		// The budget is counted in host frames (60 * 30), and the assert fails if the app has not
		// started by then.
		Assert.True(Host.RunUntil(Host.AppStarted, 60 * 30));
		// ReactFrames gives the started app its follow-up frames, so the checks below see the
		// state after its first reactions.
		EngineHost.Frames(Host.ReactFrames);

		Assert.Empty(EngineHost.Exceptions);
		Assert.NotNull(Defaults.m_ConfigData);
		Assert.True(App.m_Instance.m_LoadedLevel);
		Assert.True(App.m_Instance.Get<Levels>().IsPlaying());
		Assert.Equal(0, App.m_Instance.Get<LevelGeneration>().GetLevelIndex());
		Assert.NotNull(App.m_Instance.Get<Prefabs>().GetMainPlayer());
	}

	[Fact]
	public void NextStartShowsTheMapWithTheSavedState()
	{
		string prefs = TestGame.Fresh();
		// The same prefs string is kept so that Restart reloads what this session saved, not a
		// fresh state.
		Host.Boot(prefs);
		// The runner reaches level 0's finish (the host delivers the trigger, as physics would).
		Host.Command("touch AllScene/App/Map/Line_Finish/0/Line_Finish0", TextWriter.Null);
		Assert.True(Host.RunUntil(Defaults.IsLvl1IntroFallToChairDone, 30 * 30));
		// The 7 gems are added after the intro flag is set, so the restart checks that both
		// survive.
		Defaults.ChangeDiamonds(7);
		TestGame.Restart(prefs);

		Assert.Empty(EngineHost.Exceptions);
		Assert.False(App.m_Instance.m_LoadedLevel);
		Assert.False(App.m_Instance.Get<Levels>().IsPlaying());
		Assert.True(TestGame.Active("GUIMap/MAP"));
		Assert.True(Defaults.IsLvl1IntroFallToChairDone());
		Assert.Equal(7, Defaults.GetDiamondCount());
	}

	[Fact]
	public void TheGameSceneWithoutLevelDataGoesBackToInit()
	{
		Host.Start(TestGame.Fresh());
		// As when scene Edit starts before the SDK has served its level data.
		PSDKWrapper.GameLevelData = null;
		Defaults.m_ConfigData = null;
		Assert.True(EngineHost.Tap("UI/IntroSceneCanvas/ButtonPlay"));
		Assert.True(Host.RunUntil(() => App.m_Instance, 60 * 30));
		Assert.True(Host.RunUntil(() => AppIntroController.instance, 30 * 10));
		Assert.NotNull(PSDKWrapper.GameLevelData);
	}

	[Fact]
	public void TimedEventsBeforeThePsdkIsReadyThrowNothing()
	{
		TestGame.Fresh();
		// Empty parameter strings and an empty dictionary cover every overload used here.
		PSDKWrapper.Instance.LogTimedEventStart("TrackRaceScene", string.Empty, string.Empty);
		PSDKWrapper.Instance.LogTimedEventEnd("TrackRaceScene", "Level", "1");
		PSDKWrapper.Instance.LogTimedEventEnd("TrackRaceScene", new Dictionary<string, string>());
	}
}
