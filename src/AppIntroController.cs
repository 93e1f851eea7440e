/*
 * Runs the intro scene and the store and reward dialogs that can be opened from it. Start caches
 * UI and animator references, wires the settings, store and more-apps buttons, and two seconds
 * later starts loading the "Edit" scene additively, feeding its progress into a fill-image loading
 * bar. Pressing play runs the intro animation; FinishIntro fades to black and swaps to Edit, or
 * defers the swap to LoadEditScene if loading is still running. The gem store sells a surprise box
 * for diamonds or a rewarded video. That box feeds a dialog where up to five collected boxes are
 * laid out and opened one after another with random contents. Coroutines and UI callbacks share
 * flags such as m_EditSceneLoaded, m_LoadEditIfAfterFinished, m_UnopenedBoxCount and
 * m_OpenedBoxes.
 */
using UnityEngine;
using System.Collections;
using System;
using TabTale.Plugins.PSDK;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;
using TabTale.ConfigViaServer;

public class AppIntroController : MonoBehaviour {
	/// <summary>
	/// Image under UI/IntroSceneCanvas/FADER, found in Start; FadeToBlack animates its alpha
	/// through a TweenTextColor to dim or black out the screen.
	/// </summary>
	private Transform m_Fader;
	/// <summary>
	/// Indexed by the numeric suffix that SetParamFor_AnimatorId parses from its argument.
	/// </summary>
	public Animator[] m_UseAnimators;

	/// <summary>
	/// Set to this in Start, so it refers to the controller that started most recently.
	/// </summary>
	public static AppIntroController instance;
	public AudioClip m_ButtonClick;
	public AudioClip m_DialogOpenAudio;
	public AudioClip m_IntroMusic;

	/// <summary>
	/// Both buttons are public but Start overwrites them with children of m_GUI, so inspector
	/// values are replaced.
	/// </summary>
	public Transform m_SkipButton;
	public Transform m_PlayButton;

	/// <summary>
	/// Animator on the "Intro" object; the Alice and Rabbit animators are found beneath it, and
	/// OnContinueClick fires "Continue" on all three together.
	/// </summary>
	private Animator m_Camera;
	private Animator m_Alice;
	private Animator m_Rabbit;

	/// <summary>
	/// Set by LoadEditScene when the additive load completes; TryUnloadIntroScene swaps scenes only
	/// when this is true.
	/// </summary>
	private bool m_EditSceneLoaded;
	/// <summary>
	/// Set when the swap was requested before Edit finished loading, so LoadEditScene performs the
	/// swap itself once done.
	/// </summary>
	private bool m_LoadEditIfAfterFinished;
	/// <summary>
	/// Makes OnContinueClick run the intro only once; later taps return early.
	/// </summary>
	private bool m_IntroPlaying = false;

	public Image m_LoadingLine;

	public GameObject m_LoadingCanvas;
	public Image m_LoadingFader;

	/// <summary>
	/// Null until LoadEditScene starts the load; LoadLevelInBg checks it so at most one load is
	/// started.
	/// </summary>
	private AsyncOperation async;
	/// <summary>
	/// Handle to the WaitForMoreAppsReady polling coroutine, kept so IntroPlay can stop it.
	/// </summary>
	private Coroutine m_WaitForMoreApps;

    /// <summary>
    /// The bar fill is m_ScaleLineStart + progress * m_LineScaleIndex; with these defaults progress
    /// 0..1 maps to 0.5..0.7, and TryUnloadIntroScene switches to 0.32 and 0.36, giving 0.32..0.68.
    /// </summary>
    private float m_ScaleLineStart = 0.5f;
    private float m_LineScaleIndex = 0.2f;
	/// <summary>
	/// Last progress value passed to LogProgress, -1 before the first call; TryUnloadIntroScene
	/// uses it to start the middle bar where loading already is.
	/// </summary>
	private float m_ProgressBefore = -1;

	private Sounds m_Sounds;
	private Transform m_GUI;
	private GameObject m_Dialog;
	private GameObject m_NavButton;
	/// <summary>
	/// Written by ShowDialogSurprizeBox with whether the surprise box dialog is being shown.
	/// </summary>
	private bool m_DialogOpened = false;

	private Button m_MusicON;
	private Button m_MusicOFF;

	/// <summary>
	/// Stays DateTime.MinValue until the first pause, which lets OnApplicationPause tell a real
	/// resume from the resume at startup.
	/// </summary>
	private DateTime m_PausedTime;

	public GameObject m_DialogGems;
	/// <summary>
	/// Recomputed by ReactivateSurprizeBoxPrice each time the store opens; BuySurprizeBox uses it
	/// to choose between a rewarded video and paying diamonds.
	/// </summary>
	private bool m_PayWithRV;

	/// <summary>
	/// Set by RecieveSurprizeBox; ShowDialogSurprizeBox(false) invokes it once and clears it.
	/// </summary>
	protected VoidDelegate m_ExitDelegate;


	public GameObject m_DialogSurprizeBox;
	public AudioClip m_SurprizeMusic;
	public AudioClip m_SurprizeEnter;
	public AudioClip m_CoinsBarRising;
	public AudioClip m_DoubleCoinCollectPowerup;
	public AudioClip m_DoubleCoinSound;
	public AudioClip m_SurprizeTap;
	public AudioClip m_SurprizeAward;
	public AudioClip m_PlayerPickUp;

	/// <summary>
	/// The dialog's "Title" object, shown when the dialog opens and hidden when box opening starts.
	/// </summary>
	private GameObject m_TapToOpen;
	/// <summary>
	/// Guards OpenAllBoxes so a second tap while boxes are still opening starts nothing new.
	/// </summary>
	private bool m_Opening;
	/// <summary>
	/// Extra seconds CloseWithDelay waits on top of its fixed 4.5 s; DisableMainBox sets it to 0.3
	/// after starting the gold counter animation.
	/// </summary>
	private float m_AdditionalTimeBeforeClosingBox;
	/// <summary>
	/// Slots Box1 to Box5 of the surprise box dialog, filled by FindButtonsSurprizeBox;
	/// m_OpenedBoxes holds a per-slot opened flag in parallel.
	/// </summary>
	private RectTransform[] m_BoxButtons = new RectTransform[5];
	private bool[] m_OpenedBoxes = new bool[5];
	/// <summary>
	/// Boxes collected but not yet opened, kept within 0..5 by CollectBox, decremented by
	/// OpenRandomBox and zeroed by Reset.
	/// </summary>
	public int m_UnopenedBoxCount;
	/// <summary>
	/// Targets that reward icons fly to in DisableMainBox, all looked up inside the surprise box
	/// dialog.
	/// </summary>
	private Transform m_CharactersNavLocation;
	private Transform m_CollectionNavLocation;
	private Transform m_CoinsBarLocation;
	private Transform m_NavLocation;

	public GameObject m_DialogNoInternetConnection;
	public GameObject m_DialogQuitApp;

	/// <summary>
	/// Order matters here: AwakeSettings sets m_GUI, which AwakeMoreApps and the skip and play
	/// lookups below depend on. Fog is turned off for the intro and turned back on in FinishIntro's
	/// fade callback.
	/// </summary>
	void Start() {
		RenderSettings.fog = false;
		instance = this;
		m_Fader = transform.FindChild ("UI/IntroSceneCanvas/FADER");
		AwakeSettings ();
		AwakeMoreApps ();
		
		m_SkipButton = m_GUI.FindChild ("ButtonSkip");
		m_SkipButton.gameObject.SetActive (false);
		m_PlayButton = m_GUI.FindChild ("ButtonPlay");

		m_Camera = GameObject.Find ("Intro").GetComponent<Animator> ();
		m_Alice = m_Camera.transform.Find ("Alice_root/Alice").GetComponent<Animator> ();
		m_Rabbit = m_Camera.transform.Find ("Rabbit_root/Rabit").GetComponent<Animator> ();

		// The first-launch breadcrumb is only recorded while the level 1 intro has not been
		// completed.
		if (!Defaults.IsLvl1IntroFallToChairDone ()) {
			PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ("App_1st_Launch -> AppIntroController:BeforeCBInterstitial");
		}
		PsdkSingleton<PSDKWrapper>.Instance.NewSessionStarted ();
		// With the ShadowsDisabled preference set, quality drops to level 0 and shadows are
		// removed from every active Light found now; FinishIntro repeats this so lights present by
		// then are covered as well.
		if (PlayerPrefs.GetInt ("ShadowsDisabled", 0) == 1) {
			QualitySettings.SetQualityLevel (0);
			Light[] lights = FindObjectsOfType (typeof(Light)) as Light[];
			Debug.Log ("disable shadows in app intro start: " + lights.Length);
			foreach (Light light in lights) {
				light.shadows = LightShadows.None;
			}
		}

		// Invoked by name after two seconds; LoadLevelInBg ignores the call if a load was already
		// started.
		Invoke ("LoadLevelInBg", 2.0f);
	}

	void LoadLevelInBg()
	{
        if (async == null)
        {
            StartCoroutine(LoadEditScene());
        }
		
	}

	/// <summary>
	/// Loads "Edit" additively and polls it each frame, pushing progress into the loading bar until
	/// isDone, then logs the final value once more.
	/// </summary>
	IEnumerator LoadEditScene() {
		async = SceneManager.LoadSceneAsync("Edit", LoadSceneMode.Additive);
		
		while (!async.isDone)
		{
			yield return new WaitForEndOfFrame();
			LogProgress( async.progress);
			yield return null;
		}
		LogProgress( async.progress);

         // Once the load is done the bottom loading bar is hidden and the loaded flag is set.
         m_LoadingCanvas.transform.FindChild("BottomLoading").gameObject.SetActive(false);
		m_EditSceneLoaded = true;
		// If FinishIntro already asked for the swap while loading was in progress, it is completed
		// here.
		if (m_LoadEditIfAfterFinished) {
			TryUnloadIntroScene();
		}

		
	}

	/// <summary>
	/// When Edit is loaded, unloads the scene with build index 1 and activates the first child of
	/// "AllScene"; otherwise the request is recorded and finished by LoadEditScene.
	/// </summary>
	private void TryUnloadIntroScene() {
		if (m_EditSceneLoaded) {
			Debug.Log ("ENABLE EDIT");
			SceneManager.UnloadScene(1);
			GameObject.Find ("AllScene").transform.GetChild (0).gameObject.SetActive (true);
		} else {
			// If the Edit scene is still loading, the middle loading bar is shown and the swap is
			// deferred. LoadEditScene calls back once loading is done.
			m_LoadingCanvas.transform.FindChild ("LoadingMiddle").gameObject.SetActive (true);
			m_LoadingLine = m_LoadingCanvas.transform.FindChild ("LoadingMiddle/LoadingLineMask/Line").GetComponent<Image> ();
			// Rescales the middle bar to span 0.32..0.68 and places it at the last progress seen;
			// for example, progress 0.5 gives 0.32 + 0.5 * 0.36 = 0.5.
			m_LineScaleIndex=0.36f;
			m_ScaleLineStart=0.32f;
			m_LoadingLine.fillAmount = m_ScaleLineStart + m_ProgressBefore * m_LineScaleIndex;

			m_LoadEditIfAfterFinished = true;
			Debug.Log ("SHOW MAIN LOADING DIALOG");		
		}
	}

	/// <summary>
	/// Fires the intro on the camera and both characters, then runs the UI part of the intro in
	/// IntroPlay.
	/// </summary>
	public void OnContinueClick()
	{
		if (m_IntroPlaying) {
			return;
		}
		m_IntroPlaying = true;
		m_Camera.SetTrigger ("Continue");
		m_Alice.SetTrigger ("Continue");
		m_Rabbit.SetTrigger ("Continue");
		StartCoroutine (IntroPlay ());
	}

	/// <summary>
	/// Slides the menu buttons away while the intro animation plays, then hides them. In these
	/// buttons, tweener 0 is used when showing and tweener 1 when hiding, the same convention
	/// EnableIntroButtons uses.
	/// </summary>
	public IEnumerator IntroPlay()
	{
		if (!Defaults.IsLvl1IntroFallToChairDone()) {
			PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ("App_1st_Launch -> AppIntroController:PlayIntroAnimation");
		}
		PlayIntroSounds ();
		transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").GetComponents<TweenAnchorPosition> ()[1].enabled = true;
		transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").GetComponents<TweenAnchorPosition> ()[1].Reset ();

		transform.FindChild ("UI/IntroSceneCanvas/Store").GetComponents<TweenAnchorPosition> ()[0].enabled = false;
		transform.FindChild ("UI/IntroSceneCanvas/Store").GetComponents<TweenAnchorPosition> ()[0].Reset ();
        transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[0].enabled = false;
        transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[0].Reset();
		transform.FindChild ("UI/IntroSceneCanvas/Store").GetComponents<TweenAnchorPosition> ()[1].enabled = true;
		transform.FindChild ("UI/IntroSceneCanvas/Store").GetComponents<TweenAnchorPosition> ()[1].Reset ();

		transform.FindChild ("UI/IntroSceneCanvas/Settings").GetComponents<TweenAnchorPosition>()[1].enabled = true;
        transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[1].enabled = true;
        transform.FindChild("UI/IntroSceneCanvas/Settings").GetComponents<TweenAnchorPosition>()[1].Reset();
        transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[1].Reset();
        
        transform.FindChild("UI/IntroSceneCanvas/Logo").GetComponents<TweenAnchorPosition>()[0].delay=0;
		transform.FindChild("UI/IntroSceneCanvas/Logo").GetComponents<TweenAnchorPosition>()[0].enabled = true;
		transform.FindChild("UI/IntroSceneCanvas/Logo").GetComponents<TweenAnchorPosition>()[0].Play(false);
		// The click sound plays 0.05 s in, the skip button slides in 0.4 s in, and the menu
		// buttons are hidden 0.9 s in.
		yield return new WaitForSeconds (.05f);

		PlayButtonClick();
		
		yield return new WaitForSeconds (.35f);

		transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").GetComponents<TweenAnchorPosition> () [0].enabled = true;
		transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").GetComponents<TweenAnchorPosition> () [0].Reset();

		// The skip button is only offered once the level 1 intro has been completed at least once.
		if(Defaults.IsLvl1IntroFallToChairDone()) {
			m_SkipButton.gameObject.SetActive (true);
		}
		yield return new WaitForSeconds (.5f);

		// The polling coroutine is stopped after hiding MoreApps, because WaitForMoreAppsReady
		// would otherwise activate that button again.
		m_PlayButton.gameObject.SetActive (false);
		transform.FindChild ("UI/IntroSceneCanvas/Settings").gameObject.SetActive (false);
        transform.FindChild("UI/IntroSceneCanvas/MoreApps").gameObject.SetActive(false);
        if (m_WaitForMoreApps != null)
        {
            StopCoroutine(m_WaitForMoreApps);
        }
    }

	// TweenTextColor onFinished is not serialized (and should not be)
	// destroying a finished delegate and reassigning new delegate each time does the job
	public TweenTextColor FadeToBlack(bool toAlpha = false, bool fadeToFullBlack = false)
	{
		

		// Restarts the fader tween with a 0.1 s duration and returns it so callers can attach
		// their own onFinished. toAlpha fades from 0.4 to 0 and hides the image at the end;
		// otherwise it fades from 0 to 0.4, or to 1 with fadeToFullBlack. fadeToFullBlack has no
		// effect when toAlpha is set.
		TweenTextColor ttc = m_Fader.GetComponent<TweenTextColor> ();
		ttc.duration = .1f;
		ttc.enabled = true;
		ttc.Reset();
		// Any callback left by an earlier fade is dropped so it cannot fire at the end of this
		// one.
		ttc.onFinished = null;	
		if (!toAlpha)
		{
			m_Fader.GetComponent<UnityEngine.UI.Image> ().color = new Color (0, 0, 0, 0);
			m_Fader.GetComponent<UnityEngine.UI.Image> ().enabled = true;
		}
		if (toAlpha)
		{
			m_Fader.GetComponent<UnityEngine.UI.Image> ().color = new Color (0, 0, 0, 0.4f);
			ttc.onFinished = delegate ()
			{
				Debug.Log("DISABLE");
				m_Fader.GetComponent<UnityEngine.UI.Image> ().enabled = false;
			};
		}

		float alphaFrom = (toAlpha ? 0.4f : 0);
		float alphaTo = (fadeToFullBlack ? 1f : 0.4f);
		if (toAlpha)
		{
			alphaTo =  0f;
		}

		Debug.Log ("now color is: " + m_Fader.GetComponent<UnityEngine.UI.Image> ().color + " alphaFrom: " + alphaFrom +" alphaTo: " + alphaTo);
		ttc.from = new Color (0, 0, 0, alphaFrom);
		ttc.to = new Color (0, 0, 0, alphaTo);
		return ttc;
	}

	/// <summary>
	/// Ends the intro with a full black fade; fromButton 1 also plays the click sound. Shadows are
	/// either removed again or, when allowed, set to hard shadows on the environment's directional
	/// light, provided App.m_Instance exists.
	/// </summary>
	public void FinishIntro(int fromButton = 0){
		if (fromButton == 1) {
			PlayButtonClick();
		}
		TweenTextColor ttc = FadeToBlack (false, true);
		if (PlayerPrefs.GetInt ("ShadowsDisabled", 0) == 1) {
			QualitySettings.SetQualityLevel (0);
			Light[] lights = FindObjectsOfType (typeof(Light)) as Light[];
			Debug.Log ("disable shadows in app intro finish: " + lights.Length);
			foreach (Light light in lights) {
				light.shadows = LightShadows.None;
			}
		} else {
			if (App.m_Instance) {
				App.m_Instance.Get<Prefabs> ().m_Environment.transform.FindChild ("Directional light").GetComponent<Light> ().shadows = LightShadows.Hard;
			}
		}
		// Runs after the 0.1 s fade to black. On a first launch the swap is always attempted;
		// otherwise music is stopped and the swap attempted only if no swap is already pending.
		ttc.onFinished = delegate()
		{
			RenderSettings.fog = true;
            if (!Defaults.IsLvl1IntroFallToChairDone())
            {
                TryUnloadIntroScene();
            }else if (!m_LoadEditIfAfterFinished)
            {
                GetComponent<AudioSource>().Stop();
                TryUnloadIntroScene();
            }
		};
		// The skip button hides right away rather than waiting for the fade to finish.
		m_SkipButton.gameObject.SetActive (false);
	}

	void Load1StLvlAfterDelay(){
	}

	private IEnumerator LoadLevel(){
		yield return null;
	}

    /// <summary>
    /// Updates the bar only when progress changed, records it for TryUnloadIntroScene, and always
    /// returns false.
    /// </summary>
    private bool LogProgress(float progress)
    {
        if (progress != m_ProgressBefore)
        {
			if (m_LoadingLine) {
				m_LoadingLine.fillAmount = m_ScaleLineStart + progress * m_LineScaleIndex;
			} else {
				Debug.Log("NO LOADING LINE");
			}
        }
        m_ProgressBefore = progress;
        return false;
    }

    /// <summary>
    /// Expects "Param_Id", e.g. "Jump_2" fires trigger "Jump" on m_UseAnimators[2]; an id at or
    /// past the array length is ignored. int.Parse throws on a non-numeric id, and a string without
    /// '_' has no parts[1].
    /// </summary>
    public void SetParamFor_AnimatorId(string paramNameAndId)
    {
        // parse param name and animator id
        string[] parts = paramNameAndId.Split('_');
        int agentID = int.Parse(parts[1]);
        string param = parts[0];

        if (m_UseAnimators.Length > agentID)
        {
            m_UseAnimators[agentID].SetTrigger(param);
        }
    }

    /// <summary>
    /// Wires the MoreApps button; while the wrapper reports more-apps not ready, the button is
    /// hidden and polled back into view.
    /// </summary>
    private void AwakeMoreApps() {

        GameObject btn = m_GUI.Find("MoreApps").gameObject;
        Button btnMoreApps = btn.GetComponent<Button>();
        btnMoreApps.onClick.RemoveAllListeners();
        btnMoreApps.onClick.AddListener(OpenMoreApps);

      if (!PSDKWrapper.IsMoreAppsReady())
      {
            btn.SetActive(false);
            m_WaitForMoreApps = StartCoroutine(WaitForMoreAppsReady());
        }
    }
     
   /// <summary>
   /// Checks readiness once per second and reactivates the MoreApps button as soon as it becomes
   /// ready.
   /// </summary>
   private IEnumerator WaitForMoreAppsReady()
    {
        while (!PSDKWrapper.IsMoreAppsReady())
        {
            yield return new WaitForSeconds(1.0f);
            Debug.Log("Waiting for more apps");
        }
        if (PSDKWrapper.IsMoreAppsReady())
        {
            m_GUI.Find ("MoreApps").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the click sound, then asks the wrapper to show more-apps with EndOfMoreApps as the
    /// completion callback.
    /// </summary>
    private void OpenMoreApps() {

        PlayButtonClick();
        if (PSDKWrapper.TryShowMoreApps(new Action(EndOfMoreApps)))
        {

        }
    }
    
	private void EndOfMoreApps() {
	}

	/// <summary>
	/// Every one-shot sound in this class goes through here, so nothing plays while music is
	/// disabled; a null clip falls back to m_ButtonClick.
	/// </summary>
	private void PlayButtonClick(AudioClip clipToPlay = null) {
		if (Sounds.IsMusicEnabled ()) {
			if (!clipToPlay) {
				clipToPlay = m_ButtonClick;
			} 
			GetComponent<AudioSource> ().PlayOneShot(clipToPlay);
		}
	}

	/// <summary>
	/// Stops whatever the AudioSource is playing, such as the clip started in AwakeSettings, before
	/// playing the intro music as a one-shot.
	/// </summary>
	private void PlayIntroSounds()
	{
		if (Sounds.IsMusicEnabled ()) {
			GetComponent<AudioSource> ().Stop ();
			GetComponent<AudioSource> ().PlayOneShot (m_IntroMusic);
		}
	}

	/// <summary>
	/// Must run before anything that uses m_GUI. The empty path makes FindNavigation find
	/// "Settings" directly under the canvas.
	/// </summary>
	public void AwakeSettings() {
		m_GUI = transform.FindChild ("UI/IntroSceneCanvas");
		FindNavigation ("Settings", String.Empty); //no need to create HUD gameobject

		m_Dialog = transform.FindChild ("UI/IntroSceneCanvas/Settings/Buttons").gameObject;
		FindButtons ();
		if (Sounds.IsMusicEnabled ()) {
			GetComponent<AudioSource> ().Play ();
		}
	}

	/// <summary>
	/// m_NavButton keeps the found button. Its click toggles audio first, so the click sound only
	/// plays if audio is now on.
	/// </summary>
	private void FindNavigation (string buttonName, string path="HUD/Navigation/") {
		m_NavButton = m_GUI.transform.Find (path + buttonName).gameObject;
		Button btnAudio = m_NavButton.GetComponent<Button> ();
		btnAudio.onClick.RemoveAllListeners ();
		btnAudio.onClick.AddListener (() => {
			OnAudioClick ();
			PlayButtonClick ();
		});
	}

	/// <summary>
	/// One toggle drives both the music and sound flags and sets the global listener volume to 1 or
	/// 0. The AudioSource is restarted if audio was turned on while it was idle, and the ON/OFF
	/// icons are refreshed.
	/// </summary>
	private void OnAudioClick()
	{
		bool music = !Sounds.IsMusicEnabled ();
		AudioListener.volume = music ? 1 : 0;
		Defaults.m_StateData.LivesAndConfig.MusicEnabled = music;
		Defaults.m_StateData.LivesAndConfig.SoundsEnabled = music;
		if (music && !GetComponent<AudioSource> ().isPlaying) {
			GetComponent<AudioSource> ().Play ();
		}
		ReactivateButtons ();
	}

	/// <summary>
	/// Caches the MusicON and MusicOFF buttons and makes the Store button open the gem store. The
	/// icon refresh is delayed by three frame-times.
	/// </summary>
	private void FindButtons() {	
		m_MusicON =  m_Dialog.transform.Find ("MusicON").GetComponent<Button> ();
		m_MusicOFF =  m_Dialog.transform.Find ("MusicOFF").GetComponent<Button> ();

		Button btnStore = m_GUI.transform.Find ("Store").GetComponent<Button> ();
		btnStore.onClick.RemoveAllListeners ();
		btnStore.onClick.AddListener (() => {
			PlayButtonClick();
			ShowDialogGemStore(true);
		});
		Invoke ("ReactivateButtons", Time.deltaTime * 3);
	}

	/// <summary>
	/// Shows exactly one of the two icons, matching the current music setting.
	/// </summary>
	private void ReactivateButtons(){
		m_MusicOFF.gameObject.SetActive (!Sounds.IsMusicEnabled ());
		m_MusicON.gameObject.SetActive (Sounds.IsMusicEnabled ());
	}

	/// <summary>
	/// Quitting goes through the pause path, so state is saved on quit too.
	/// </summary>
	private void OnApplicationQuit() {
		OnApplicationPause (true);
	}

	private void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			m_PausedTime = DateTime.Now;
			// The whole state object is stored as JSON under the "Data" key.
			PlayerPrefs.SetString("Data", JsonMapper.ToJson(Defaults.m_StateData));
		} else {
			// Coming back after an hour or more of pause restarts from scene 0; a resume with no pause
			// before it (as at startup) does not.
			if (m_PausedTime != DateTime.MinValue && DateTime.Now.Subtract(m_PausedTime).TotalSeconds >= 3600){
				StartCoroutine(RestartApp());
			}
		}
	}

	/// <summary>
	/// The NotificationCreator object is destroyed first, then one fixed timestep later scene 0 is
	/// loaded.
	/// </summary>
	private IEnumerator RestartApp() {
		Destroy(NotificationCreator.instance.gameObject);
		yield return new WaitForSeconds(Time.fixedDeltaTime);
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Closes the store without a sound. Only a completed video (value true) grants the box and
	/// logs the purchase; the breadcrumbs are cleared either way.
	/// </summary>
	private void EndOfRV(bool value){
		PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ("App_Intro_GemsStore -> RV_Finished:" + value);
		ShowDialogGemStore (false, false);
		if (value) {
			RecieveSurprizeBox();
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "SurpiseBox");
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "RV");
		}
		PsdkSingleton<PSDKWrapper>.Instance.ClearAllBreradCrumbs ();
	}

	/// <summary>
	/// The start events and breadcrumb are logged only when TryShowRV reports the video was shown;
	/// the level reported is the highest unlocked level plus one.
	/// </summary>
	private void WatchRV()
	{
		PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ("App_Intro_GemsStore -> WatchRV");
		PlayButtonClick ();
		if (PSDKWrapper.TryShowRV (EndOfRV)) {
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("RV_watch_Scene", "Surprise_Jems", "Intro");
			PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("RV_watch_Highest_Level", "Surprise_Jems", (Levels.GetMaxUnlockedLevel()+1).ToString());
			PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ("App_Intro_GemsStore -> RV_Started");
		}
	}

	/// <summary>
	/// The diamond path parses the price string from store entry 0. The box is granted and the
	/// store closed only when ChangeDiamonds(-price) returns true; otherwise nothing else happens.
	/// </summary>
	private void BuySurprizeBox()
	{
		PlayButtonClick ();
		if (m_PayWithRV) {
			WatchRV();
		} else {
			int price = int.Parse (Defaults.GetGemStorePrice (0));
			if (Defaults.ChangeDiamonds (-price)) {
				RecieveSurprizeBox();
				ShowDialogGemStore (false, false);
				PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "SurpiseBox");
				PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
			}
		}
	}

	/// <summary>
	/// Stops the store music, adds a box and opens the surprise box dialog. The exit delegate
	/// restarts the music and reopens the store when that dialog closes.
	/// </summary>
	public void RecieveSurprizeBox()
	{	
		if (Sounds.IsMusicEnabled ()) {
			GetComponent<AudioSource> ().Stop();
		}
		PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel()+1).ToString());
		CollectBox();
		ShowDialogSurprizeBox(true);
		m_ExitDelegate = delegate(){
			if (Sounds.IsMusicEnabled ()) {
				GetComponent<AudioSource> ().Stop();
				GetComponent<AudioSource> ().Play();
			}
			ShowDialogGemStore(true);
		};
	}

	/// <summary>
	/// When the store is disabled, ads are switched off directly instead of going through a
	/// purchase.
	/// </summary>
	private void BuyRemoveAds()
	{
		if (StoreService.m_StoreDisabled) {
			PsdkSingleton<PSDKWrapper>.Instance.SetAdvertisementsEnabled (false);
			PlayButtonClick ();
		} else {
			StoreService.GetInstance ().purchaseProduct(StoreService.AvailableProduct.RemoveAds);
		}
	}

	private void RestorePurchases()
	{
		if (StoreService.m_StoreDisabled) {
			PlayButtonClick();
		} else {
			StoreService.GetInstance().restoreCompletedTransactions();
		}
	}

	/// <summary>
	/// id is cast straight to a product; the store loop passes 1..4. With the store disabled, the
	/// diamonds are granted directly.
	/// </summary>
	private void BuyDiamonds(int id)
	{
		if (StoreService.m_StoreDisabled) {
			Defaults.ChangeDiamonds (Defaults.GetGemStoreDiamondCount (id));
			PlayButtonClick ();
		} else {
			StoreService.GetInstance ().purchaseProduct((StoreService.AvailableProduct)id);
		}
	}

	/// <summary>
	/// Shows only the ribbon child whose name equals the type number, e.g. type 2 shows child "2".
	/// Its text comes from entry buttonIndex+1, so Diamonds3 reads entry 4.
	/// </summary>
	public void AddRibbon(int buttonIndex, int ribbonType)
	{
		Transform parent = m_DialogGems.transform.Find ("Diamonds" + buttonIndex + "/Ribbons");
		foreach (Transform child in parent)
		{
			bool activate = (child.name == ribbonType.ToString());
			child.gameObject.SetActive(activate);
			if (activate) {
				child.GetChild(0).GetComponent<Text>().text = Defaults.GetGemStoreRibbonText(buttonIndex+1);
			}
		}
	}

	/// <summary>
	/// Same scheme as AddRibbon, applied to the Stars children and the discount text.
	/// </summary>
	public void AddStar(int buttonIndex, int starType)
	{
		Transform parent = m_DialogGems.transform.Find ("Diamonds" + buttonIndex + "/Stars");
		foreach (Transform child in parent)
		{
			bool activate = (child.name == starType.ToString());
			child.gameObject.SetActive(activate);
			if (activate) {
				child.GetChild(0).GetComponent<Text>().text = Defaults.GetGemStoreDiscountText(buttonIndex+1);
			}
		}
	}

	/// <summary>
	/// The RV price is shown when the wrapper exists and a rewarded ad is ready; otherwise the
	/// diamond price is shown.
	/// </summary>
	private void ReactivateSurprizeBoxPrice()
	{
		m_PayWithRV = ((PsdkSingleton<PSDKWrapper>.Instance!=null) && (PsdkSingleton<PSDKWrapper>.Instance.IsRewardedAdReady()));
		m_DialogGems.transform.Find ("SurprizeBox/PriceRV").gameObject.SetActive (m_PayWithRV);
		m_DialogGems.transform.Find ("SurprizeBox/PriceDiamonds").gameObject.SetActive (!m_PayWithRV);
	}

	/// <summary>
	/// Slides the gem store in (value true) or out. Only opening is blocked when the store is
	/// unavailable; in that case the no-connection dialog is shown instead.
	/// </summary>
	public void ShowDialogGemStore(bool value, bool playSounds = true) {
		
		//we want to open the dialog only if store available
		if(StoreService.GetInstance().IsStoreAvailable() != StoreService.PurchaseProductResult.Ok && value == true) {
			Debug.Log("CAN NOT OPEN STORE: " + StoreService.GetInstance().IsStoreAvailable());
			ShowDialogNoInternetConnection(true);
			return;
		}

		// Buttons are wired only on the first call, while m_DialogGems is unset. If it is assigned
		// in the inspector, this block never runs.
		if (!m_DialogGems) {
			m_DialogGems = transform.FindChild ("UI/IntroSceneCanvas/DIALOGS/GemStore").gameObject;

			Transform btnExit = m_DialogGems.transform.FindChild ("Exit");
			Button buttonExit = btnExit.GetComponent<Button> ();
			buttonExit.onClick.RemoveAllListeners ();
			buttonExit.onClick.AddListener (() => {
				ShowDialogGemStore(false);
			});

			Button btnSurpriseBox = m_DialogGems.transform.Find ("SurprizeBox").GetComponent<Button>();
			btnSurpriseBox.onClick.RemoveAllListeners ();
			btnSurpriseBox.onClick.AddListener (() => {
				BuySurprizeBox();
			});
			btnSurpriseBox.transform.Find ("PriceDiamonds/PriceCount").GetComponent<Text> ().text = Defaults.GetGemStorePrice (0).ToString();

			Button btnRemoveAds = m_DialogGems.transform.Find ("RemoveAds").GetComponent<Button> ();
			btnRemoveAds.onClick.RemoveAllListeners ();
			btnRemoveAds.onClick.AddListener (() => {
				BuyRemoveAds();
			});
			btnRemoveAds.transform.Find ("PriceCount").GetComponent<Text> ().text = StoreService.GetInstance().GetProductPrice (StoreService.AvailableProduct.RemoveAds);
			if (!PSDKWrapper.AdvertisementsEnabled)
			{
				btnRemoveAds.gameObject.SetActive(false);
			}      

			Button btnRestorePurchases = m_DialogGems.transform.Find ("RestorePurchases").GetComponent<Button> ();
			btnRestorePurchases.onClick.RemoveAllListeners ();
			btnRestorePurchases.onClick.AddListener (() => {
				RestorePurchases();
			});
			// Restore Purchases gets a listener but is always hidden here.
			btnRestorePurchases.gameObject.SetActive(false); 

			for (int i = 1; i <= 4; i++) {
				// iCopy gives each listener its own value; the loop variable i is shared across
				// iterations of a for loop.
				int iCopy = i;
				Button btnDiamonds = m_DialogGems.transform.Find("Diamonds"+i).GetComponent<Button> ();
				btnDiamonds.onClick.RemoveAllListeners ();
				btnDiamonds.onClick.AddListener (() => {
					BuyDiamonds(iCopy);
				});
				string priceText = StoreService.GetInstance().GetProductPrice((StoreService.AvailableProduct)i);
				// A null or empty price keeps the label that is already there.
				if (priceText != null && priceText.Length > 0)
				{
					btnDiamonds.transform.Find("PriceCount").GetComponent<Text> ().text = priceText;
				}
				btnDiamonds.transform.Find("DiamondCount").GetComponent<Text> ().text = "x"+Defaults.GetGemStoreDiamondCount(i).ToString();
				AddRibbon(iCopy, Defaults.GetGemStoreRibbonType(i));
				AddStar(iCopy, Defaults.GetGemStoreDiscountType(i));
			}
		}
		m_DialogGems.SetActive (true);
		if (playSounds) {
			PlayButtonClick (m_DialogOpenAudio);
		} 
		TweenAnchorPosition tap =  m_DialogGems.GetComponent<TweenAnchorPosition>();
		RectTransform rect = m_DialogGems.GetComponent<RectTransform>();
		// Screen width in units of a 1536-high canvas; for a 2048x1536 screen, 4/3 * 1536 = 2048.
		// The hidden x is -0.5 * (width + dialog width), so with a 1000-wide dialog the slide runs
		// between -1524 and 0.
		float width = 1f * Screen.width / Screen.height * 1536;
		float gemStoreSizeX = m_DialogGems.GetComponent<RectTransform> ().sizeDelta.x;
		tap.from = (value ? new Vector3(-0.5f * (width + gemStoreSizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		tap.to = (value ? new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3(-0.5f * (width + gemStoreSizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		// Closing slides out and deactivates the dialog when the tween ends, and fades the dim
		// overlay away. Opening dims to 0.4, slides in, and then sets from to 0.
		if (!value) {
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.onFinished=null;
				m_DialogGems.SetActive(false);
			};
			FadeToBlack(true);
		}else{
			FadeToBlack(false);
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.from=new Vector3(0,rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
				tap.onFinished=null;
			};
		}
		// The surprise box price is re-evaluated on every open, since rewarded ad readiness can
		// change.
		if (value) {
			ReactivateSurprizeBoxPrice();
		}
	}

	//surprize box

	public void Reset()
	{
		// Restores every slot found so far to its unopened look: flags cleared, particles and
		// outcomes hidden, idle animation, slot scaled to zero, box model back to scale 170. Slots
		// are null until the dialog has been found.
		for (int i = 0; i < m_BoxButtons.Length; i++) {
			m_OpenedBoxes[i] = false;
			if (m_BoxButtons[i]!=null) {
				if (m_BoxButtons[i].transform.Find ("ParticleOutcome")) {
					m_BoxButtons[i].transform.Find ("ParticleOutcome").gameObject.SetActive (false);
				}
				m_BoxButtons [i].transform.Find ("SuprizeBox/Particle").gameObject.SetActive (false);
				m_BoxButtons[i].transform.Find("SuprizeBox").GetComponent<Animation>().Play("Idle");
				m_BoxButtons[i].transform.localScale = Vector3.zero;
				foreach (Transform child in m_BoxButtons[i].transform)
				{
					if (child.name != "SuprizeBox") {
						child.gameObject.SetActive(false);
					} else {
						child.localScale = new Vector3(170,170,170);
					}
				}
			}
		}
		// Moves navigation back to x = -220, the position SlideInNavigation checks before sliding
		// in again. It also stops the coin counter tween and clears the extra closing wait.
		m_UnopenedBoxCount = 0;
		if (m_NavLocation && m_NavLocation.GetComponent<TweenAnchorPosition> () ) {
			RectTransform navRect = m_NavLocation.GetComponent<RectTransform>();
			navRect.anchoredPosition = new Vector2(-220, navRect.anchoredPosition.y);
		}
		if (m_CoinsBarLocation) {
			m_CoinsBarLocation.Find ("Score").GetComponent<TweenTextNumber> ().enabled = false;
		}
		m_AdditionalTimeBeforeClosingBox=0;
	}

	/// <summary>
	/// Opening finds and wires the dialog on first use, plays its music and entry sound, writes the
	/// current coin count into the score text and lays out the boxes. Closing resets it and runs
	/// the exit delegate once.
	/// </summary>
	public void ShowDialogSurprizeBox(bool value)
	{
		m_DialogOpened = value;
		if (value) {
			if (!m_DialogSurprizeBox) {
				m_DialogSurprizeBox = transform.FindChild ("UI/IntroSceneCanvas/OVERLAY/SurprizeBox").gameObject;
				FindButtonsSurprizeBox();					
			}
			m_DialogSurprizeBox.SetActive (true);
			m_TapToOpen.SetActive (true);
			PlayButtonClick (m_SurprizeMusic);
			PlayButtonClick(m_SurprizeEnter);
			// This text is also the starting value DisableMainBox parses when animating gold into
			// the counter.
			m_CoinsBarLocation.Find ("Score").GetComponent<Text> ().text = Defaults.GetCoinCount().ToString();
			ActivateBoxes();
		} else {
			m_DialogSurprizeBox.SetActive (false);
			Reset ();
			if (m_ExitDelegate!=null) {
				m_ExitDelegate ();
				m_ExitDelegate = null;
			}
		}
	}

	/// <summary>
	/// Adds one box, capped at 5, so a sixth call still leaves 5. Reaching 5 deactivates every
	/// active CollectableUnlocker in the scene.
	/// </summary>
	public void CollectBox()
	{
		m_UnopenedBoxCount++;
		m_UnopenedBoxCount = Mathf.Clamp (m_UnopenedBoxCount, 0, 5);
		if (m_UnopenedBoxCount == 5) {
			CollectableUnlocker[] collectables = FindObjectsOfType (typeof(CollectableUnlocker)) as CollectableUnlocker[];
			foreach (CollectableUnlocker coll in collectables) {
				coll.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Caches the dialog's parts: the open-all button, Box1..Box5 into slots 0..4, and the
	/// navigation and coin bar targets.
	/// </summary>
	private void FindButtonsSurprizeBox()
	{	
		m_TapToOpen = m_DialogSurprizeBox.transform.Find ("Title").gameObject;
		Button btn = m_DialogSurprizeBox.transform.Find ("Button").GetComponent<Button> ();
		btn.onClick.RemoveAllListeners ();
		btn.onClick.AddListener (() => {
			OpenAllBoxes1();
		});
		for (int i = 0; i < m_BoxButtons.Length; i++) {
			m_BoxButtons[i] = m_DialogSurprizeBox.transform.Find("Box" + (i+1)).GetComponent<RectTransform>();
		}

		m_CharactersNavLocation = m_DialogSurprizeBox.transform.Find ("Navigation/Character");
		m_CollectionNavLocation = m_DialogSurprizeBox.transform.Find ("Navigation/Collection");
		m_CoinsBarLocation = m_DialogSurprizeBox.transform.Find ("TotalScore");
		m_NavLocation = m_DialogSurprizeBox.transform.Find ("Navigation");
	}

	/// <summary>
	/// Starts the fly-in tweens for the first m_UnopenedBoxCount slots, staggered 0.5 s, 0.6 s, 0.7
	/// s and so on. It then shows only those slots and clears every opened flag.
	/// </summary>
	private void ActivateBoxes()
	{
		for (int i = 0; i < m_UnopenedBoxCount; i++) { // activate boxes
			m_BoxButtons[i].anchoredPosition = new Vector2(0,0);
			// Spreads the boxes 400 units apart, centred on zero. With 3 boxes, i = 0, 1, 2 gives
			// (1.5 - 3 + i)*400 + 200 = -400, 0, 400.
			Vector3 to = new Vector3((m_UnopenedBoxCount/2f - m_UnopenedBoxCount + i/1f)*400+200,0f, -200);
			m_BoxButtons[i].GetComponent<TweenAnchorPosition>().to = to;
			m_BoxButtons[i].GetComponent<TweenAnchorPosition>().delay = 0.5f+i/10f;
			UITweener[] tweens = m_BoxButtons[i].GetComponents<UITweener>();
			for(int j=0; j<tweens.Length; j++) {
				tweens[j].Reset();
				tweens[j].enabled = true;
			}
		}
		for (int i = 0; i < m_BoxButtons.Length; i++) { // activate boxes
			m_OpenedBoxes[i] = false;
			m_BoxButtons[i].gameObject.SetActive(i<m_UnopenedBoxCount);
		}
	}

	/// <summary>
	/// Reveals the child named after the content type in slot i, plays "Open1" or "Open2" at random
	/// (the int Range upper bound is exclusive) and turns on the particles. Gold and diamonds show
	/// a count and shrink the box after 1 s; other types go through the card flip in EnableBoxCard.
	/// </summary>
	private void VisualBoxOpening(int i, SurprizeBoxContent type, int index=0)
	{		
		GameObject outcome = m_BoxButtons[i].transform.Find(type.ToString()).gameObject;
		outcome.GetComponents<TweenScale>()[0].Reset();
		outcome.GetComponents<TweenScale>()[0].enabled=true;
		outcome.GetComponent<TweenAnchorPosition>().Reset();
		outcome.GetComponent<TweenAnchorPosition>().enabled=true;
		m_BoxButtons[i].transform.Find ("SuprizeBox/Particle").gameObject.SetActive (true);
		m_BoxButtons[i].transform.Find("SuprizeBox").GetComponent<Animation>().Play("Open"+UnityEngine.Random.Range(1,3));
		m_BoxButtons[i].transform.Find(type.ToString()).gameObject.SetActive(true);

		// All children of Coin01 are hidden first, so only the card and element that EnableBoxCard
		// activates become visible.
		if (type == SurprizeBoxContent.Currency || type==SurprizeBoxContent.CharacterCurrency) {
			Transform coinParent = m_BoxButtons[i].transform.Find(type.ToString() + "/Coin01");
			for (int ci = 0; ci < coinParent.childCount; ci++) {
				coinParent.GetChild(ci).gameObject.SetActive(false);
			}
		}

		if (type == SurprizeBoxContent.Gold || type == SurprizeBoxContent.Diamonds) {
			Text txtCoinCount = m_BoxButtons[i].transform.Find(type.ToString () + "/Coin01/Text").GetComponent<Text>();
			txtCoinCount.text = Defaults.GetSurprizeBoxCount(type).ToString();
			
			
			// Coin01's parent is the outcome and its parent is the slot, so this is
			// m_BoxButtons[i] again.
			Transform boxRoot = m_BoxButtons[i].transform.Find(type.ToString () + "/Coin01").parent.parent;
			
			StartCoroutine(DisableMainBox(boxRoot.FindChild("SuprizeBox").gameObject, 1f, outcome));
		} else {
			StartCoroutine(EnableBoxCard(m_BoxButtons[i].transform.Find(type.ToString()+"/Coin01"), index));
		}
	}

	/// <summary>
	/// parent is an outcome's Coin01 and index picks the prize element in it. The card starts
	/// rotated -90 on z and the element at zero. After 0.6 s both appear, 0.4 s later the main box
	/// shrinks, and 0.4 s after that both turn 180 degrees about y over 0.5 s.
	/// </summary>
	private IEnumerator EnableBoxCard(Transform parent, int index = 0) {
		UnityEngine.GameObject surprizeBoxOutcome = parent.parent.gameObject;
		surprizeBoxOutcome.GetComponents<TweenScale> () [0].Reset ();
		surprizeBoxOutcome.GetComponents<TweenScale> () [0].enabled = true;

		surprizeBoxOutcome.GetComponent<TweenAnchorPosition> ().Reset ();
		surprizeBoxOutcome.GetComponent<TweenAnchorPosition> ().enabled = true;

		Transform surpriseBox = parent.FindChild ("SurpriseBoxCard");
		Transform winElement = parent.GetChild (index);

		Quaternion rotBox = surpriseBox.localRotation;
		Quaternion rotEl = winElement.localRotation;

		rotBox.eulerAngles = new Vector3(0f, 0f, -90f);
		rotEl.eulerAngles = new Vector3 (0f, 0f, 0f);

		surpriseBox.localRotation = rotBox;
		winElement.localRotation = rotEl;	
		
		yield return new WaitForSeconds(0.6f);
		
		surpriseBox.gameObject.SetActive (true);
		winElement.gameObject.SetActive (true);
		Vector3 scale = parent.GetChild (index).transform.localScale;
		// Flattens the element's z scale to 0.02.
		scale.z = 0.02f;
		parent.GetChild (index).transform.localScale = scale;
		
		yield return new WaitForSeconds(0.4f);
		
		GameObject btnSurprizeBox = parent.parent.parent.FindChild ("SuprizeBox").gameObject;
		StartCoroutine(DisableMainBox(btnSurprizeBox, 0f, surprizeBoxOutcome));
		
		yield return new WaitForSeconds(0.4f);
		TweenRotation tweenRotationBox = surpriseBox.GetComponent<TweenRotation>();
		// A TweenRotation is added on first use and reused afterwards; added ones ignore time
		// scale.
		if (!tweenRotationBox)
		{
			tweenRotationBox = surpriseBox.gameObject.AddComponent<TweenRotation>();
			tweenRotationBox.ignoreTimeScale = true;
		}

		TweenRotation tweenRotationElement = winElement.GetComponent<TweenRotation> ();
		if (!tweenRotationElement)
		{
			tweenRotationElement = winElement.gameObject.AddComponent<TweenRotation>();
			tweenRotationElement.ignoreTimeScale = true;
		}

		tweenRotationBox.from = new Vector3(0f, 0f, -90f);
		tweenRotationElement.from = new Vector3(0f, 0f, 0f);
		
		tweenRotationBox.to = new Vector3(0f, -180f, -90f);
		tweenRotationElement.to = new Vector3(0f, -180f, 0f);

		tweenRotationElement.duration = 0.5f;
		tweenRotationBox.duration = 0.5f;
		
		tweenRotationElement.enabled=true;
		tweenRotationBox.enabled = true;
		tweenRotationElement.Reset();
		tweenRotationBox.Reset();
		
		
		PlayButtonClick (m_DialogOpenAudio);
	}

	/// <summary>
	/// After delay, shrinks the box model from 170 to 0 over 0.5 s, reusing or adding a TweenScale.
	/// 1.8 s later it shows the slot's outcome particles and starts the outcome's second
	/// TweenScale.
	/// </summary>
	private IEnumerator DisableMainBox(GameObject btnSurprizeBox, float delay, GameObject surprizeBoxOutcome) {
		yield return new WaitForSeconds (delay);
		TweenScale btnScaleTween = btnSurprizeBox.GetComponent<TweenScale> ();
		if (!btnScaleTween) {
			btnScaleTween = btnSurprizeBox.gameObject.AddComponent<TweenScale> ();
			btnScaleTween.ignoreTimeScale = true;
		} else {
			btnScaleTween.enabled = false;
		}
		btnSurprizeBox.gameObject.transform.localScale = new Vector3 (170, 170, 170);
		btnScaleTween.from = new Vector3 (170, 170, 170);
		btnScaleTween.to = new Vector3 (0, 0, 0);
		btnScaleTween.duration = 0.5f;
		btnScaleTween.enabled = true;
		btnScaleTween.Reset ();
		
		yield return new WaitForSeconds (1.8f);
		surprizeBoxOutcome.transform.parent.Find("ParticleOutcome").gameObject.SetActive(true);
		
		btnScaleTween = surprizeBoxOutcome.GetComponents<TweenScale > ()[1];
		btnScaleTween.enabled = true;
		btnScaleTween.Reset ();

		if (surprizeBoxOutcome.name == "Gold") {
			PlayButtonClick (m_DoubleCoinCollectPowerup);
		} else {
			PlayButtonClick (m_DoubleCoinSound);
		}
		// Every outcome except diamonds flies to its target: character rewards to the character
		// icon, collection items to the collection icon, gold to the coin bar. It then hides once
		// the 0.4 s delay plus 0.8 s flight plus 0.2 s have passed.
		if (surprizeBoxOutcome.name != "Diamonds") {
			TweenPosition tweenPst = surprizeBoxOutcome.GetComponent<TweenPosition>();
			if (!tweenPst)
			{
				tweenPst = surprizeBoxOutcome.gameObject.AddComponent<TweenPosition>();
				tweenPst.ignoreTimeScale = true;
			}
			else
			{
				tweenPst.enabled = false;
			}
			tweenPst.from = surprizeBoxOutcome.transform.position;
			if (surprizeBoxOutcome.transform.name == "CharacterCurrency") {
				tweenPst.to = m_CharactersNavLocation.position;
			} else if (surprizeBoxOutcome.transform.name == "CollectionItem") {
				tweenPst.to = m_CollectionNavLocation.position;
			} else if (surprizeBoxOutcome.transform.name == "Gold") {
				tweenPst.to = m_CoinsBarLocation.position;
			}
			tweenPst.ignoreTimeScale = true;	
			tweenPst.duration = 0.8f;
			tweenPst.delay = 0.4f;
			tweenPst.enabled = true;
			tweenPst.Reset ();
			tweenPst.Play (true);
			yield return new WaitForSeconds (tweenPst.duration+tweenPst.delay+0.2f);
			surprizeBoxOutcome.transform.localScale = Vector3.zero;
			if (surprizeBoxOutcome.transform.name == "Gold") {
				Defaults.GetSurprizeBoxCount(SurprizeBoxContent.Gold);

				// Counts the coin bar up from the number it shows to the current coin total, and
				// adds 0.3 s to the dialog's closing wait.
				TweenTextNumber ttn = m_CoinsBarLocation.Find ("Score").GetComponent<TweenTextNumber> ();
				ttn.from = int.Parse(m_CoinsBarLocation.Find ("Score").GetComponent<Text> ().text);
				ttn.to = Defaults.GetCoinCount();
				
				ttn.ignoreTimeScale = true;
				ttn.Reset();
				ttn.enabled = true;
				ttn.Play (true);
				PlayButtonClick (m_CoinsBarRising);

				m_AdditionalTimeBeforeClosingBox = 0.3f;
			}
		}
	}

	/// <summary>
	/// Rolls 1..99 and walks the types from CollectionItem through Diamonds in enum order, each
	/// owning a band as wide as its probability. If the first two have 30 and 25, rolls 1..30 pick
	/// the first and 31..55 the second. A roll past all bands gives Gold.
	/// </summary>
	SurprizeBoxContent GetRandomType()
	{
		int roll = UnityEngine.Random.Range (1, 100);

		int bandStart = 0;

		for (SurprizeBoxContent type = SurprizeBoxContent.CollectionItem; type <= SurprizeBoxContent.Diamonds; type++) {
			int probability = Defaults.GetSurprizeBoxProbability (type);
			if(roll <= probability + bandStart)
			{
				return type;
			}
			bandStart += probability;
		}
		return SurprizeBoxContent.Gold;
	}

	/// <summary>
	/// Closes the dialog after 4.5 s plus any extra time that was set by then, e.g. 4.8 s after a
	/// gold reward. The extra is cleared when read.
	/// </summary>
	private IEnumerator CloseWithDelay()
	{
		yield return new WaitForSeconds (4.5f);
		float willWait = m_AdditionalTimeBeforeClosingBox;
		m_AdditionalTimeBeforeClosingBox = 0.0f;
		yield return new WaitForSeconds (willWait);
		ShowDialogSurprizeBox (false);
	}

	/// <summary>
	/// Starts the opening coroutine, so the dialog's button can trigger it.
	/// </summary>
	public void OpenAllBoxes1()
	{
		StartCoroutine (OpenAllBoxes ());
	}

	private IEnumerator OpenAllBoxes()
	{
		if (!m_Opening) 
		{
			m_TapToOpen.SetActive(false);
			// The count is taken once because OpenRandomBox decrements m_UnopenedBoxCount. Boxes
			// open one second apart, so three boxes take three seconds.
			int count = m_UnopenedBoxCount;
			m_Opening = true;
			for (int i = 0; i<count; i++) {
				PlayButtonClick(m_SurprizeTap);
				OpenRandomBox(i);
				yield return new WaitForSeconds(0.3f);
				PlayButtonClick(m_SurprizeAward);
				yield return new WaitForSeconds(0.7f);				
			}
			m_Opening = false;
		}
		yield return null;
	}

	/// <summary>
	/// Slides the navigation in from x = -220 to 0 over 0.6 s. It only runs while navigation is at
	/// -220, so a second character or collection reward does not restart it.
	/// </summary>
	private void SlideInNavigation()
	{
		if(m_NavLocation.gameObject.GetComponent<RectTransform>().anchoredPosition.x == -220) {
			TweenAnchorPosition tap = m_NavLocation.GetComponent<TweenAnchorPosition>();
			if (!tap) {
				tap = m_NavLocation.gameObject.AddComponent<TweenAnchorPosition>();
				tap.ignoreTimeScale = true;
			}
			RectTransform navRect = m_NavLocation.gameObject.GetComponent<RectTransform>();
			Vector3 rectPos = navRect.anchoredPosition3D;
			tap.from = new Vector3(-220, navRect.anchoredPosition.y, rectPos.z);
			tap.to = new Vector3(0, navRect.anchoredPosition.y, rectPos.z);
			tap.duration = 0.6f;
			tap.ignoreTimeScale = true;
			tap.enabled = true;
			tap.Reset();
			tap.Play (true);
		}
	}

	/// <summary>
	/// Opens slot i once: a slot already flagged is skipped. The last opened box schedules the
	/// dialog to close.
	/// </summary>
	private void OpenRandomBox(int i){
		if(m_OpenedBoxes[i]){ return; }
		PlayButtonClick (m_PlayerPickUp);
		m_OpenedBoxes [i] = true;
		SurprizeBoxContent type = GetRandomType ();
		switch (type) {
			case SurprizeBoxContent.CharacterCurrency:
			{
				SlideInNavigation();
				OpenCharacterCurrency(i);
				break;
			}
			case SurprizeBoxContent.CollectionItem:
			{
				SlideInNavigation();
				OpenCollectionItem(i);
				break;
			}
			case SurprizeBoxContent.Diamonds:
				OpenCurrency(CurrencyTypes.Diamonds, SurprizeBoxContent.Diamonds, i);  
				break;
			case SurprizeBoxContent.Gold:
				OpenCurrency(CurrencyTypes.Gold, SurprizeBoxContent.Gold, i);  
				break;
		}
		m_UnopenedBoxCount--;
		if (m_UnopenedBoxCount == 0) {
			StartCoroutine(CloseWithDelay());	
		}
	}

	private void OpenCollectionItem(int boxID)
	{
		int collectionId = UnityEngine.Random.Range (0, 4);
		int itemIndex = UnityEngine.Random.Range (0, 3);
		int count = Defaults.GetSurprizeBoxCount (SurprizeBoxContent.CollectionItem);
		for (int i = 0; i < count; i++) {
			Defaults.IncreaseItemCount ("Collection_" + collectionId + "_Item_" + itemIndex, 1);
		}					
		// Picks the child index inside Coin01. It holds 4 entries per collection, so collectionId 2
		// and itemIndex 1 gives child 9. collectionId runs 0..3 and itemIndex 0..2, since the Range
		// upper bound is exclusive.
		VisualBoxOpening (boxID, SurprizeBoxContent.CollectionItem,collectionId*4+itemIndex);
	}

	/// <summary>
	/// The random index picks the card shown (0..2). The currency granted maps 0 to 3 and keeps 1
	/// and 2, so CurrencyTypes 1, 2 and 3 are reachable. Visuals are off in OpenCurrency because
	/// the card was already shown.
	/// </summary>
	private void OpenCharacterCurrency(int boxID)
	{
		int type = UnityEngine.Random.Range (0, 3);
		VisualBoxOpening(boxID, SurprizeBoxContent.CharacterCurrency, type);
		
		
		if (type == 0)
		{
			type = 3;
		}
		OpenCurrency((CurrencyTypes)type, SurprizeBoxContent.CharacterCurrency, boxID, false);
	}

	/// <summary>
	/// Adds the configured amount for this box content to the given currency, and shows the box
	/// opening unless visual is false.
	/// </summary>
	private void OpenCurrency(CurrencyTypes type, SurprizeBoxContent item, int boxID = 0, bool visual=true)
	{
		int count = Defaults.GetSurprizeBoxCount (item);
		Defaults.ChangeCurrency (count, type);
		if(visual) {
			VisualBoxOpening (boxID, item, 0);
		}
	}

	/// <summary>
	/// Lazily wires this dialog: its ButtonQuitApp child calls CloseDialog, and Exit closes it.
	/// Showing and hiding use the same slide and fade pattern as the gem store, and the dialog
	/// sound plays in both directions.
	/// </summary>
	public void ShowDialogNoInternetConnection(bool value){
		if (!m_DialogNoInternetConnection) {
			m_DialogNoInternetConnection = transform.FindChild ("UI/IntroSceneCanvas/DIALOGS/NoInternetConnection").gameObject;
			Button btnCloseNoInternetConnection = m_DialogNoInternetConnection.transform.Find ("ButtonQuitApp").GetComponent<Button>();
			btnCloseNoInternetConnection.onClick.RemoveAllListeners();
			btnCloseNoInternetConnection.onClick.AddListener(CloseDialog);
			Transform btnExit = m_DialogNoInternetConnection.transform.FindChild ("Exit");
			Button buttonExit = btnExit.GetComponent<Button> ();
			buttonExit.onClick.RemoveAllListeners ();
			buttonExit.onClick.AddListener (() => {
				ShowDialogNoInternetConnection(false);
			});
		}
		m_DialogNoInternetConnection.SetActive (value);
		PlayButtonClick (m_DialogOpenAudio);
		TweenAnchorPosition tap =  m_DialogNoInternetConnection.GetComponent<TweenAnchorPosition>();
		RectTransform rect = m_DialogNoInternetConnection.GetComponent<RectTransform>();
		float width = 1f * Screen.width / Screen.height * 1536;
		float sizeX = m_DialogNoInternetConnection.GetComponent<RectTransform>().sizeDelta.x;
		tap.from = (value ? new Vector3(-0.5f * (width + sizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		tap.to = (value ? new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3(-0.5f * (width + sizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		if (!value) {
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.onFinished=null;
			};
			FadeToBlack(true);
		}else{
			FadeToBlack(false);
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.from=new Vector3(0,rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
				tap.onFinished=null;
			};
		}


	}

	/// <summary>
	/// Plays the click sound and closes the no-connection dialog; the application keeps running.
	/// </summary>
	private void CloseDialog()
	{
		Debug.Log("Application.Quit");
		PlayButtonClick();
		ShowDialogNoInternetConnection(false);
	}
	
	/// <summary>
	/// Same lazy wiring and slide pattern as the no-connection dialog, with ButtonQuitApp calling
	/// QuitApp.
	/// </summary>
	public void ShowDialogQuitApp(bool value){
		if (!m_DialogQuitApp) {

			m_DialogQuitApp = transform.FindChild ("UI/IntroSceneCanvas/DIALOGS/QuitApp").gameObject;
			Button btnQuitApp = m_DialogQuitApp.transform.Find ("ButtonQuitApp").GetComponent<Button>();
			btnQuitApp.onClick.RemoveAllListeners();
			btnQuitApp.onClick.AddListener(QuitApp);

			Transform btnExit = m_DialogQuitApp.transform.FindChild ("Exit");
			Button buttonExit = btnExit.GetComponent<Button> ();
			buttonExit.onClick.RemoveAllListeners ();
			buttonExit.onClick.AddListener (() => {
				ShowDialogQuitApp(false);
			});
		}
		m_DialogQuitApp.SetActive (value);
		PlayButtonClick (m_DialogOpenAudio);
		TweenAnchorPosition tap =  m_DialogQuitApp.GetComponent<TweenAnchorPosition>();
		RectTransform rect = m_DialogQuitApp.GetComponent<RectTransform>();
		float width = 1f * Screen.width / Screen.height * 1536;
		float sizeX = m_DialogQuitApp.GetComponent<RectTransform>().sizeDelta.x;
		tap.from = (value ? new Vector3(-0.5f * (width + sizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		tap.to = (value ? new Vector3 (0, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) : new Vector3(-0.5f * (width + sizeX ), rect.anchoredPosition3D.y, rect.anchoredPosition3D.z));
		if (!value) {
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.onFinished=null;
			};
			FadeToBlack(true);
		}else{
			FadeToBlack(false);
			tap.Reset ();
			tap.enabled = true;
			tap.onFinished = delegate() {
				tap.from=new Vector3(0,rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
				tap.onFinished=null;
			};
		}
	}
	
	/// <summary>
	/// Plays the click sound, then calls Application.Quit.
	/// </summary>
	private void QuitApp()
	{
		PlayButtonClick ();
		Debug.Log("Application.Quit");
		Application.Quit();
	}

	/// <summary>
	/// value true restarts tweener 0 and false restarts tweener 1 on each intro button that is
	/// currently active. All of them are enabled first, then all are reset.
	/// </summary>
	private void EnableIntroButtons(bool value)
	{
		int index = (value ? 0:1);
		if (transform.FindChild ("UI/IntroSceneCanvas/Settings").gameObject.activeSelf) {
			transform.FindChild ("UI/IntroSceneCanvas/Settings").GetComponents<TweenAnchorPosition>()[index].enabled = true;
		}
        if (transform.FindChild("UI/IntroSceneCanvas/MoreApps").gameObject.activeSelf)
        {
            transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[index].enabled = true;
        }
        if (transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").gameObject.activeSelf) {
			transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").GetComponents<TweenAnchorPosition>()[index].enabled = true;
		}
		if (transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").gameObject.activeSelf) {
			transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").GetComponents<TweenAnchorPosition>()[index].enabled = true;
		}

		if (transform.FindChild ("UI/IntroSceneCanvas/Settings").gameObject.activeSelf) {
			transform.FindChild("UI/IntroSceneCanvas/Settings").GetComponents<TweenAnchorPosition>()[index].Reset();
		}
		if (transform.FindChild ("UI/IntroSceneCanvas/MoreApps").gameObject.activeSelf) {
			transform.FindChild("UI/IntroSceneCanvas/MoreApps").GetComponents<TweenAnchorPosition>()[index].Reset();
		}
		if (transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").gameObject.activeSelf) {
			transform.FindChild ("UI/IntroSceneCanvas/ButtonSkip").GetComponents<TweenAnchorPosition>()[index].Reset();
		}
		if (transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").gameObject.activeSelf) {
			transform.FindChild ("UI/IntroSceneCanvas/ButtonPlay").GetComponents<TweenAnchorPosition>()[index].Reset();
		}

	}
}
