// The engine's part of a start, for the program and the tests: loads the first scene, runs the frame loop,
// and carries out the typed commands (tap, touch, back, key, away, network, overlay, press, wait, show, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Frames run after a tap or a key so the game reacts.</summary>
	public const int ReactFrames = 5;

	/// <summary>The typed commands, as the start and an unknown command list them.</summary>
	public const string Help = "tap PATH | touch PATH | back | key KEY [down|up] | away | network on|off | overlay | press LABEL | wait SECONDS | show PATH | quit";

	/// <summary>Starts the app as a player does (prefs kept in prefsPath) and runs frames until the intro or App is up.</summary>
	public static void Start(string prefsPath)
	{
		Scenes.Register();
		EngineHost.PlayerPrefsPath = prefsPath;
		EngineHost.LoadFirstScene();
		RunUntil(() => AppIntroController.instance || AppStarted(), 30 * 30);
	}

	/// <summary>Start, tap Play and run until App has started (the intro ends on its own or by Skip).</summary>
	public static void Boot(string prefsPath)
	{
		Start(prefsPath);
		EngineHost.Tap("UI/IntroSceneCanvas/ButtonPlay");
		RunUntil(AppStarted, 60 * 30);
		EngineHost.Frames(ReactFrames);
	}

	/// <summary>App.Start has run: the GUI root is set and the intro is gone.</summary>
	public static bool AppStarted()
	{
		return App.m_Instance && App.m_GUI && !AppIntroController.instance;
	}

	/// <summary>Runs frames until done() or maxFrames; returns done().</summary>
	public static bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
			EngineHost.Frame();
		return done();
	}

	/// <summary>Reads commands until quit or the end of input; each answer goes to output.</summary>
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!Command(line.Trim(), output))
				return;
		}
		Command("quit", output);
	}

	/// <summary>Carries out one typed command; false after quit.</summary>
	public static bool Command(string line, TextWriter output)
	{
		int errors = EngineHost.Exceptions.Count;
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "":
				return true;
			case "tap":
				if (!EngineHost.Tap(arg))
				{
					output.WriteLine("nothing to tap at " + arg);
					return true;
				}
				EngineHost.Frames(ReactFrames);
				output.WriteLine("tapped " + arg);
				break;
			case "back":
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.Frames(ReactFrames);
				output.WriteLine("back");
				break;
			case "key":
				// a KeyCode name (a digit stands for Alpha0..Alpha9); "down" holds it, also during taps, until "up"
				string[] k = arg.Split(' ');
				KeyCode key;
				if (k[0].Length == 1 && char.IsDigit(k[0][0]))
					k[0] = "Alpha" + k[0];
				if (!Enum.TryParse(k[0], true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || (k.Length > 1 && k[1] != "down" && k[1] != "up"))
				{
					output.WriteLine("key needs a key, e.g. key 1, key Space, key LeftAlt down, key LeftAlt up");
					return true;
				}
				if (k.Length == 1)
					EngineHost.PressKey(key);
				else if (k[1] == "down")
					EngineHost.HoldKey(key);
				else
					EngineHost.ReleaseKey(key);
				EngineHost.Frames(ReactFrames);
				output.WriteLine("key " + key + (k.Length > 1 ? " " + k[1] : ""));
				break;
			case "away":
				// the order a phone sends them in (see App.OnApplicationPause); no time passes while away
				EngineHost.ApplicationFocus(false);
				EngineHost.ApplicationPause(true);
				EngineHost.ApplicationPause(false);
				EngineHost.ApplicationFocus(true);
				EngineHost.Frames(ReactFrames);
				output.WriteLine("left the app and came back");
				break;
			case "network":
				if (arg != "on" && arg != "off")
				{
					output.WriteLine("network needs on or off");
					return true;
				}
				Application.internetReachability = arg == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				output.WriteLine("network " + arg);
				break;
			case "overlay":
				// the log viewer's gesture, which shows it and with it App's debug overlay
				Reporter.show = true;
				EngineHost.Frames(ReactFrames);
				output.WriteLine("overlay shown");
				break;
			case "press":
				if (!EngineHost.PressButton(arg))
				{
					output.WriteLine("no overlay button " + arg);
					return true;
				}
				EngineHost.Frames(ReactFrames);
				output.WriteLine("pressed " + arg);
				break;
			case "wait":
				float s;
				if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s))
				{
					output.WriteLine("wait needs seconds, e.g. wait 2");
					return true;
				}
				EngineHost.Seconds(s);
				output.WriteLine("waited " + arg + " s");
				break;
			case "touch":
				if (!Touch(arg))
				{
					output.WriteLine("nothing to touch at " + arg);
					return true;
				}
				EngineHost.Frames(ReactFrames);
				output.WriteLine("touched " + arg);
				break;
			case "show":
				output.Write(Show(arg));
				break;
			case "quit":
				EngineHost.ApplicationQuit();
				output.WriteLine("quit");
				return false;
			default:
				output.WriteLine("commands: " + Help);
				return true;
		}
		for (int i = errors; i < EngineHost.Exceptions.Count; i++)
			output.WriteLine("! " + EngineHost.Exceptions[i].GetType().Name + ": " + EngineHost.Exceptions[i].Message);
		// Application.Quit ends the app as on a device: OnApplicationQuit goes out and the host stops.
		if (EngineHost.QuitRequested)
			return Command("quit", output);
		return true;
	}

	/// <summary>
	/// The engine's physics part, which is not simulated: the main runner's collider enters the
	/// trigger at path (e.g. a generated finish), or collides with path where it reports collisions
	/// (an enemy's model), as when the runner reaches it. A runner the collision knocks off is put
	/// below the track, where physics would carry it. False when there is no runner or path is
	/// missing or inactive.
	/// </summary>
	public static bool Touch(string path)
	{
		GameObject go = EngineHost.FindNoCreate(path);
		GameObject runner = App.m_Instance ? App.m_Instance.Get<Prefabs>().GetMainPlayer() : null;
		if (go == null || !go.activeInHierarchy || runner == null)
			return false;
		if (go.GetComponent<CollisionDelegate>())
		{
			CustomCharacterMotor motor = runner.GetComponent<CustomCharacterMotor>();
			bool failing = motor.IsFailing();
			EngineHost.Send(go, "OnCollisionEnter", new Collision(runner));
			if (!failing && motor.IsFailing())
				runner.transform.position = new Vector3(runner.transform.position.x, -3f, runner.transform.position.z);
		}
		else
			EngineHost.Send(go, "OnTriggerEnter", runner.GetComponent<Collider>());
		return true;
	}

	/// <summary>The active state of path and the texts of the active Text components under it.</summary>
	public static string Show(string path)
	{
		GameObject go = EngineHost.FindNoCreate(path);
		if (go == null)
			return path + ": not found\n";
		StringBuilder sb = new StringBuilder();
		sb.Append(path).Append(go.activeInHierarchy ? ": active\n" : ": inactive\n");
		AppendTexts(go.transform, "", sb);
		return sb.ToString();
	}

	static void AppendTexts(Transform t, string rel, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		foreach (Text text in t.gameObject.GetComponents<Text>())
			if (text.enabled && !string.IsNullOrEmpty(text.text))
				sb.Append("  ").Append(rel == "" ? "." : rel).Append(": ").Append(text.text).Append('\n');
		for (int i = 0; i < t.childCount; i++)
			AppendTexts(t.GetChild(i), rel == "" ? t.GetChild(i).name : rel + "/" + t.GetChild(i).name, sb);
	}
}
