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
		// The debug spawner sits in the scene with no character set, so it spawns nothing.
		At(app, "TestSpawn").AddComponent<TestSpawn>();
		LevelTutorial tutorial = At(app, "LevelTutorial").AddComponent<LevelTutorial>();
		tutorial.m_TapToJumpElements = new List<Transform>();
		// Hints of the first two levels: a jump zone and, beside it, the praise label.
		foreach (string hint in new[] { "Lvl0_Jump", "Lvl1_DoubleJump" })
		{
			At(tutorial.gameObject, hint + "/Trigger").AddComponent<TriggerTutorialJump>();
			At(tutorial.gameObject, hint + "/Reply").AddComponent<Text>();
			At(tutorial.gameObject, hint + "/Reply").AddComponent<TweenScale>();
		}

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
		// The power-up icons the HUD shows, by name, while an effect lasts.
		foreach (string icon in Enum.GetNames(typeof(PowerUps)))
		{
			At(gui, "HUD/PowerUpIcons/" + icon).AddComponent<TweenScale>();
			At(gui, "HUD/PowerUpIcons/" + icon).SetActive(false);
		}
		// Character cards the race lobby and results clone: the Body the skin goes on, the Name label.
		foreach (string card in new[] { "Multiplayer/ScrollRect/Content/Character0/Model", "Multiplayer/ScrollRect/Content/Character1/Model",
			"Multiplayer/ScrollRect/Content/Character2/Model", "Multiplayer/ScrollRect/Content/Character3/Model", "FinishMultiplayer/Player1/Model (1)",
			"FinishMultiplayer/Player2/Model", "FinishMultiplayer/Player3/Model (2)", "FinishMultiplayer/Player4/Model (3)" })
		{
			At(gui, "DIALOGS/" + card + "/Body").AddComponent<SkinnedMeshRenderer>();
			At(gui, "DIALOGS/" + card + "/Name").AddComponent<Text>();
		}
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
		At(p.m_Environment, "Rabit/Model");  // the skipped and the endless intros spawn an effect at the rabbit's first child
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
		At(c, "Player Model/Body").AddComponent<SkinnedMeshRenderer>().isVisible = true;  // the camera follows the runner
		foreach (string n in new[] { "Player Model/MagnetEffect", "Player Model/SuperCloth", "FloorChecks/Front", "FloorChecks/Back", "Magnet/Particles" })
			At(c, n);
		return c;
	}

	/// <summary>The generators share one MapGenerator on Map; levels and the race play the platform with the track objects
	/// and the finish platform, the endless run the platform with the track objects.</summary>
	static void BuildMap(GameObject map, GameObject assets, Prefabs p)
	{
		MapGenerator generator = map.AddComponent<MapGenerator>();
		generator.m_Analogs = new GenerationItemsAnalogSO();
		map.AddComponent<LevelGeneration>().m_Generator = generator;
		map.AddComponent<EndlessGeneration>().m_Generator = generator;
		map.AddComponent<MultiplayerGeneration>().m_Generator = generator;
		map.AddComponent<DebugCurrentPlatform>();

		LineHolder[] track = { PlayPlatform(assets), FinishPlatform(assets) };
		p.m_Levels = new GenerationItemsSO[LevelCount];
		for (int i = 0; i < LevelCount; i++)
			p.m_Levels[i] = Level("Level" + (i + 1), track, 0, 1);
		p.m_MultiplayerLevel = Level("Multiplayer", track, 0, 1);
		p.m_EndlessLevel = Level("Endless", new[] { track[0] });
		p.m_EndlessLevel.m_Levels[0].m_LevelDistance = 1000f;
	}

	/// <summary>A level of one difficulty step that plays its platforms in the order given; none means random platforms.</summary>
	static GenerationItemsSO Level(string name, LineHolder[] platforms, params int[] sequence)
	{
		GenerationLevelItem entry = new GenerationLevelItem();
		entry.m_LevelPlatforms = platforms;
		entry.m_PredefinedLevelSequence = sequence;
		entry.m_LevelDistance = sequence.Length * ((PathDrawing)platforms[0].m_PartObjects[0]).GetLength();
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

	/// <summary>The platform a level plays first: a restart point, four coins, one of each pickup, four letters (all but
	/// the last of the config's longest word, five letters) and the flying last letter, a surprise box, a hedgehog, a
	/// hole and the running rabbit, along z.</summary>
	static LineHolder PlayPlatform(GameObject assets)
	{
		LineHolder holder = Straight(At(assets, "PlayPlatform"), 6, 10f);
		Place(holder, Prefab<TriggerRestartPosition>(assets, "Restart"), 2);
		Place(holder, Prefab<CollectableCoin>(assets, "Coin", "Model"), 5, 6, 7, 8);
		At(assets, "Coin/Model").AddComponent<MeshRenderer>();
		Place(holder, Prefab<CollectableMagnet>(assets, "Magnet"), 10);
		Place(holder, Prefab<CollectableFrenzy>(assets, "Frenzy"), 12);
		Place(holder, Prefab<CollectableSize>(assets, "Size"), 14);
		Place(holder, Prefab<CollectableSpeed>(assets, "Speed"), 16);
		Place(holder, Prefab<CollectableMultiplier>(assets, "Multiplier"), 18);
		Place(holder, Prefab<CollectableLetter>(assets, "Letter", "Letter"), 20, 21, 22, 23);
		Place(holder, Prefab<CollectablesFlying>(assets, "FlyingLetter", "Cloud", "Letter", "LetterGlow"), 24);
		Place(holder, Prefab<CollectableUnlocker>(assets, "Box", "Model"), 26);
		GameObject hedgehog = Prefab<EnemyHedgehog>(assets, "Hedgehog", "Model");
		At(hedgehog, "Model").AddComponent<CollisionDelegate>();
		At(hedgehog, "Model").AddComponent<MeshRenderer>();
		Place(holder, hedgehog, 30);
		Place(holder, Prefab<TriggerObsticle>(assets, "Hole"), 35);
		GameObject rabbit = Prefab<TriggerRabbit>(assets, "RabbitTrigger", "Rabbit/Player Model/Body", "Rabbit/FloorChecks");
		At(rabbit, "Rabbit").AddComponent<RabbitRunner>();
		At(rabbit, "Rabbit").AddComponent<CapsuleCollider>();
		At(rabbit, "Rabbit/Player Model/Body").AddComponent<MeshRenderer>();
		Place(holder, rabbit, 40);
		return holder;
	}

	/// <summary>The platform a level ends on: the finish table.</summary>
	static LineHolder FinishPlatform(GameObject assets)
	{
		LineHolder holder = Straight(At(assets, "FinishPlatform"), 6, 10f);
		Place(holder, Prefab<TriggerFinish>(assets, "Finish"), 20);
		return holder;
	}

	/// <summary>A track-object prefab: the game's component T and the children its code reaches.</summary>
	static GameObject Prefab<T>(GameObject assets, string name, params string[] children) where T : GenerationObject
	{
		GameObject go = At(assets, name);
		go.AddComponent<T>();
		foreach (string child in children)
			At(go, child);
		return go;
	}

	/// <summary>An object part of the platform: copies of source at the z positions, each point carrying the source's
	/// GenerationObject settings as the level editor leaves them.</summary>
	static void Place(LineHolder holder, GameObject source, params float[] z)
	{
		ObjectDrawing part = At(holder.gameObject, "Line_" + source.name).AddComponent<ObjectDrawing>();
		part.m_Type = LineTypes.OBJECT;
		part.m_SourceObject = source;
		part.m_Path = (PathDrawing)holder.m_PartObjects[0];
		for (int i = 0; i < z.Length; i++)
		{
			GameObject point = At(part.gameObject, i.ToString());
			point.transform.localPosition = new Vector3(0, 0, z[i]);
			foreach (GenerationObject setting in source.GetComponents<GenerationObject>())
				point.AddComponent(setting.GetType());
			part.m_Points.Add(point.transform);
			part.m_Instances.Add(null);
		}
		holder.m_PartObjects.Add(part);
		holder.m_PartTypes.Add(LineTypes.OBJECT);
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
