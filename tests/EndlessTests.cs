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

	/// <summary>
	/// First start, then a saved state where the levels before the config's unlock level are won and that level
	/// is open (so the rabbit hole is unlocked), today's daily tasks are the two endless ones plus two others,
	/// changed further by change; quit and start again onto the map.
	/// </summary>
	static void BootUnlocked(Action<StateData> change = null)
	{
		string prefs = TestGame.Fresh();
		Host.Boot(prefs);
		Defaults.SetLvl1IntroFallToChairDone(true);
		int unlock = Defaults.m_ConfigData.RabbitHole.LevelToUnlock - 1;
		for (int i = 0; i < unlock; i++)
			Defaults.GetLevelData(i).status = (int)MatchStatus.Won;
		Defaults.GetLevelData(unlock).status = (int)MatchStatus.Ready;
		PlayerPrefs.SetInt("TutorialStateInLvlId", 1);  // the level tutorial ends with level 1
		StateData s = Defaults.m_StateData;
		s.DailyTask.LastPlayed = DateTime.Now.ToString("yyyy MM dd HH mm ss");
		s.DailyTask.Task0 = new List<int> { (int)TaskAction.PlayEndlessLevel, 0, 0, 0 };
		s.DailyTask.Task1 = new List<int> { (int)TaskAction.TravelInEndlessLevel, 0, 0, 0 };
		s.DailyTask.Task2 = new List<int> { (int)TaskAction.CollectBox, 0, 0, 0 };
		s.DailyTask.Task3 = new List<int> { (int)TaskAction.JumpOnMonster, 0, 0, 0 };
		change?.Invoke(s);
		Host.Command("quit", TextWriter.Null);

		TestGame.Fresh();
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

	/// <summary>The runner enters a pickup or trigger of type T, as on a generated track (the host's straight track holds none; a coin reads its model child).</summary>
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

	/// <summary>Ends the run as the fail dialog's countdown or Exit does, then takes the result screen's button to the map.</summary>
	static void EndRunToMap()
	{
		Game.Get<DialogFail>().EndPlaying();
		EngineHost.Seconds(2);
		Assert.True(Game.Get<DialogFinishEndless>().IsOpened());
		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishEndless/Next"));
		Assert.True(Host.RunUntil(() => !Game.m_LoadedLevel, 5 * 30));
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
		Assert.Equal(1, Game.Get<DialogLives>().GetCurrentHealth());
		Assert.True(DateTime.Now - Game.Get<Defaults>().GetEndlessLastPlayed() < Defaults.GetEndlessCooldownTime());

		Assert.True(TapRabbitHole());
		Assert.Equal(-2, Defaults.GetItemCount(Ticket));
		EndRunToMap();
		Assert.Equal(0, Game.Get<DialogLives>().GetCurrentHealth());

		Assert.True(EngineHost.Tap("GUI/HUD/RabbitHole"));
		EngineHost.Seconds(3);
		Assert.False(Game.Get<Levels>().IsPlaying());
		Assert.True(Game.Get<DialogLives>().IsOpened());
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
		BootUnlocked(s => Array.Find(s.Currencies, c => c.key == "Diamonds").value = gems);
		Assert.Equal(10, Defaults.GetItemPrice(Ticket));

		EngineHost.FindNoCreate("GUI/DIALOGS/RabbitHole/UnlockForDiamonds").GetComponent<Button>().onClick.Invoke();
		EngineHost.Frames(Host.ReactFrames);

		Assert.Equal(bought ? 1 : 0, Defaults.GetItemCount(Ticket));
		Assert.Equal(bought ? 0 : gems, Defaults.GetDiamondCount());
		Assert.Equal(!bought, EngineHost.FindNoCreate("GUI/DIALOGS/RabbitHole/UnlockForDiamonds").GetComponent<Button>().interactable);
		Assert.Equal(!bought, Game.Get<DialogGemStore>().IsOpened());
		Assert.False(Game.Get<Levels>().IsPlaying());
	}

	/// <summary>A run shorter than the record leaves it, shows it as the best, and shows no record ribbon.</summary>
	[Fact]
	public void AShorterRunKeepsTheRecord()
	{
		BootUnlocked(s => s.RabbitHole.DistanceRecord = 500);
		Assert.True(TapRabbitHole());
		EngineHost.Seconds(5);
		int distance = RunAhead(300);

		Game.Get<DialogFail>().EndPlaying();
		EngineHost.Seconds(2);

		Assert.Equal(distance.ToString(), TextAt("GUI/DIALOGS/FinishEndless/Progress/Distance"));
		Assert.Equal("your best is 500m", TextAt("GUI/DIALOGS/FinishEndless/Progress/BestDistance"));
		Assert.False(EngineHost.FindNoCreate("GUI/DIALOGS/FinishEndless/Record").activeInHierarchy);
		Assert.Equal(500, Game.Get<Defaults>().GetEndlessDistanceRecord());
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
		Assert.True(Host.RunUntil(() => Game.Get<Levels>().IsPlaying(), 10 * 30));
		EngineHost.Seconds(5);
		GameObject player = Game.Get<Prefabs>().GetMainPlayer();
		Touch<CollectableCoin>(player);
		Touch<TriggerFinish>(player);
		Assert.True(Host.RunUntil(() => Game.Get<DialogFinish>().IsOpened(), 10 * 30));
		Assert.True(Game.Get<HUD>().m_NowMakeEffectsOnAppearingRabbitHole);
		Assert.Equal((int)MatchStatus.Won, Defaults.GetLevelData(unlock).status);

		Assert.True(EngineHost.Tap("GUI/DIALOGS/Finish/Menu"));
		Assert.True(Host.RunUntil(() => !Game.m_LoadedLevel, 5 * 30));
		Assert.Equal(Defaults.NavigationOrder.RabbitHole, Game.Get<Defaults>().m_CurrentNavigationTutorialMode);
		Assert.True(TapRabbitHole());
		Assert.Empty(EngineHost.Exceptions);
	}
}
