/*
 * Bootstraps the first scene. Awake loads the state JSON into Defaults and restores the saved ad
 * setting. It also sets quality, dropping to level 0 without shadows on low-memory Android
 * devices. Start initializes and starts the PSDK once, then loads scene 1 asynchronously when the
 * ready event arrives or, on Android, after a one-second timer, whichever comes first. A coroutine
 * mirrors load progress into a fill bar.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Plugins.PSDK;

public class PsdkInit : MonoBehaviour {

	public TextAsset StateJSON;
	private AsyncOperation async;
	/// <summary>
	/// Starting at -1 makes the first reported progress, even 0, count as a change and update the
	/// bar.
	/// </summary>
	private float progressBefore = -1;
	private int sameValCounter;
	public UnityEngine.UI.Image loadingLine;

	void Awake(){
        Defaults.ReadStateData(StateJSON.text);

		if(!Defaults.IsLvl1IntroFallToChairDone())
			PSDKWrapper.Instance.AddBreadCrumb("App_1st_Launch -> PsdkInit:Awake");

		if(PSDKWrapper.AdvertisementsEnabled)
			PSDKWrapper.AdvertisementsEnabled = PlayerPrefs.GetInt("AdvertisementsEnabled", 1) == 1; //Support ads disable on startup if it was disabled last run

	    if (Application.platform == RuntimePlatform.Android)
	    {
	        // systemMemorySize is in megabytes; the saved flag also stops later runs from raising
	        // quality below.
	        if (SystemInfo.systemMemorySize <= 830)
	        {
	            PlayerPrefs.SetInt("ShadowsDisabled", 1);
                QualitySettings.SetQualityLevel( 0 );
                Light[] lights = Light.FindObjectsOfType(typeof(Light)) as Light[];

                Debug.Log("disable shadows in psdkinit51: " + lights.Length);

                foreach (Light light in lights)
                    light.shadows = LightShadows.None;
	        }
	    }

        // Runs after the Android block, so a flag set this run or on an earlier run keeps quality
        // at level 0.
        if (PlayerPrefs.GetInt("ShadowsDisabled", 0) == 0)
        {
            QualitySettings.SetQualityLevel(2);
        }

	    StoreService.GetInstance();
	}

	void Start(){
		if(PSDKWrapper.Instance.PsdkAlreadyStarted == false){
			PSDKWrapper.Instance.Init();
			PsdkEventSystem.Instance.onPsdkReady += onPsdkReady;
            if (Application.platform == RuntimePlatform.Android)
				Invoke("LoadGameLevel",1);
			PsdkEventSystem.Instance.onResumeEvent += onPsdkResumeEvent;
		}
		else
			onPsdkReady();

		if(!PSDKWrapper.Instance.StartPsdk()){
			Debug.LogError("PSDK failed to inititalize");
		}
	}

	private void onPsdkReady(){
		if(!Defaults.IsLvl1IntroFallToChairDone())
			PSDKWrapper.Instance.AddBreadCrumb("App_1st_Launch -> PsdkInit:onPsdkReady");

		PsdkEventSystem.Instance.onPsdkReady -= onPsdkReady;
		Debug.Log("...PSDK Ready...");
		if(Application.loadedLevel != 1 && Application.loadedLevelName == "Init")
			LoadGameLevel();
	}

	private void LoadGameLevel(){ 
		// LoadLevel sets async at its start, so a later call from the timer or the ready handler
		// does nothing.
		if(Application.loadedLevel == 0 && async == null){ 
			Debug.Log("LoadGameLevel");
			if(!Defaults.IsLvl1IntroFallToChairDone())
				PSDKWrapper.Instance.AddBreadCrumb("App_1st_Launch -> PsdkInit:BeforeLoadLevelAsync");
			StartCoroutine(LoadLevel());
		}
	}

	IEnumerator LoadLevel() { 
		async = Application.LoadLevelAsync(1); 
		while(!async.isDone){
			LogProgress(async.progress);
			yield return null;
		}
		LogProgress(async.progress); 
  	}

 	private bool LogProgress(float progress) { 
		if(progress != progressBefore)
		{
            if (loadingLine)
            {
                // Maps progress 0..1 onto 0.32..0.70 of the bar; for example, 0.5 gives 0.51.
                loadingLine.fillAmount = 0.32f + progress * 0.38f;
            }
			else
				Debug.Log("NO LOADING LINE");
		}
		progressBefore = progress;
		return false;
	}

	void OnDestroy(){
		// The level may load (Android timer) before the ready or resume event has come.
		PsdkEventSystem.Instance.onPsdkReady -= onPsdkReady;
		PsdkEventSystem.Instance.onResumeEvent -= onPsdkResumeEvent;
	}

	void onPsdkResumeEvent(AppLifeCycleResumeState resumeState){
		// Unsubscribes on the first call, so only one resume is logged.
		PsdkEventSystem.Instance.onResumeEvent -= onPsdkResumeEvent;
		Debug.Log("PSDK resumed with state: " + resumeState);
	}
}
