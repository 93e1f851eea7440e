using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What every test shares: a clean start of the engine, SDK and billing stand-ins, a returning player's
/// start on the map, taps, and reading what is shown.</summary>
internal static class TestGame
{
	/// <summary>Resets the stand-ins (EngineHost.Reset sends no OnDestroy, so SDK and billing subscribers are cleared
	/// here) and returns a new prefs file in a temp folder.</summary>
	public static string Fresh()
	{
		EngineHost.Reset();
		EngineHost.LogEnabled = false;
		TabTale.Plugins.PSDK.PsdkStandIn.Reset();
		Unibill.Unibiller.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "prefs.txt");
	}

	/// <summary>Fresh stand-ins and a prefs file holding a saved state: the new player's with the first level's
	/// intro seen, changed by change, saved as the game saves it. Returns the prefs path.</summary>
	public static string Saved(Action<StateData> change)
	{
		string prefs = Fresh();
		EngineHost.PlayerPrefsPath = prefs;
		StateData state = JsonMapper.ToObject<StateData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "StateData.json")));
		state.TutorialNavigationCompleted.Add(5);
		if (change != null)
			change(state);
		PlayerPrefs.SetString("Data", JsonMapper.ToJson(state));
		return prefs;
	}

	/// <summary>A returning player's start onto the map (see Saved), tapping Play. Returns the prefs path.</summary>
	public static string BootOnMap(Action<StateData> change = null)
	{
		string prefs = Saved(change);
		Host.Boot(prefs);
		return prefs;
	}

	/// <summary>Quits (the state is saved) and starts again with the same prefs.</summary>
	public static void Restart(string prefs)
	{
		Host.Command("quit", TextWriter.Null);
		Fresh();
		Host.Boot(prefs);
	}

	/// <summary>Level 0 as its finish leaves it: won with 2 stars, level 1 open, the tutorial step stored (so the
	/// map's navigation shows), the pin on level 1.</summary>
	public static void PastLevel0(StateData s)
	{
		s.Levels.Add(new LevelsStateData { id = 0, stars = 2, score = 2, status = (int)MatchStatus.Won, currenciesEarned = new Currency("Gold", 40) });
		Unlock(s, 1);
		PlayerPrefs.SetInt("TutorialStateInLvlId", 0);
		PlayerPrefs.SetInt("LastPlayed", 1);
	}

	public static void Set(StateData state, CurrencyTypes type, int value)
	{
		state.Currencies.First(c => c.key == type.ToString()).value = value;
	}

	/// <summary>Levels 1..last open (Ready), as finishing the level before each would leave them.</summary>
	public static void Unlock(StateData state, int last)
	{
		for (int i = 1; i <= last; i++)
			state.Levels.Add(new LevelsStateData { id = i, status = (int)MatchStatus.Ready, currenciesEarned = new Currency("Gold", 0) });
	}

	/// <summary>Taps path (asserting something answered) and runs frames for s seconds (slide tweens end).</summary>
	public static void Tap(string path, float s = 1f)
	{
		Assert.True(EngineHost.Tap(path), "nothing to tap at " + path);
		EngineHost.Seconds(s);
	}

	public static T Get<T>() where T : MainComponent => App.m_Instance.Get<T>();

	public static bool Active(string path)
	{
		GameObject go = EngineHost.FindNoCreate(path);
		return go != null && go.activeInHierarchy;
	}

	public static string Text(string path) => EngineHost.FindNoCreate(path).GetComponent<Text>().text;

	/// <summary>Leaves the app for secondsAway and comes back: the host has no clock to wind on, so the pause is
	/// moved back by the time away.</summary>
	public static void Away(double secondsAway)
	{
		EngineHost.ApplicationPause(true);
		typeof(Defaults).GetField("m_PausedTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(Get<Defaults>(), DateTime.Now.AddSeconds(-secondsAway));
		EngineHost.ApplicationPause(false);
	}

	/// <summary>A ground mesh on the level generator, as the scene wires it: a cross-section of two vertices, width apart.</summary>
	public static MeshDrawing AddGroundMesh(float width)
	{
		MeshDrawing ground = new GameObject("Ground").AddComponent<MeshDrawing>();
		ground.m_StartVertex.Add(new GameObject("Left").transform);
		ground.m_StartVertex.Add(new GameObject("Right").transform);
		ground.m_StartVertex[1].position = new Vector3(width, 0, 0);
		Get<LevelGeneration>().m_Generator.m_Meshes.Add(ground);
		return ground;
	}
}

/// <summary>Steps on a story level: a first start, a level played from the map, and the engine's trigger messages
/// on the generated track.</summary>
internal static class Story
{
	/// <summary>A first start: the app goes straight into level 0 (the tutorial); runs until the runner is released.</summary>
	public static string FirstLevel()
	{
		string prefs = TestGame.Fresh();
		Host.Boot(prefs);
		Assert.True(Host.RunUntil(() => Motor.IsReady(), 30 * 10));
		return prefs;
	}

	/// <summary>Taps level n on the map (open, as finishing the level before opens it) and runs until the runner is
	/// released.</summary>
	public static void Play(int n)
	{
		if (Defaults.GetLevelData(n).status == (int)MatchStatus.Locked)
			Defaults.GetLevelData(n).status = (int)MatchStatus.Ready;
		Assert.True(EngineHost.Tap("GUIMap/MAP/Content/Level" + n));
		Assert.True(Host.RunUntil(() => App.m_Instance.m_LoadedLevel && Motor.IsReady(), 30 * 10));
		Assert.Equal(n, TestGame.Get<LevelGeneration>().GetLevelIndex());
	}

	public static CustomCharacterMotor Motor => TestGame.Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>();

	/// <summary>The active objects of type T on the generated track, in track order.</summary>
	public static T[] Track<T>() where T : Component => TestGame.Get<LevelGeneration>().m_Generator.GetComponentsInChildren<T>();

	/// <summary>The runner's collider enters the trigger of o, as physics reports it.</summary>
	public static void Touch(Component o, CustomCharacterMotor runner = null)
	{
		EngineHost.Send(o.gameObject, "OnTriggerEnter", (runner ? runner : Motor).GetComponent<CapsuleCollider>());
		EngineHost.Frame();
	}

	/// <summary>Runs into the hole: the fall fails the level and the continue offer slides in.</summary>
	public static void FallIntoTheHole()
	{
		Touch(Track<TriggerObsticle>()[0]);
		Assert.True(Host.RunUntil(() => TestGame.Active("GUI/DIALOGS/Fail/Exit"), 30 * 4));
	}

	/// <summary>Runs through the finish; runs until the result (or the box dialog before it) is up.</summary>
	public static void Finish()
	{
		Touch(Track<TriggerFinish>()[0]);
		Assert.True(Host.RunUntil(() => TestGame.Get<DialogFinish>().IsOpened() || TestGame.Get<DialogSurprizeBox>().IsOpened(), 30 * 8));
	}

	/// <summary>Collects the first n coins of the track, then runs through the finish.</summary>
	public static void FinishWithCoins(int n)
	{
		CollectableCoin[] coins = Track<CollectableCoin>();
		for (int i = 0; i < n; i++)
			Touch(coins[i]);
		Finish();
	}
}
