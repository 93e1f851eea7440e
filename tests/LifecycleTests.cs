using UnityEngine;
using Xunit;

/// <summary>The app going to the background and coming back, and the frame-rate check of the first levels.</summary>
public class LifecycleTests
{
	[Fact]
	public void PausingTheAppSavesTheStateAndResumingMidLevelOpensPause()
	{
		string prefs = Story.FirstLevel();
		Defaults.ChangeDiamonds(3);
		EngineHost.ApplicationPause(true);
		EngineHost.ApplicationPause(false);
		EngineHost.Frames(5);
		Assert.True(TestGame.Get<DialogPause>().IsOpened());
		Assert.Equal(0f, Time.timeScale);

		// Killed in the background: the next start has the state saved on pause.
		TestGame.Fresh();
		Host.Boot(prefs);
		Assert.Equal(3, Defaults.GetDiamondCount());
	}

	[Theory]
	[InlineData(3590, false)]
	[InlineData(3600, true)]
	public void AnHourInTheBackgroundRestartsTheApp(int secondsAway, bool restarts)
	{
		Story.FirstLevel();
		TestGame.Away(secondsAway);
		Host.RunUntil(() => AppIntroController.instance, 30 * 5);

		Assert.Equal(restarts, (bool)AppIntroController.instance);
		Assert.Equal(!restarts, (bool)App.m_Instance);
		Assert.Equal(restarts ? 1f : 0f, Time.timeScale);   // back within the hour, the level waits paused
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheFirstLevelsMeasureTheFrameRateAndKeepShadowsAtThirtyFrames()
	{
		Story.FirstLevel();
		Assert.Equal(-1, PlayerPrefs.GetInt("ShadowsDisabled", -1));
		EngineHost.Seconds(20);
		Assert.Equal(0, PlayerPrefs.GetInt("ShadowsDisabled", -1));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AResumeBeforeAnyPauseRestartsNothing()
	{
		// The engine sends OnApplicationPause(false) at startup, with no pause before it.
		Host.Start(TestGame.Fresh());
		AppIntroController intro = AppIntroController.instance;
		EngineHost.ApplicationPause(false);
		EngineHost.Frames(30);
		Assert.True(intro);

		TestGame.BootOnMap();
		App app = App.m_Instance;
		EngineHost.ApplicationPause(false);
		EngineHost.Frames(30);
		Assert.True(app);
		Assert.False(AppIntroController.instance);
		Assert.Empty(EngineHost.Exceptions);
	}
}
