/*
 * Acts as the scene-wide registry and mode switcher. Start registers each MainComponent found
 * under fixed child paths in a dictionary keyed by its concrete type, then calls SetGUI, Init and
 * LateInit on all of them in three separate passes, so every component can already reach every
 * other through Get<T> during Init. LoadMenu, LoadLevel, LoadMultiplayer and LoadEndlessLevel
 * share one shape: set up players, reset the time scale, Reset every component, pick music, load
 * the world, fade in, and finally call LevelLoaded on every component. Other code, such as
 * ActivateByDifficulty, reaches the components through the static m_Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class App : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it is set before this object's Start registers the components.
    /// </summary>
    public static App m_Instance;
    public static GameObject m_GUI;
    public bool m_LoadedLevel;
    public bool m_PrefsDeleted;
    /// <summary>
    /// Flipped only by the debug speed button in OnGUI here.
    /// </summary>
    public static bool m_SpeedFaster;
    public static bool m_NavigationTutorialEnabled = true;

    /// <summary>
    /// Keyed by c.GetType(), so a second component of the same concrete type replaces the first.
    /// Get&lt;T&gt; also needs the exact registered type; a base type is not found.
    /// </summary>
    private Dictionary<Type, MainComponent> m_Components = new Dictionary<Type, MainComponent>();
    /// <summary>
    /// Time scale saved by the debug slow-down button so that the next press can restore it.
    /// </summary>
    private float timeScaleOnSlowDown = 1;

    private void Awake()
    {
        m_Instance = this;
    }
    private void Start() {
        Application.targetFrameRate = 30;
        // Throws if no object named EventSystem exists, because GetComponent is called on the null
        // result of GameObject.Find.
        Destroy(GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.StandaloneInputModule>());

        // Each path must exist and carry the named component, or Find or Add throws. The three
        // generation components all live on the Map object.
        Add(transform.Find("Defaults").GetComponent<Defaults>());
        Add(transform.Find("Prefabs").GetComponent<Prefabs>());
        Add(transform.Find("Map").GetComponent<LevelGeneration>());
        Add(transform.Find("Map").GetComponent<EndlessGeneration>());
        Add(transform.Find("Map").GetComponent<MultiplayerGeneration>());
        Add(transform.Find("HUD").GetComponent<HUD>());
        Add(transform.Find("Levels").GetComponent<Levels>());
        Add(transform.Find("WorldSelection").GetComponent<DialogWorldSelection>());
        Add(transform.Find("QualitySettingsController").GetComponent<QualitySettingsController>());
        Add(transform.Find("DIALOGS/CharacterSelection").GetComponent<DialogCharacterSelection>());
        Add(transform.Find("DIALOGS/Collections").GetComponent<DialogCollections>());
        Add(transform.Find("DIALOGS/PowerUp").GetComponent<DialogPowerUp>());
        Add(transform.Find("DIALOGS/SuggesterToBuy").GetComponent<DialogSuggesterToBuy>());
        Add(transform.Find("DIALOGS/Fail").GetComponent<DialogFail>());
        Add(transform.Find("DIALOGS/Finish").GetComponent<DialogFinish>());
        Add(transform.Find("DIALOGS/Pause").GetComponent<DialogPause>());
        Add(transform.Find("DIALOGS/Settings").GetComponent<DialogSettings>());
        Add(transform.Find("DIALOGS/GemStore").GetComponent<DialogGemStore>());
        Add(transform.Find("DIALOGS/Multiplayer").GetComponent<DialogMultiplayer>());
        Add(transform.Find("DIALOGS/LevelSelect").GetComponent<DialogLevelSelect>());
        Add(transform.Find("DIALOGS/FinishMultiplayer").GetComponent<DialogFinishMultiplayer>());
        Add(transform.Find("DIALOGS/SurprizeBox").GetComponent<DialogSurprizeBox>());
        Add(transform.Find("DIALOGS/GoldStore").GetComponent<DialogGoldStore>());
        Add(transform.Find("DIALOGS/DailyTasks").GetComponent<DialogDailyTasks>());
        Add(transform.Find("DIALOGS/RateMe").GetComponent<DialogRateMe>());
        Add(transform.Find("DIALOGS/QuitApp").GetComponent<DialogQuitApp>());
        Add(transform.Find("DIALOGS/NoInternetConnection").GetComponent<DialogNoInternetConnection>());
        Add(transform.Find("DIALOGS/Lives").GetComponent<DialogLives>());
        Add(transform.Find("DIALOGS/Failed").GetComponent<DialogFailed>());
        Add(transform.Find("DIALOGS/RabbitHole").GetComponent<DialogRabbitHole>());
        Add(transform.Find("DIALOGS/FinishEndless").GetComponent<DialogFinishEndless>());
        Add(transform.Find("DIALOGS/LevelBriefing").GetComponent<DialogLevelBriefing>());
        Add(transform.Find("LetterCollecting").GetComponent<LetterCollecting>());
        Add(transform.Find("Sounds").GetComponent<Sounds>());
        Add(transform.Find("Notifications").GetComponent<Notifications>());
        Add(transform.Find("Fader").GetComponent<GUIFader>());
        // The camera is found by the object name MainCamera, not through Camera.main.
        Add(GameObject.Find("MainCamera").GetComponent<CameraFollow>());

        m_GUI = GameObject.Find("GUI");

        // Every component gets the GUI before any Init runs, and every Init finishes before any
        // LateInit, so each pass can rely on the one before it.
        foreach (var type in m_Components.Keys)
            m_Components[type].SetGUI(m_GUI);
        foreach (var type in m_Components.Keys)
            m_Components[type].Init();
        // ElementAt walks the dictionary from the start on each call, so this pass costs O(n²)
        // over the component count.
        for (int i = 0; i < m_Components.Count; i++)
            m_Components.ElementAt(i).Value.LateInit();

        if (LevelTutorial.IsTutorialEnabled())
            LevelTutorial.EnableOnMenu();

        Debug.Log("SetFadeToAlpha93");

        Get<GUIFader>().SetFadeToAlpha();
        // The banner object is shown or hidden at startup according to what PSDKWrapper.ShowBanner
        // returns.
        GameObject.Find("GUI").transform.FindChild("BANNER").gameObject.SetActive(PsdkSingleton<PSDKWrapper>.Instance.ShowBanner());

        //note: it is important to start coroutine here only because app component will be destroyed after level will be loaded - so it can't start courtine in asynchronous mode

        StartCoroutine(App1StLaunch());

    }
    /// <summary>
    /// Waits for the next fixed-update point so that loading happens after Start and all component
    /// inits have finished. Level 0 is loaded only when Defaults reports the level-1 intro fall to
    /// the chair as not done; otherwise the menu stays.
    /// </summary>
    private IEnumerator App1StLaunch() {
        yield return new WaitForFixedUpdate();

        if (!Defaults.IsLvl1IntroFallToChairDone())
        {
            LoadLevel(0);
        }
    }

    /// <summary>
    /// SetApp runs before registration, and registering a type that is already present overwrites
    /// the earlier entry.
    /// </summary>
    void Add(MainComponent c) {
        c.SetApp(this);
        m_Components[c.GetType()] = c;
    }

    /// <summary>
    /// Throws KeyNotFoundException when T was never registered. The stored value has exactly type
    /// T, so the as-cast succeeds.
    /// </summary>
    public T Get<T> () where T : MainComponent {
        return m_Components[typeof(T)] as T;
    }

    /// <summary>
    /// Indexes by the dictionary's enumeration order. An index outside 0 to count-1 throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public MainComponent Get(int i) {
        return m_Components[m_Components.ElementAt(i).Key];
    }

    public int GetComponentCount() {
        return m_Components.Keys.Count;
    }

    	// On PC, only Pause when false is triggered.
	// On Mobile, both Pause calls are sent, true and false.
	// Pause false happens right before OnApplicationFocus( true )
	// OnApplicationFocus false happens right before Pause true
    public void OnApplicationPause(bool pauseStatus) {
        // Only a resume (false) does anything. It opens the pause dialog when a level is playing,
        // some player is ready or the level intro has played, and the dialog is not already open.
        if (!pauseStatus) { 
            if (Get<DialogPause>() != null) {
                if (Get<Prefabs>().IsAnyPlayerReady() || (Get<Prefabs>().IsLevelIntroPlayed())) {
                    if (Get<Levels>().IsPlaying() && !Get<DialogPause>().IsOpened()) {

                        Debug.Log("dialog closed and opening");

                        Get<DialogPause>().ShowDialog(true);
                        
                    }
                } 
            }
            
        }
    }

    /// <summary>
    /// The navigation order is stored before the Reset pass, so components resetting below and the
    /// tutorial check at the end see the requested mode.
    /// </summary>
    public void LoadMenu(Defaults.NavigationOrder andForceLoadNavigation = Defaults.NavigationOrder.Nothing) {
        Get<Defaults>().m_CurrentNavigationTutorialMode = andForceLoadNavigation;
        m_LoadedLevel = false;

		// Resets any pause or debug slow-down so that it does not carry into the menu.
		Time.timeScale = 1;


		foreach (var type in m_Components.Keys)
            m_Components[type].Reset();

        Get<Sounds>().PlayMusic(MusicClips.MenuMusic);
        
        Get<GUIFader>().SetFadeToAlpha();

        if (LevelTutorial.IsTutorialEnabled())
            LevelTutorial.EnableOnMenu();

        if (Get<Defaults>().IsNowAnyTutorialEnabled()) {
            //if rabbit hole is shown - all other navigation will be hided automaticly

            if (Get<Defaults>().m_CurrentNavigationTutorialMode != Defaults.NavigationOrder.RabbitHole) {
                // Slides the top-left counters, more-apps button and navigation in, then records
                // the current navigation step as completed through Defaults.
                Get<HUD>().MoveInTopLeftCounters();
                Get<HUD>().MoveInMoreApps();
                Get<HUD>().MoveInNavigation();

                Defaults.SetTutorialNavigationCompleted(Get<Defaults>().m_CurrentNavigationTutorialMode);
            }        
        }

        
    }

    /// <summary>
    /// Loading is handed to PSDKWrapper as a callback; the returned flag is only logged here.
    /// </summary>
    public void ShowInterstitialAndLoadLevel(int level)
    {
        bool interstitialShown = PSDKWrapper.TryShowInterstitialAndLoadLevel(() => LoadLevel(level));
        Debug.Log("Interstitial before level in App:ShowInterstitialAndLoadLevel, value: " + interstitialShown);
    }

    /// <summary>
    /// Single-player load: slot 0 is recreated with the selected character and seated before the
    /// shared load sequence runs.
    /// </summary>
    public void LoadLevel(int level) {
        Get<Prefabs>().DestroyPlayers();

        // Arguments are slot 0, the selected character, skin 0, and zero start and finish
        // positions.
        Get<Prefabs>().RecreatePlayer(0, Get<DialogCharacterSelection>().GetCharacterID(), 0, Vector3.zero, Vector3.zero);
        Get<Prefabs>().ActivatePlayer(0);
        Get<Prefabs>().SitPlayer(0);

        m_LoadedLevel = true;

        Time.timeScale = 1;

        // The index is set before the Reset pass, so any component that reads it during Reset sees
        // the new level.
        Get<LevelGeneration>().SetLevelIndex(level);
        foreach (var type in m_Components.Keys)
            m_Components[type].Reset();

        Get<Sounds>().PlayMusic(MusicClips.GameMusic);

        Get<DialogWorldSelection>().LoadLevel(level);

        Get<Prefabs>().ActivateIntroCharacters();

        Get<GUIFader>().SetFadeToAlpha();

        // The intro and the timed duration event start only once the fade ends, not at load time.
        Get<GUIFader>().SetFadeEndDelegate(delegate () {
            Get<Prefabs>().PlayIntroOnLevelStart();

			PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventStart(
				Get<LevelGeneration> ().GetLevelName (true) + "_Duration",
				string.Empty,
				string.Empty
			);
        });

        LevelTutorial.EnableOnLevel();

        // Runs last, after the world is loaded and the fade is set up.
        foreach (var type in m_Components.Keys) {
            m_Components[type].LevelLoaded();
        }
    }

    public void LoadMultiplayer(int kingdom) {
        Get<Prefabs>().DestroyPlayers();
        Get<Prefabs>().ResetPlaces();

        // Worked example with these values: start slot i sits at x = 1.4 - i, z = 0.5i, so slot 0
        // is at (1.4,0,0) and slot 3 at (-1.6,0,1.5). Finish slot i sits at x = 0.75 - 0.5i, z = 3
        // + 0.5i, so slot 0 is at (0.75,0,3) and slot 3 at (-0.75,0,4.5).
        float startSpacing = 1.0f;

        float laneOffset = 0.5f;
        float weaveOffset = 0.5f;

        var posStart = new Vector3[4];
        for (int i = 0; i < 4; i++)
            posStart[i] = new Vector3(startSpacing * 1.4f - startSpacing * i, 0, weaveOffset * i);

        var posFinish = new Vector3[4];
        for (int i = 0; i < 4; i++)
            posFinish[i] = new Vector3(laneOffset * 1.5f - laneOffset * i, 0, weaveOffset * i + 3);

        // Only connected slots get a player, each with a random first power-up and its name. Slot
        // 0 is the local player with the main name colour, a timeout and its place reset; every
        // other slot is marked as AI.
        for (int i = 0; i < 4; i++)
            if (Get<DialogMultiplayer>().IsConnected(i)) {                
                Get<Prefabs>().RecreatePlayer(i, Get<DialogMultiplayer>().GetPlayerCharacterID(i), Get<DialogMultiplayer>().GetPlayerSkin(i), posStart[i], posFinish[i]);
                Get<Prefabs>().ActivatePlayer(i);

                Get<Prefabs>().StartRunPlayer(i);
                Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>().SetPowerUp(RandomPowerUp.FirstRandom());

                Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>().SetName(Get<DialogMultiplayer>().GetPlayerName(i));
                if (i > 0)
                    Get<Prefabs>().SetPlayerIsAI(i, true);
                else {
                    Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>().SetMainNameColor();
                    Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>().EnableTimeOut();
                    Get<Prefabs>().GetPlayer(i).GetComponent<CustomCharacterMotor>().ResetPlace(6f); // some player went for pawn-up so that we fix for 6 pos
                }
            }

        m_LoadedLevel = true;

        Time.timeScale = 1;        

        foreach (var type in m_Components.Keys)
            m_Components[type].Reset();

        Get<Sounds>().PlayMusic(MusicClips.GameMusic);

        Get<DialogWorldSelection>().LoadMultiplayer(kingdom);

        Get<Prefabs>().ActivateIntroCharacters();

        Get<GUIFader>().SetFadeToAlpha();
               
        // The camera is set up only when Levels reports multiplayer, targeting the LookTarget
        // child of the main player.
        if (Get<Levels>().isPlayingMultiplayer())
        {            
            Get<CameraFollow>().SetupMultiplayerStart(Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().transform.Find("LookTarget"));
        }

        Get<GUIFader>().SetFadeEndDelegate(delegate (){
            Get<Prefabs>().PlayIntroOnLevelStart();

			// Multiplayer starts a race-scene timed event in addition to the level duration event
			// used by the other modes.
			PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventStart("TrackRaceScene", string.Empty, string.Empty);
			PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventStart(
				Get<LevelGeneration>().GetLevelName(true) + "_Duration",
				string.Empty,
				string.Empty
			);
            
        });

        LevelTutorial.EnableOnLevel(100); // Multiplayer counts as "Endless" inside tutorial

        foreach (var type in m_Components.Keys)
        {
            m_Components[type].LevelLoaded();

        }
    }

    /// <summary>
    /// Endless load: unlike LoadLevel, player 0 is recreated and activated but not seated.
    /// </summary>
    public void LoadEndlessLevel() {
        Get<Prefabs>().DestroyPlayers();

        Get<Prefabs>().RecreatePlayer(0, Get<DialogCharacterSelection>().GetCharacterID(), 0, Vector3.zero, Vector3.zero);
        Get<Prefabs>().ActivatePlayer(0);

        m_LoadedLevel = true;

        Time.timeScale = 1;

        // Set before the Reset pass, with the same 100 that LevelTutorial.EnableOnLevel receives
        // below.
        Get<LetterCollecting>().SetCustomLevelIdForWord(100);
        foreach (var type in m_Components.Keys)
            m_Components[type].Reset();

        Get<Sounds>().PlayMusic(MusicClips.GameMusic);

        Get<DialogWorldSelection>().LoadEndlessLevel();
        
        Get<Prefabs>().ActivateIntroCharacters();

        Get<GUIFader>().SetFadeToAlpha();
        
        Get<GUIFader>().SetFadeEndDelegate(delegate () {
            Get<Prefabs>().PlayIntroOnLevelStart();
            PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventStart(
                Get<LevelGeneration>().GetLevelName(true) + "_Duration",
                string.Empty,
                string.Empty
            );
        });

        LevelTutorial.EnableOnLevel(100);

        foreach (var type in m_Components.Keys) {
            m_Components[type].LevelLoaded();
        }
            
    }


    void OnGUI() {
        // The debug buttons are drawn only while Reporter.show is set, as one row at 75% of screen
        // height laid out right to left from 0.88 of the width.
        if (Reporter.show) {
            if (GUI.Button(new Rect(Screen.width * 0.88f, Screen.height * 0.75f, Screen.width * 0.12f, Screen.height * 0.05f), (LevelTutorial.IsTutorialEnabled() ? "Disable" : "Enable") + " Tutorial")) {
                LevelTutorial.SetTutorialEnabled(!LevelTutorial.IsTutorialEnabled());
            }

            if (GUI.Button(new Rect(Screen.width * 0.79f, Screen.height * 0.75f, Screen.width * 0.09f, Screen.height * 0.05f), (PSDKWrapper.AdvertisementsEnabled ? "Disable" : "Enable") + " Ads"))
            {
                    if (PSDKWrapper.AdvertisementsEnabled)
                        PsdkSingleton<PSDKWrapper>.Instance.SetAdvertisementsEnabled(false);
                    else
                        PsdkSingleton<PSDKWrapper>.Instance.SetAdvertisementsEnabled(true);                
            }

            // Re-enabling the store also calls StoreService.GetInstance; disabling only sets the
            // flag.
            if (GUI.Button(new Rect(Screen.width * 0.69f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), (StoreService.m_StoreDisabled ? "Enable" : "Disable") + " Store")) {
                if (StoreService.m_StoreDisabled) {
                    StoreService.m_StoreDisabled = false;
                    StoreService.GetInstance();
                }
                else {
                    StoreService.m_StoreDisabled = true;
                }
            }

            if (GUI.Button(new Rect(Screen.width * 0.59f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), "Rate")) {
                Get<DialogRateMe>().DebugShowForce();
            }

            if (GUI.Button(new Rect(Screen.width * 0.49f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), "Delete prefs")) {
                // Records the deletion in m_PrefsDeleted alongside wiping all PlayerPrefs.
                m_PrefsDeleted = true;
                PlayerPrefs.DeleteAll();
            }

            if (GUI.Button(new Rect(Screen.width * 0.39f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), (m_SpeedFaster ? "Reset" : "Faster") + "Speed")) {
                m_SpeedFaster = !m_SpeedFaster;
            }

            if (GUI.Button(new Rect(Screen.width * 0.29f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), "Offer")) {
                Get<DialogSuggesterToBuy>().ShowDialog(true);
            }

            if (GUI.Button(new Rect(Screen.width * 0.19f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), (m_NavigationTutorialEnabled ? "Disable" : "Enable") + " navtut")) {
                m_NavigationTutorialEnabled = !m_NavigationTutorialEnabled;
            }            

            // Above 0.9 the current scale is saved and dropped to 0.2; otherwise the saved scale
            // returns. For example, 1 becomes 0.2, and the next press restores 1.
            if (GUI.Button(new Rect(Screen.width * 0.09f, Screen.height * 0.75f, Screen.width * 0.1f, Screen.height * 0.05f), (Time.timeScale > 0.9f ? "Down" : "Up") + " Speed")) {
                if (Time.timeScale > 0.9f) {
                    timeScaleOnSlowDown = Time.timeScale;
                    Time.timeScale = 0.2f;
                }
                else
                    Time.timeScale = timeScaleOnSlowDown;
            }
        }
    }
}
