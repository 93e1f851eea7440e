using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The endless "rabbit hole" run (job 32): the HUD/RabbitHole button, the run, its end and result screen.</summary>
public class EndlessTests
{
	const string Ticket = "TicketToRabbitHole";

	/// <summary>
	/// A returning player on the map with the levels before the config's unlock level (10, one-based) won and that
	/// level open (so the rabbit hole is unlocked), the level tutorial ended with level 1, today's daily tasks the two
	/// endless ones plus two others, changed further by change.
	/// </summary>
	static void BootUnlocked(Action<StateData> change = null)
	{
		TestGame.BootOnMap(s =>
		{
			for (int i = 0; i < 10; i++)
				s.Levels.Add(new LevelsStateData { id = i, status = (int)(i < 9 ? MatchStatus.Won : MatchStatus.Ready), currenciesEarned = new Currency("Gold", 0) });
			PlayerPrefs.SetInt("TutorialStateInLvlId", 1);
			s.DailyTask.LastPlayed = DateTime.Now.ToString("yyyy MM dd HH mm ss");
			s.DailyTask.Task0 = new List<int> { (int)TaskAction.PlayEndlessLevel, 0, 0, 0 };
			s.DailyTask.Task1 = new List<int> { (int)TaskAction.TravelInEndlessLevel, 0, 0, 0 };
			s.DailyTask.Task2 = new List<int> { (int)TaskAction.CollectBox, 0, 0, 0 };
			s.DailyTask.Task3 = new List<int> { (int)TaskAction.JumpOnMonster, 0, 0, 0 };
			change?.Invoke(s);
		});
		Assert.True(TestGame.Get<Defaults>().IsRabbitHoleEnabled());
	}

	/// <summary>Taps the HUD's rabbit-hole button; true once an endless run is under way.</summary>
	static bool TapRabbitHole()
	{
		Assert.True(EngineHost.Tap("GUI/HUD/RabbitHole"));
		return Host.RunUntil(() => TestGame.Get<Levels>().IsPlayingEndless(), 10 * 30);
	}

	/// <summary>Moves the runner z units ahead (no physics moves it here) and lets the HUD measure it.</summary>
	static int RunAhead(float z)
	{
		TestGame.Get<Prefabs>().GetMainPlayer().transform.position = new Vector3(0, 0, z);
		EngineHost.Frames(2);
		return TestGame.Get<HUD>().GetVisableDistance(TestGame.Get<Prefabs>().GetMainPlayerId());
	}

	/// <summary>The runner enters a pickup or trigger of type T, as on a generated track (a coin reads its model child).</summary>
	static void Touch<T>(GameObject player) where T : CollectableBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.Find("Model");
		go.AddComponent<T>().Init();
		EngineHost.Send(go, "OnTriggerEnter", player.GetComponent<CapsuleCollider>());
	}

	static int TaskCount(List<int> saved) => saved[1];

	/// <summary>Job 32, start: the HUD button of an unlocked rabbit hole starts the endless run.</summary>
	[Fact]
	public void RabbitHoleButtonStartsAnEndlessRun()
	{
		BootUnlocked();
		Assert.Equal("0m", TestGame.Text("GUI/HUD/RabbitHole/DistanceTextHolder/Mask/Distance"));

		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);

		Assert.Empty(EngineHost.Exceptions);
		Assert.True(TestGame.Get<EndlessGeneration>().IsGenerating());
		Assert.True(TestGame.Active("GUI/HUD/Distance"));
		Assert.True(TestGame.Active("GUI/HUD/CoinsInEndless"));
		Assert.False(TestGame.Active("GUI/HUD/Navigation"));
		Assert.True((DateTime.Now - TestGame.Get<Defaults>().GetEndlessLastPlayed()).TotalMinutes < 1);
		Assert.Equal(1, TaskCount(Defaults.m_StateData.DailyTask.Task0));
		Assert.Equal(5, TestGame.Get<DialogLives>().GetCurrentHealth());
	}

	/// <summary>
	/// Job 32, end: the runner fails, Exit on the fail dialog ends the run; the result screen shows distance
	/// and coins, takes a life, raises the record, and its button goes back to the map.
	/// </summary>
	[Fact]
	public void EndedRunShowsDistanceAndCoinsAndReturnsToTheMap()
	{
		BootUnlocked();
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		GameObject player = TestGame.Get<Prefabs>().GetMainPlayer();
		for (int i = 0; i < 3; i++)
			Touch<CollectableCoin>(player);
		int distance = RunAhead(300);
		Assert.True(distance > 90);

		Touch<TriggerObsticle>(player);
		EngineHost.Seconds(3.5f);
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/Exit"));
		EngineHost.Seconds(2);

		Assert.True(TestGame.Get<DialogFinishEndless>().IsOpened());
		Assert.Equal(distance.ToString(), TestGame.Text("GUI/DIALOGS/FinishEndless/Progress/Distance"));
		Assert.Equal("3", TestGame.Text("GUI/DIALOGS/FinishEndless/CoinCounter/Count"));
		Assert.Equal("3", TestGame.Text("GUI/DIALOGS/FinishEndless/TotalScore/Score"));
		Assert.Equal("your best is " + distance + "m", TestGame.Text("GUI/DIALOGS/FinishEndless/Progress/BestDistance"));
		Assert.True(TestGame.Active("GUI/DIALOGS/FinishEndless/Record"));
		Assert.Equal(distance, TestGame.Get<Defaults>().GetEndlessDistanceRecord());
		Assert.Equal(3, Defaults.GetCoinCount());
		Assert.Equal(4, TestGame.Get<DialogLives>().GetCurrentHealth());

		// Only Next ("OK") is shown; the code hides Menu, and both lead to the map.
		Assert.False(TestGame.Active("GUI/DIALOGS/FinishEndless/Menu"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishEndless/Next"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 5 * 30));
		EngineHost.Frames(Host.ReactFrames);

		Assert.Empty(EngineHost.Exceptions);
		Assert.False(TestGame.Get<Levels>().IsPlaying());
		Assert.True(TestGame.Active("GUIMap/MAP"));
		Assert.False(TestGame.Active("GUI/DIALOGS/FinishEndless"));
		Assert.Equal(distance, TaskCount(Defaults.m_StateData.DailyTask.Task1));
		Assert.Equal(distance + "m", TestGame.Text("GUI/HUD/RabbitHole/DistanceTextHolder/Mask/Distance"));

		// A second, longer run in the session shows its own numbers and the record ribbon again.
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		Touch<CollectableCoin>(TestGame.Get<Prefabs>().GetMainPlayer());
		int longer = RunAhead(600);
		TestGame.Get<DialogFail>().EndPlaying();
		EngineHost.Seconds(2);
		Assert.Equal(longer.ToString(), TestGame.Text("GUI/DIALOGS/FinishEndless/Progress/Distance"));
		Assert.Equal("1", TestGame.Text("GUI/DIALOGS/FinishEndless/CoinCounter/Count"));
		Assert.True(TestGame.Active("GUI/DIALOGS/FinishEndless/Record"));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>Ends the run as the fail dialog's countdown or Exit does, then takes the result screen's button to the map.</summary>
	static void EndRunToMap()
	{
		TestGame.Get<DialogFail>().EndPlaying();
		EngineHost.Seconds(2);
		Assert.True(TestGame.Get<DialogFinishEndless>().IsOpened());
		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishEndless/Next"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 5 * 30));
		EngineHost.Frames(Host.ReactFrames);
	}

	/// <summary>
	/// IsAbleToPlay checks lives only: a run starts inside the cooldown and without a ticket (the spent ticket
	/// goes below zero), each run ends taking a life, and with none left the button opens the lives dialog.
	/// </summary>
	[Fact]
	public void RunsNeedOnlyALife()
	{
		BootUnlocked(s =>
		{
			s.LivesAndConfig.CurrentHealth = 2;
			s.LivesAndConfig.LastLevelFailedTime = DateTime.Now.ToString("yyyy MM dd HH mm ss");  // no refill due
		});
		Assert.Equal(0, Defaults.GetItemCount(Ticket));
		Assert.True(TapRabbitHole());
		EndRunToMap();
		Assert.Equal(1, TestGame.Get<DialogLives>().GetCurrentHealth());
		Assert.True(DateTime.Now - TestGame.Get<Defaults>().GetEndlessLastPlayed() < Defaults.GetEndlessCooldownTime());

		Assert.True(TapRabbitHole());
		Assert.Equal(-2, Defaults.GetItemCount(Ticket));
		EndRunToMap();
		Assert.Equal(0, TestGame.Get<DialogLives>().GetCurrentHealth());

		Assert.True(EngineHost.Tap("GUI/HUD/RabbitHole"));
		EngineHost.Seconds(3);
		Assert.False(TestGame.Get<Levels>().IsPlaying());
		Assert.True(TestGame.Get<DialogLives>().IsOpened());
		Assert.Equal(2, TaskCount(Defaults.m_StateData.DailyTask.Task0));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// The dialog's gem button buys a ticket (and turns itself off for Play) when the gems cover its price, else opens the gem
	/// store. The dialog itself is never shown (ShowDialog(true) plays at once), so its button is clicked here.
	/// </summary>
	[Theory]
	[InlineData(9, false)]
	[InlineData(10, true)]
	public void GemsBuyATicket(int gems, bool bought)
	{
		BootUnlocked(s => TestGame.Set(s, CurrencyTypes.Diamonds, gems));
		Assert.Equal(10, Defaults.GetItemPrice(Ticket));

		EngineHost.FindNoCreate("GUI/DIALOGS/RabbitHole/UnlockForDiamonds").GetComponent<Button>().onClick.Invoke();
		EngineHost.Frames(Host.ReactFrames);

		Assert.Equal(bought ? 1 : 0, Defaults.GetItemCount(Ticket));
		Assert.Equal(bought ? 0 : gems, Defaults.GetDiamondCount());
		Assert.Equal(!bought, EngineHost.FindNoCreate("GUI/DIALOGS/RabbitHole/UnlockForDiamonds").GetComponent<Button>().interactable);
		Assert.Equal(!bought, TestGame.Get<DialogGemStore>().IsOpened());
		Assert.False(TestGame.Get<Levels>().IsPlaying());
	}

	/// <summary>A run shorter than the record leaves it, shows it as the best, and shows no record ribbon.</summary>
	[Fact]
	public void AShorterRunKeepsTheRecord()
	{
		BootUnlocked(s => s.RabbitHole.DistanceRecord = 500);
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		int distance = RunAhead(300);

		TestGame.Get<DialogFail>().EndPlaying();
		EngineHost.Seconds(2);

		Assert.Equal(distance.ToString(), TestGame.Text("GUI/DIALOGS/FinishEndless/Progress/Distance"));
		Assert.Equal("your best is 500m", TestGame.Text("GUI/DIALOGS/FinishEndless/Progress/BestDistance"));
		Assert.False(TestGame.Active("GUI/DIALOGS/FinishEndless/Record"));
		Assert.Equal(500, TestGame.Get<Defaults>().GetEndlessDistanceRecord());
	}

	/// <summary>
	/// The first win of the config's unlock level flags the rabbit hole's appearance; the finish screen's Menu then
	/// goes to the map in the RabbitHole navigation mode, where the HUD button starts a run.
	/// </summary>
	[Fact]
	public void WinningTheUnlockLevelLeadsToTheRabbitHole()
	{
		BootUnlocked();
		int unlock = Defaults.m_ConfigData.RabbitHole.LevelToUnlock - 1;
		Assert.True(EngineHost.Tap("GUIMap/MAP/Content/Level" + unlock));
		Assert.True(Host.RunUntil(() => TestGame.Get<Levels>().IsPlaying(), 10 * 30));
		EngineHost.Seconds(5);
		GameObject player = TestGame.Get<Prefabs>().GetMainPlayer();
		Touch<CollectableCoin>(player);
		Touch<TriggerFinish>(player);
		Assert.True(Host.RunUntil(() => TestGame.Get<DialogFinish>().IsOpened(), 10 * 30));
		Assert.True(TestGame.Get<HUD>().m_NowMakeEffectsOnAppearingRabbitHole);
		Assert.Equal((int)MatchStatus.Won, Defaults.GetLevelData(unlock).status);

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Menu"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 5 * 30));
		Assert.Equal(Defaults.NavigationOrder.RabbitHole, TestGame.Get<Defaults>().m_CurrentNavigationTutorialMode);
		Assert.True(TapRabbitHole());
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Starts a run on the host's platform (index 0) and a bare one named name (index 1, the path alone) in the given
	/// sequence. A third platform that is the host's has coins 105 to 108 along the track.
	/// </summary>
	static void RunWith(string name, params int[] sequence)
	{
		GenerationLevelItem entry = TestGame.Get<Prefabs>().m_EndlessLevel.m_Levels[0];
		LineHolder bare = new GameObject(name).AddComponent<LineHolder>();
		bare.m_PartObjects.Add(entry.m_LevelPlatforms[0].m_PartObjects[0]);
		bare.m_PartTypes.Add(LineTypes.PATH);
		entry.m_LevelPlatforms = new[] { entry.m_LevelPlatforms[0], bare };
		entry.m_PredefinedLevelSequence = sequence;
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
	}

	/// <summary>
	/// A sequence platform the run must not take now (a turn the same way as one within 20 s, or the fly platform with
	/// no flight asked for) gives way to a random platform of the level.
	/// </summary>
	[Theory]
	[InlineData("PlatformLeft")]
	[InlineData("PlatformRight")]
	[InlineData("Path240Platform01")]
	public void ASequencePlatformNotToTakeNowGivesWayToAnother(string name)
	{
		BootUnlocked();
		RunWith(name, 0, 1, 1);
		Assert.Contains(Story.Track<CollectableCoin>(), c => c.transform.position.z > 100 && c.transform.position.z < 150);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>After the app restarts from scene 0 (an hour in the background), two turns the same way still keep 20 s apart.</summary>
	[Theory]
	[InlineData("PlatformLeft")]
	[InlineData("PlatformRight")]
	public void TurnsKeepTheirGapAfterTheAppRestarts(string name)
	{
		BootUnlocked();
		EngineHost.Seconds(25);
		TestGame.Away(3600);
		Assert.True(Host.RunUntil(() => AppIntroController.instance, 30 * 5));
		EngineHost.Tap("UI/IntroSceneCanvas/ButtonPlay");
		Assert.True(Host.RunUntil(Host.AppStarted, 60 * 30));
		EngineHost.Frames(Host.ReactFrames);

		RunWith(name, 0, 1, 1);
		Assert.Contains(Story.Track<CollectableCoin>(), c => c.transform.position.z > 100 && c.transform.position.z < 150);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>A run after a longer one trims the track 300 behind the runner, counted from its own start.</summary>
	[Fact]
	public void ARunAfterALongerOneTrimsTheTrackBehindTheRunner()
	{
		BootUnlocked();
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		RunAhead(1200);
		EngineHost.Seconds(1);
		EndRunToMap();

		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		RunAhead(400);
		EngineHost.Seconds(1);
		// The first platform's coins (z 5 to 8) went back to the pool.
		Assert.DoesNotContain(Story.Track<CollectableCoin>(), c => c.transform.position.z < 50);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>A story level after a run that trimmed its track lays the ground mesh along the level's whole path.</summary>
	[Fact]
	public void ALevelAfterATrimmedRunMeshesItsWholePath()
	{
		BootUnlocked();
		MapGenerator generator = TestGame.Get<LevelGeneration>().m_Generator;
		MeshDrawing ground = TestGame.AddGroundMesh(0);
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		RunAhead(400);
		EngineHost.Seconds(1);
		EndRunToMap();

		Story.Play(1);
		// The cross-section at the first point, then one ring per path point.
		Assert.Equal(2 * (1 + generator.m_MainPath.m_Points.Count), ground.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		Assert.Empty(EngineHost.Exceptions);
	}
}
