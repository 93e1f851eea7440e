// Stand-in for the scenes and art the project does not ship: builds the objects and the game's components that
// scenes "Init", "Intro" and "Edit" hold, sets the inspector fields the code reads (blank placeholders where a
// field refers to art), wires the handlers the scenes wire in the editor, and defines the levels as data. Paths the
// code only looks up are left to the engine stand-in, which creates them on lookup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>Character prefabs, in the order of Prefabs.m_Players.</summary>
	public static readonly string[] Characters = { "Character_Alice", "Character_Cat", "Character_MadHatter", "Character_Queen" };
	/// <summary>Story levels on the map: the code's 100 (the pin and Next stop at index 99).</summary>
	public const int LevelCount = 100;

	/// <summary>Registers the build list and the builder with the engine stand-in.</summary>
	public static void Register()
	{
		EngineHost.SceneNames = new[] { "Init", "Intro", "Edit" };
		EngineHost.SceneBuilder = Build;
	}

	public static void Build(string scene)
	{
		switch (scene)
		{
			case "Init": BuildInit(); break;
			case "Intro": BuildIntro(); break;
			case "Edit": BuildEdit(); break;
		}
	}

	static void BuildInit()
	{
		PsdkInit init = new GameObject("PsdkInit").AddComponent<PsdkInit>();
		init.StateJSON = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "StateData.json")));
		init.loadingLine = At(new GameObject("Canvas"), "LoadingLine").AddComponent<Image>();
	}

	static void BuildIntro()
	{
		GameObject root = new GameObject("AppIntro");
		root.AddComponent<AudioSource>();
		AppIntroController intro = root.AddComponent<AppIntroController>();
		BlankClips(intro);
		GameObject canvas = At(root, "UI/IntroSceneCanvas");
		At(canvas, "FADER").AddComponent<Image>().enabled = false;
		// Slide-in tween [0] and slide-out tween [1] on each intro button; the logo only slides.
		foreach (string b in new[] { "ButtonPlay", "ButtonSkip", "Store", "MoreApps", "Settings" })
		{
			At(canvas, b).AddComponent<TweenAnchorPosition>();
			At(canvas, b).AddComponent<TweenAnchorPosition>();
		}
		At(canvas, "Logo").AddComponent<TweenAnchorPosition>();
		foreach (string d in new[] { "DIALOGS/GemStore", "DIALOGS/QuitApp", "DIALOGS/NoInternetConnection", "OVERLAY/SurprizeBox" })
			At(canvas, d).SetActive(false);
		SurprizeBoxes(At(canvas, "OVERLAY/SurprizeBox"));
		intro.m_LoadingCanvas = At(root, "UI/LoadingCanvas");
		intro.m_LoadingLine = At(intro.m_LoadingCanvas, "BottomLoading/LoadingLineMask/Line").AddComponent<Image>();
		At(intro.m_LoadingCanvas, "LoadingMiddle").SetActive(false);

		// The intro camera's clip ends with an animation event calling FinishIntro.
		IntroClip clip = new GameObject("Intro").AddComponent<IntroClip>();
		clip.m_Controller = intro;
		// Handlers wired in the editor: Play starts the intro (and its camera clip), Skip finishes it.
		At(canvas, "ButtonPlay").AddComponent<Button>().onClick.AddListener(() => { intro.OnContinueClick(); clip.Play(); });
		At(canvas, "ButtonSkip").AddComponent<Button>().onClick.AddListener(() => intro.FinishIntro(1));
	}

	static void BuildEdit()
	{
		GameObject app = At(new GameObject("AllScene"), "App");
		app.SetActive(false);
		app.AddComponent<App>();
		At(app, "Defaults").AddComponent<Defaults>();
		At(app, "HUD").AddComponent<HUD>();
		At(app, "Levels").AddComponent<Levels>();
		At(app, "WorldSelection").AddComponent<DialogWorldSelection>();
		At(app, "QualitySettingsController").AddComponent<QualitySettingsController>();
		At(app, "DIALOGS/CharacterSelection").AddComponent<DialogCharacterSelection>();
		At(app, "DIALOGS/Collections").AddComponent<DialogCollections>();
		At(app, "DIALOGS/PowerUp").AddComponent<DialogPowerUp>();
		At(app, "DIALOGS/SuggesterToBuy").AddComponent<DialogSuggesterToBuy>();
		At(app, "DIALOGS/Fail").AddComponent<DialogFail>();
		At(app, "DIALOGS/Finish").AddComponent<DialogFinish>();
		At(app, "DIALOGS/Pause").AddComponent<DialogPause>();
		At(app, "DIALOGS/Settings").AddComponent<DialogSettings>();
		At(app, "DIALOGS/GemStore").AddComponent<DialogGemStore>();
		At(app, "DIALOGS/Multiplayer").AddComponent<DialogMultiplayer>();
		At(app, "DIALOGS/LevelSelect").AddComponent<DialogLevelSelect>();
		At(app, "DIALOGS/FinishMultiplayer").AddComponent<DialogFinishMultiplayer>();
		At(app, "DIALOGS/SurprizeBox").AddComponent<DialogSurprizeBox>();
		At(app, "DIALOGS/GoldStore").AddComponent<DialogGoldStore>();
		At(app, "DIALOGS/DailyTasks").AddComponent<DialogDailyTasks>();
		At(app, "DIALOGS/RateMe").AddComponent<DialogRateMe>();
		At(app, "DIALOGS/QuitApp").AddComponent<DialogQuitApp>();
		At(app, "DIALOGS/NoInternetConnection").AddComponent<DialogNoInternetConnection>();
		At(app, "DIALOGS/Lives").AddComponent<DialogLives>();
		At(app, "DIALOGS/Failed").AddComponent<DialogFailed>();
		At(app, "DIALOGS/RabbitHole").AddComponent<DialogRabbitHole>();
		At(app, "DIALOGS/FinishEndless").AddComponent<DialogFinishEndless>();
		At(app, "DIALOGS/LevelBriefing").AddComponent<DialogLevelBriefing>();
		At(app, "LetterCollecting").AddComponent<LetterCollecting>();
		GameObject sounds = At(app, "Sounds");
		sounds.AddComponent<Sounds>();
		for (int i = 0; i < 3; i++)
			sounds.AddComponent<AudioSource>().loop = i != 1;  // music, steps, second music (the music sources loop)
		At(app, "Notifications").AddComponent<Notifications>();
		At(app, "Fader").AddComponent<GUIFader>();
		At(app, "LevelTutorial").AddComponent<LevelTutorial>();

		GameObject camera = At(app, "MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollow>();
		camera.AddComponent<CameraBlur>();
		GameObject events = At(app, "EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<StandaloneInputModule>();

		// Canvases: the HUD's hold buttons, the dialogs that start hidden without hiding themselves, the map pin.
		GameObject gui = new GameObject("GUI");
		At(gui, "HUD/UsePower").AddComponent<HoldButton>();
		At(gui, "HUD/Jump").AddComponent<HoldButton>();
		foreach (string d in new[] { "Fail", "Finish", "Pause", "Failed", "FinishMultiplayer", "FinishEndless" })
			At(gui, "DIALOGS/" + d).SetActive(false);
		GameObject mapCanvas = new GameObject("GUIMap");
		mapCanvas.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);  // a screen-space canvas
		GameObject content = At(mapCanvas, "MAP/Content");
		At(content, "Pin/Parent").AddComponent<TweenAnchorPosition>();
		// The map's layout: level buttons spaced along the content, one pin icon per character.
		for (int i = 0; i < LevelCount; i++)
			At(content, "Level" + i).GetComponent<RectTransform>().anchoredPosition = new Vector2(300 + 250 * i, 0);
		foreach (string c in Characters)
			At(content, "Pin/Parent/" + c);
		SurprizeBoxes(At(gui, "OVERLAY/SurprizeBox"));
		At(gui, "DIALOGS/RateMe/ButtonDontAsk/Checked").SetActive(false);  // "don't ask again" starts unticked

		// Assets: prefabs and level parts live under an inactive holder, as project assets would.
		GameObject assets = new GameObject("Assets");
		assets.SetActive(false);
		Prefabs prefabs = At(app, "Prefabs").AddComponent<Prefabs>();
		BuildPrefabs(prefabs, app, assets);
		BuildMap(At(app, "Map"), assets, prefabs);
	}

	static void BuildPrefabs(Prefabs p, GameObject app, GameObject assets)
	{
		p.m_Players = new GameObject[Characters.Length];
		for (int i = 0; i < Characters.Length; i++)
			p.m_Players[i] = Character(At(assets, Characters[i]));
		p.m_Environment = At(app, "Environment");
		At(p.m_Environment, "Rabit/Model");  // the endless intro spawns its effect at the rabbit's first child
		p.m_FailObject = At(app, "FailObject");
		p.m_FailCamera = At(app, "FailCamera").AddComponent<Camera>();
		p.m_MainCamera = At(app, "MainCamera").GetComponent<Camera>();
		p.m_Effects = Blanks(assets, "Effect", Enum.GetValues(typeof(PrefabEffect)).Length);
		p.m_CoinForms = Blanks(assets, "CoinForm", 1);
		p.m_CoinPrefab = At(assets, "Coin");
		p.m_CloudPrefab = At(assets, "Cloud");
		p.m_TriggerWow = At(assets, "TriggerWow");
		p.m_TriggerPunch = At(assets, "TriggerPunch");
		p.m_TriggerTrap = At(assets, "TriggerTrap");
		p.m_AudioShot = At(assets, "AudioShot");
		p.m_AudioShot.AddComponent<AudioSource>();
		p.m_SoundClips = Clips(typeof(SoundClips));
		p.m_MusicClips = Clips(typeof(MusicClips));
		p.m_AliceSkins = new[] { new Texture() };
		p.m_CatSkins = new[] { new Texture() };
		p.m_QueenSkins = new[] { new Texture() };
		p.m_MadHatterSkins = new[] { new Texture() };
		p.m_MultiplayerSurprizeMaterial = new Material((Material)null);
		p.m_Sky = new FogData[5];
		for (int i = 0; i < p.m_Sky.Length; i++)
			p.m_Sky[i] = new FogData { m_SkyMaterial = new Material((Material)null), m_FogColor = Color.white, m_Start = 20, m_End = 200 };
		p.m_Backgrounds = new BackgroundData[5];
		for (int i = 0; i < p.m_Backgrounds.Length; i++)
			p.m_Backgrounds[i] = new BackgroundData { m_Backgrounds = new List<LineHolder>() };
	}

	/// <summary>A runner prefab: the motor and the children it reaches by name, enumerates or searches deep.</summary>
	static GameObject Character(GameObject c)
	{
		c.tag = "Player";
		c.AddComponent<CustomCharacterMotor>();
		At(c, "Player Model/Body").AddComponent<SkinnedMeshRenderer>();
		foreach (string n in new[] { "Player Model/MagnetEffect", "Player Model/SuperCloth", "FloorChecks/Front", "FloorChecks/Back" })
			At(c, n);
		return c;
	}

	/// <summary>The generators share one MapGenerator on Map; levels, the race and the endless run are straight platforms.</summary>
	static void BuildMap(GameObject map, GameObject assets, Prefabs p)
	{
		MapGenerator generator = map.AddComponent<MapGenerator>();
		generator.m_Analogs = new GenerationItemsAnalogSO();
		map.AddComponent<LevelGeneration>().m_Generator = generator;
		map.AddComponent<EndlessGeneration>().m_Generator = generator;
		map.AddComponent<MultiplayerGeneration>().m_Generator = generator;
		map.AddComponent<DebugCurrentPlatform>();

		LineHolder straight = Straight(At(assets, "StraightPlatform"), 6, 10f);
		p.m_Levels = new GenerationItemsSO[LevelCount];
		for (int i = 0; i < LevelCount; i++)
			p.m_Levels[i] = Level("Level" + (i + 1), straight, 3);
		p.m_MultiplayerLevel = Level("Multiplayer", straight, 4);
		p.m_EndlessLevel = Level("Endless", straight, 0);
		p.m_EndlessLevel.m_Levels[0].m_LevelDistance = 1000f;
	}

	/// <summary>A level of one difficulty step that plays the platform count times; 0 means random platforms.</summary>
	static GenerationItemsSO Level(string name, LineHolder platform, int count)
	{
		GenerationLevelItem entry = new GenerationLevelItem();
		entry.m_LevelPlatforms = new[] { platform };
		entry.m_PredefinedLevelSequence = new int[count];
		entry.m_LevelDistance = count * ((PathDrawing)platform.m_PartObjects[0]).GetLength();
		GenerationItemsSO level = new GenerationItemsSO();
		level.name = name;
		level.m_Levels = new[] { entry };
		level.m_1StarPercent = 30;
		level.m_2StarPercent = 60;
		level.m_3StarPercent = 90;
		return level;
	}

	/// <summary>A platform whose only part is a straight path of points spaced apart along z.</summary>
	static LineHolder Straight(GameObject go, int points, float spacing)
	{
		LineHolder holder = go.AddComponent<LineHolder>();
		PathDrawing path = At(go, "PATH").AddComponent<PathDrawing>();
		path.m_Type = LineTypes.PATH;
		for (int i = 0; i < points; i++)
		{
			Transform point = At(path.gameObject, i.ToString()).transform;
			point.localPosition = new Vector3(0, 0, i * spacing);
			path.m_Points.Add(point);
		}
		path.LookForward();
		holder.m_PartObjects.Add(path);
		holder.m_PartTypes.Add(LineTypes.PATH);
		return holder;
	}

	/// <summary>The five box slots of a box dialog: the box, and per content the card or counter shown, with the
	/// entry and pop scale tweens ([0], [1]) the opening plays; cards sit at the index the code picks, the card back
	/// after them.</summary>
	static void SurprizeBoxes(GameObject dialog)
	{
		for (int i = 1; i <= 5; i++)
		{
			GameObject box = At(dialog, "Box" + i);
			At(box, "SuprizeBox/Particle");
			foreach (string content in new[] { "CollectionItem", "CharacterCurrency", "Gold", "Diamonds" })
			{
				GameObject outcome = At(box, content);
				outcome.AddComponent<TweenScale>().enabled = false;
				outcome.AddComponent<TweenScale>().enabled = false;
				int cards = content == "CollectionItem" ? 20 : content == "CharacterCurrency" ? 3 : 0;
				for (int c = 0; c < cards; c++)
					At(outcome, "Coin01/" + c);
				At(outcome, cards > 0 ? "Coin01/SurpriseBoxCard" : "Coin01/Text");
			}
		}
	}

	// ---- helpers ----

	/// <summary>The object at path under root, created by the engine stand-in's lookup if missing.</summary>
	public static GameObject At(GameObject root, string path)
	{
		return root.transform.Find(path).gameObject;
	}

	static GameObject[] Blanks(GameObject assets, string name, int count)
	{
		GameObject[] list = new GameObject[count];
		for (int i = 0; i < count; i++)
			list[i] = At(assets, name + i);
		return list;
	}

	/// <summary>One blank clip per enum value, indexed by the value.</summary>
	static AudioClip[] Clips(Type clipEnum)
	{
		string[] names = Enum.GetNames(clipEnum);
		AudioClip[] clips = new AudioClip[names.Length];
		for (int i = 0; i < names.Length; i++)
			clips[i] = new AudioClip { name = names[i] };
		return clips;
	}

	/// <summary>Blank clips for the inspector fields of c that refer to sounds.</summary>
	static void BlankClips(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(c, new AudioClip { name = f.Name });
		}
	}
}
