using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The endless "rabbit hole" run (job 32): the HUD/RabbitHole button, the run, its end and result screen.</summary>
public class EndlessTests
{
	const string Ticket = "TicketToRabbitHole";

	static App Game => App.m_Instance;

	static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.LogEnabled = false;
		TabTale.Plugins.PSDK.PsdkStandIn.Reset();
		Unibill.Unibiller.Reset();
	}

	/// <summary>
	/// First start, then a saved state where the levels before the config's unlock level are won and that level
	/// is open (so the rabbit hole is unlocked), today's daily tasks are the two endless ones plus two others,
	/// changed further by change; quit and start again onto the map.
	/// </summary>
	static void BootUnlocked(Action<StateData> change = null)
	{
		Fresh();
		string dir = Path.Combine(Path.GetTempPath(), "endless-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		string prefs = Path.Combine(dir, "prefs.txt");
		Host.Boot(prefs);
		Defaults.SetLvl1IntroFallToChairDone(true);
		int unlock = Defaults.m_ConfigData.RabbitHole.LevelToUnlock - 1;
		for (int i = 0; i < unlock; i++)
			Defaults.GetLevelData(i).status = (int)MatchStatus.Won;
		Defaults.GetLevelData(unlock).status = (int)MatchStatus.Ready;
		StateData s = Defaults.m_StateData;
		s.DailyTask.LastPlayed = DateTime.Now.ToString("yyyy MM dd HH mm ss");
		s.DailyTask.Task0 = new List<int> { (int)TaskAction.PlayEndlessLevel, 0, 0, 0 };
		s.DailyTask.Task1 = new List<int> { (int)TaskAction.TravelInEndlessLevel, 0, 0, 0 };
		s.DailyTask.Task2 = new List<int> { (int)TaskAction.CollectBox, 0, 0, 0 };
		s.DailyTask.Task3 = new List<int> { (int)TaskAction.JumpOnMonster, 0, 0, 0 };
		change?.Invoke(s);
		Host.Command("quit", TextWriter.Null);

		Fresh();
		Host.Boot(prefs);
		Assert.True(Game.Get<Defaults>().IsRabbitHoleEnabled());
	}

	/// <summary>Taps the HUD's rabbit-hole button; true once an endless run is under way.</summary>
	static bool TapRabbitHole()
	{
		Assert.True(EngineHost.Tap("GUI/HUD/RabbitHole"));
		return Host.RunUntil(() => Game.Get<Levels>().IsPlayingEndless(), 10 * 30);
	}

	/// <summary>Moves the runner z units ahead (no physics moves it here) and lets the HUD measure it.</summary>
	static int RunAhead(float z)
	{
		Game.Get<Prefabs>().GetMainPlayer().transform.position = new Vector3(0, 0, z);
		EngineHost.Frames(2);
		return Game.Get<HUD>().GetVisableDistance(Game.Get<Prefabs>().GetMainPlayerId());
	}

	/// <summary>The runner touches a coin and a finish or an obstacle: what the generated track would hold.</summary>
	static void Touch<T>(GameObject player) where T : CollectableBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.Find("Model");
		go.AddComponent<T>().Init();
		EngineHost.Send(go, "OnTriggerEnter", player.GetComponent<CapsuleCollider>());
	}

	static string TextAt(string path) => EngineHost.FindNoCreate(path).GetComponent<Text>().text;

	static int TaskCount(List<int> saved) => saved[1];

	/// <summary>Job 32, start: the HUD button of an unlocked rabbit hole starts the endless run.</summary>
	[Fact]
	public void RabbitHoleButtonStartsAnEndlessRun()
	{
		BootUnlocked();
		Assert.Equal("0m", TextAt("GUI/HUD/RabbitHole/DistanceTextHolder/Mask/Distance"));

		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);

		Assert.Empty(EngineHost.Exceptions);
		Assert.True(Game.Get<EndlessGeneration>().IsGenerating());
		Assert.True(EngineHost.FindNoCreate("GUI/HUD/Distance").activeInHierarchy);
		Assert.True(EngineHost.FindNoCreate("GUI/HUD/CoinsInEndless").activeInHierarchy);
		Assert.False(EngineHost.FindNoCreate("GUI/HUD/Navigation").activeInHierarchy);
		Assert.True((DateTime.Now - Game.Get<Defaults>().GetEndlessLastPlayed()).TotalMinutes < 1);
		Assert.Equal(1, TaskCount(Defaults.m_StateData.DailyTask.Task0));
		Assert.Equal(5, Game.Get<DialogLives>().GetCurrentHealth());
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
		GameObject player = Game.Get<Prefabs>().GetMainPlayer();
		for (int i = 0; i < 3; i++)
			Touch<CollectableCoin>(player);
		int distance = RunAhead(300);
		Assert.True(distance > 90);

		Touch<TriggerObsticle>(player);
		EngineHost.Seconds(3.5f);
		Assert.True(EngineHost.Tap("GUI/DIALOGS/Fail/Exit"));
		EngineHost.Seconds(2);

		Assert.True(Game.Get<DialogFinishEndless>().IsOpened());
		Assert.Equal(distance.ToString(), TextAt("GUI/DIALOGS/FinishEndless/Progress/Distance"));
		Assert.Equal("3", TextAt("GUI/DIALOGS/FinishEndless/CoinCounter/Count"));
		Assert.Equal("3", TextAt("GUI/DIALOGS/FinishEndless/TotalScore/Score"));
		Assert.Equal("your best is " + distance + "m", TextAt("GUI/DIALOGS/FinishEndless/Progress/BestDistance"));
		Assert.True(EngineHost.FindNoCreate("GUI/DIALOGS/FinishEndless/Record").activeInHierarchy);
		Assert.Equal(distance, Game.Get<Defaults>().GetEndlessDistanceRecord());
		Assert.Equal(3, Defaults.GetCoinCount());
		Assert.Equal(4, Game.Get<DialogLives>().GetCurrentHealth());

		// Only Next ("OK") is shown; the code hides Menu, and both lead to the map.
		Assert.False(EngineHost.FindNoCreate("GUI/DIALOGS/FinishEndless/Menu").activeInHierarchy);
		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishEndless/Next"));
		Assert.True(Host.RunUntil(() => !Game.m_LoadedLevel, 5 * 30));
		EngineHost.Frames(Host.ReactFrames);

		Assert.Empty(EngineHost.Exceptions);
		Assert.False(Game.Get<Levels>().IsPlaying());
		Assert.True(EngineHost.FindNoCreate("GUIMap/MAP").activeInHierarchy);
		Assert.False(EngineHost.FindNoCreate("GUI/DIALOGS/FinishEndless").activeInHierarchy);
		Assert.Equal(distance, TaskCount(Defaults.m_StateData.DailyTask.Task1));
		Assert.Equal(distance + "m", TextAt("GUI/HUD/RabbitHole/DistanceTextHolder/Mask/Distance"));
	}
}
