using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The multiplayer lobby, the track vote, the race against the simulated runners, its results and boxes.</summary>
public class RaceTests
{
	static readonly int[] Kingdoms = { 0, 1, 4 };

	/// <summary>From the map through the lobby and the vote into the race, until the runners are released.</summary>
	static void Race()
	{
		TestGame.BootOnMap();
		Assert.True(EngineHost.Tap("GUI/HUD/Multiplayer"));
		Assert.True(Host.RunUntil(() => TestGame.Get<DialogLevelSelect>().IsOpened(), 30 * 7));
		Assert.True(Host.RunUntil(() => TestGame.Get<Levels>().isPlayingMultiplayer() && Story.Motor.IsReady(), 30 * 12));
	}

	static CustomCharacterMotor Racer(int i) => TestGame.Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>();

	/// <summary>The racer reaches the finish; physics would then carry it on to the stop point of its place.</summary>
	static void Cross(CustomCharacterMotor racer)
	{
		Transform finish = Story.Track<TriggerFinish>()[0].transform;
		racer.transform.position = finish.position;
		Story.Touch(finish, racer);
		int place = TestGame.Get<Prefabs>().GetPlace(racer.gameObject);
		racer.transform.position = finish.position + Vector3.forward * (20f - place * 2.5f);
		EngineHost.Frames(2);
	}

	[Fact]
	public void TheLobbyFillsUpAndTheVotedTrackIsTheRacesKingdom()
	{
		TestGame.BootOnMap();
		Assert.True(EngineHost.Tap("GUI/HUD/Multiplayer"));
		EngineHost.Frame();
		const string slots = "GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character";
		Assert.Equal("You", TestGame.Text(slots + "0/Name/Text"));
		Assert.Equal("Waiting...", TestGame.Text(slots + "2/Name/Text"));
		Assert.Equal("Select map in 5 sec", TestGame.Text("GUI/DIALOGS/Multiplayer/Status"));

		Assert.True(Host.RunUntil(() => TestGame.Get<DialogLevelSelect>().IsOpened(), 30 * 7));
		Assert.False(TestGame.Get<DialogMultiplayer>().IsOpened());
		for (int i = 1; i < 4; i++)
			Assert.NotEqual("Waiting...", TestGame.Text(slots + i + "/Name/Text"));
		Assert.True(EngineHost.Tap("GUI/DIALOGS/LevelSelect/Map2"));
		Assert.NotEqual("0", TestGame.Text("GUI/DIALOGS/LevelSelect/Map2/Vote"));

		// The race is built in the kingdom of the track marked as winner when the countdown ends.
		int winner = -1;
		Assert.True(Host.RunUntil(() =>
		{
			if (TestGame.Get<DialogLevelSelect>().IsOpened())
				winner = Enumerable.Range(0, 3).FirstOrDefault(i => TestGame.Active("GUI/DIALOGS/LevelSelect/Map" + i + "/Mark"));
			return TestGame.Get<Levels>().isPlayingMultiplayer();
		}, 30 * 8));
		int kingdom = Kingdoms[winner];
		Assert.Equal(kingdom, TestGame.Get<MultiplayerGeneration>().GetKingdom());
		Assert.Equal("Kingdom" + (kingdom + 1), TestGame.Get<MultiplayerGeneration>().m_Generator.m_LevelType);
		Assert.Same(TestGame.Get<Prefabs>().m_Sky[kingdom == 4 ? 3 : kingdom].m_SkyMaterial, RenderSettings.skybox);

		// Four runners from the lobby: the player and three simulated ones.
		Assert.False(Racer(0).IsAI());
		for (int i = 1; i < 4; i++)
			Assert.True(Racer(i).IsAI());
		Assert.True(Host.RunUntil(() => Story.Motor.IsReady(), 30 * 5));
		Assert.True(TestGame.Active("GUI/HUD/Exit"));
		Assert.False(TestGame.Active("GUI/HUD/Pause"));

		// Leaving by Exit goes back to the map with nothing won.
		Assert.True(EngineHost.Tap("GUI/HUD/Exit"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 30 * 3));
		Assert.Equal(0, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ARaceWonWithAPowerUpFromABoxGivesThreeBoxesOpenedOnTheWayToTheMap()
	{
		Race();
		Assert.True(TestGame.Active("GUI/HUD/UsePower"));
		Assert.True(TestGame.Active("GUI/HUD/LevelProgressMP/Place"));
		Assert.NotNull(Story.Motor.GetPowerUp());
		Assert.True(EngineHost.Tap("GUI/HUD/UsePower"));
		Assert.Null(Story.Motor.GetPowerUp());
		// A box gives a runner with no power-up a new one.
		Story.Touch(Story.Track<CollectableUnlocker>()[0]);
		Assert.NotNull(Story.Motor.GetPowerUp());

		for (int i = 0; i < 4; i++)
			Cross(Racer(i));
		Assert.True(Host.RunUntil(() => TestGame.Get<DialogFinishMultiplayer>().IsOpened(), 30 * 5));
		Assert.Equal("You", TestGame.Text("GUI/DIALOGS/FinishMultiplayer/Image/Player1"));
		Assert.Equal(3, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());

		// Next opens the boxes, which then lead to the map.
		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishMultiplayer/Next"));
		EngineHost.Frames(5);
		Assert.True(TestGame.Get<DialogSurprizeBox>().IsOpened());
		for (int i = 1; i <= 3; i++)
			TestGame.Tap("GUI/OVERLAY/SurprizeBox/Box" + i + "/Button", 0f);
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 30 * 8));
		Assert.True(TestGame.Active("GUIMap/MAP"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(2, 2)]
	[InlineData(3, 1)]
	[InlineData(4, 0)]
	public void ThePlaceGivesThreeTwoOneOrNoBoxes(int place, int boxes)
	{
		Race();
		for (int i = 1; i < place; i++)
			Cross(Racer(i));
		Cross(Story.Motor);
		for (int i = place; i < 4; i++)
			Cross(Racer(i));
		Assert.True(Host.RunUntil(() => TestGame.Get<DialogFinishMultiplayer>().IsOpened(), 30 * 5));
		Assert.Equal("You", TestGame.Text("GUI/DIALOGS/FinishMultiplayer/Image/Player" + place));
		Assert.Equal(boxes, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());
	}

	[Fact]
	public void LeavingTheAppMidRaceLosesItAndNextWithoutBoxesGoesToTheMap()
	{
		Race();
		Cross(Racer(1));
		EngineHost.ApplicationFocus(false);
		EngineHost.ApplicationFocus(true);
		EngineHost.Frames(5);
		Assert.True(TestGame.Get<DialogFinishMultiplayer>().IsOpened());
		Assert.Equal(4, TestGame.Get<Prefabs>().GetPlace(Story.Motor.gameObject));
		Assert.Equal(0, TestGame.Get<DialogSurprizeBox>().GetCollectedBoxCount());
		Assert.Equal("Next", TestGame.Text("GUI/DIALOGS/FinishMultiplayer/Next/Text"));

		Assert.True(EngineHost.Tap("GUI/DIALOGS/FinishMultiplayer/Next"));
		Assert.True(Host.RunUntil(() => !App.m_Instance.m_LoadedLevel, 30 * 5));
		Assert.False(TestGame.Get<DialogFinishMultiplayer>().IsOpened());

		// A second race in the session counts Ready, Set on the start counter as the first does.
		var counted = new HashSet<string>();
		Assert.True(EngineHost.Tap("GUI/HUD/Multiplayer"));
		Assert.True(Host.RunUntil(() =>
		{
			if (TestGame.Active("GUI/HUD/StartCounter"))
				counted.Add(TestGame.Text("GUI/HUD/StartCounter"));
			return TestGame.Get<Levels>().isPlayingMultiplayer() && Story.Motor.IsReady();
		}, 30 * 20));
		Assert.Contains("Ready", counted);
		Assert.Contains("Set", counted);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ARivalAtTheFinishIsPinnedAtTheRightEndOfTheBar()
	{
		Race();
		Cross(Racer(1));
		EngineHost.Seconds(3f);
		Transform bar = EngineHost.FindNoCreate("GUI/HUD/LevelProgressMP").transform;
		// A pin's x is its place on the bar (fill width less 10), less half the bar's width, plus 12.
		float end = EngineHost.FindNoCreate("GUI/HUD/LevelProgressMP/Mask/Fill").GetComponent<RectTransform>().rect.width - 10
			- bar.GetComponent<RectTransform>().rect.width * 0.5f + 12;
		Assert.InRange(bar.Cast<Transform>().Where(t => t.name == "Pin(Clone)").Max(t => t.localPosition.x), end - 1f, end);
	}
}
