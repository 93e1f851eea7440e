/*
 * Wraps the PSDK service manager for the game: it starts the SDK, shows ad locations
 * (interstitial, scene transition, session start, more apps), banners and rewarded videos, and
 * routes the SDK's events back into the game. Callers hand a completion callback to the static Try
 * methods, which store it in one of three pending-callback fields; the matching close handler
 * (OnRewardedAdClosed, or OnClosed through DoAfterLocationFinish) runs it once and clears it.
 * Around full-screen ads it mutes game audio through playMusicEvent and AudioListener.volume, then
 * restores it on close, and it passes banner state to Prefabs.ShrinkCameras. It also turns the
 * Escape key into Android back handling over the game's dialogs, reads game-level data, and
 * forwards analytics and crash breadcrumbs. Awake must run before any other member because it
 * assigns _sm and subscribes every SDK listener.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TabTale;
using TabTale.Plugins.PSDK;

public class PSDKWrapper : PsdkSingleton<PSDKWrapper>
{
    #region interface

    /// <summary>
    /// Global ad switch, read by ShowBanner, ShowSessionStartInterstitial, NewSessionStarted and
    /// TryShowInterstitialAndLoadLevel. SetAdvertisementsEnabled writes it and persists it.
    /// ShowLocation, TryShowMoreApps and DoAfterLocationFinish read the persisted PlayerPrefs value
    /// instead, which defaults to 1 when unset.
    /// </summary>
    public static bool AdvertisementsEnabled = true;

    /// <summary>
    /// Awake subscribes playBgMusic and OnDestroy removes it. StopAppMusic and ContinueAppMusic
    /// raise this event only while it has a subscriber.
    /// </summary>
    public event Action<bool> playMusicEvent;

    /// <summary>
    /// Awake assigns this from PSDKMgr.Instance, and every service lookup in the class goes through
    /// it, so calls made before Awake dereference null.
    /// </summary>
    public IPsdkServiceManager _sm = null;
    /// <summary>
    /// StartPsdk fills this through ReadGld("Info"). It stays null before that call, after a failed
    /// Setup, or when neither "Info" nor "Info2" gives usable data.
    /// </summary>
    public static IDictionary<string, object> GameLevelData = null;
    /// <summary>
    /// Becomes true the first time a ShowBanner call succeeds and is only ever OR-ed afterwards, so
    /// HideBanner leaves it true. It decides whether cameras are adjusted around more-apps and
    /// session-start placements.
    /// </summary>
    public static bool m_IsBannerEnabled = false;
    /// <summary>
    /// A deferred session-start request: it is set when the location could not be shown and is
    /// cleared by the next sessionStart load event.
    /// </summary>
    private bool m_ShowSessionStartOnReceived = false;
    /// <summary>
    /// Time.time at the deferred request. OnLocationLoaded shows the placement only if the load
    /// arrives within 2 seconds of this value.
    /// </summary>
    private float m_TimeSessionStartRequested = 0;

    private IPsdkGameLevelData _gldController = null;
    /// <summary>
    /// Set by StartPsdk and by OnPsdkReady and never cleared.
    /// </summary>
    private bool _psdkAlreadyStarted = false;

    #endregion

    #region private

    /// <summary>
    /// OnLocationLoaded sets this when the loaded location equals _wantedLocation.
    /// </summary>
    protected bool _locationReady;
    /// <summary>
    /// Names reported by OnLocationLoaded, kept free of duplicates; OnLocationFailed removes a name
    /// again.
    /// </summary>
    private List<string> _loadedLocations = new List<string>();

    /// <summary>
    /// Last rewarded-ad lifecycle state written by the ad* handlers: "Ready", "Not Ready", "Will
    /// Show" or "Closed", or empty.
    /// </summary>
    protected string _rewardedAdStatus = string.Empty;
    protected string _isRewarded = string.Empty;
    protected string _wantedLocation = string.Empty;

    protected bool psdkReady = false;
    /// <summary>
    /// When true, each analytics Log method also echoes the event to the console.
    /// </summary>
    private bool m_LogAnalyticEvents = false;
    private IPsdkAnalytics m_AnalyticsService;

    #endregion

    /// <summary>
    /// Reads one game-level data entry, removes every space and splits it on commas. For example,
    /// "3, 5,8" becomes ["3","5","8"], and an empty value gives one empty element. It needs
    /// StartPsdk to have filled GameLevelData and needs the key to exist.
    /// </summary>
    public static string[] GetGameLevelData(string key)
    {
        return GameLevelData[key].ToString().Replace(" ", string.Empty).Split(new char[] { ',' });
    }

    public void Init()
    {

    }

    public bool PsdkAlreadyStarted
    {
        get { return _psdkAlreadyStarted; }
    }

    private string _psdkStartedWithConfig = string.Empty;

    public string PsdkStartedWithConfig
    {
        get { return _psdkStartedWithConfig; }
    }

    /// <summary>
    /// The PSDK gets the back press first; only if it does not consume it does the game handle it.
    /// Without App (the intro scene) the intro controller's dialogs are checked. With App, the
    /// dialogs are tested in a fixed order and only the first open one reacts, so reordering the
    /// branches changes which dialog closes when several are open at once.
    /// </summary>
    private void AndroidBackButtonPressed()
    {
        if (OnBackPressed())
        {
            Debug.Log("internal psdk provider consumed the back button");
        }
        else
        {
            Debug.Log("AndroidBackButtonPressed");
            // Unity's bool conversion is false both for a null App and for one that has been
            // destroyed.
            if (!App.m_Instance)
            {
                if (AppIntroController.instance)
                {
                    // Each intro dialog is checked for a reference and for being active. The play
                    // button brings up the quit dialog, and a visible skip button ends the intro.
                    if (AppIntroController.instance.m_DialogQuitApp && AppIntroController.instance.m_DialogQuitApp.activeSelf)
                    {
                        AppIntroController.instance.ShowDialogQuitApp(false);
                    }
                    else if (AppIntroController.instance.m_DialogNoInternetConnection && AppIntroController.instance.m_DialogNoInternetConnection.activeSelf)
                    {
                        AppIntroController.instance.ShowDialogNoInternetConnection(false);
                    }
                    else if (AppIntroController.instance.m_DialogGems && AppIntroController.instance.m_DialogGems.activeSelf)
                    {
                        AppIntroController.instance.ShowDialogGemStore(false, true);
                    }
                    else if (AppIntroController.instance.m_DialogSurprizeBox && AppIntroController.instance.m_DialogSurprizeBox.activeSelf)
                    {
                        // While boxes remain unopened, back opens them all instead of closing the
                        // dialog.
                        if (AppIntroController.instance.m_UnopenedBoxCount == 0)
                        {
                            AppIntroController.instance.ShowDialogSurprizeBox(false);
                        }
                        else
                        {
                            AppIntroController.instance.OpenAllBoxes1();
                        }
                    }
                    else if (AppIntroController.instance.m_PlayButton.gameObject.activeSelf)
                    {
                        AppIntroController.instance.ShowDialogQuitApp(true);
                    }
                    else if (AppIntroController.instance.m_SkipButton.gameObject.activeSelf)
                    {
                        AppIntroController.instance.FinishIntro(0);
                    }
                }
            }
            else if (App.m_Instance.Get<DialogLives>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogLives>().IsOpened()");
                App.m_Instance.Get<DialogLives>().ShowDialog(false, true);
            }
            else if (App.m_Instance.Get<DialogGemStore>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogGemStore>().IsOpened()");
                App.m_Instance.Get<DialogGemStore>().ShowDialog(false, true);
                if (AppIntroController.instance)
                {
                    AppIntroController.instance.FadeToBlack(true);
                }
            }
            else if (App.m_Instance.Get<DialogGoldStore>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogGoldStore>().IsOpened()");
                App.m_Instance.Get<DialogGoldStore>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogMultiplayer>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogMultiplayer>().IsOpened()");
                App.m_Instance.Get<DialogMultiplayer>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogFinishMultiplayer>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogFinishMultiplayer>().IsOpened()");
                App.m_Instance.Get<DialogFinishMultiplayer>().Next();
            }
            else if (App.m_Instance.Get<DialogLevelSelect>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<MultiplayerGeneration>().IsOpened()");
                App.m_Instance.Get<DialogLevelSelect>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogCharacterSelection>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogCharacterSelection>().IsOpened()");
                App.m_Instance.Get<DialogCharacterSelection>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogCollections>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogCollections>().IsOpened()");
                App.m_Instance.Get<DialogCollections>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogDailyTasks>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogDailyTasks>().IsOpened()");
                App.m_Instance.Get<DialogDailyTasks>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogFail>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogFail>().IsOpened()");
                App.m_Instance.Get<DialogFail>().EndPlaying();
            }
            else if (App.m_Instance.Get<DialogFailed>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogFailed>().IsOpened()");
                App.m_Instance.Get<DialogFailed>().GoToMenu();
            }
            else if (App.m_Instance.Get<DialogFinish>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogFinish>().IsOpened()");
                // On the finish dialog, back does nothing while the tutorial is enabled.
                if (!LevelTutorial.IsTutorialEnabled())
                {
                    App.m_Instance.Get<DialogFinish>().GoToMenu();
                }
            }
            else if (App.m_Instance.Get<DialogPause>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogPause>().IsOpened()");
                App.m_Instance.Get<DialogPause>().ContinuePlaying();
            }
            else if (App.m_Instance.Get<DialogPowerUp>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogPowerUp>().IsOpened()");
                App.m_Instance.Get<DialogPowerUp>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogRateMe>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogRateMe>().IsOpened()");
                App.m_Instance.Get<DialogRateMe>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogSettings>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogSettings>().IsOpened()");
                App.m_Instance.Get<DialogSettings>().ShowDialog(false);
            }
            else if (App.m_Instance.Get<DialogSurprizeBox>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogSurprizeBox>().IsOpened()");
                App.m_Instance.Get<DialogSurprizeBox>().OpenAllBoxes1();
            }
            else if (App.m_Instance.Get<DialogQuitApp>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogQuitApp>().IsOpened()");
                App.m_Instance.Get<DialogQuitApp>().ShowDialog(false);
                if (AppIntroController.instance)
                {
                    AppIntroController.instance.FadeToBlack(true);
                }
            }
            else if (App.m_Instance.Get<DialogNoInternetConnection>().IsOpened())
            {
                Debug.Log("App.m_Instance.Get<DialogQuitApp>().IsOpened()");
                App.m_Instance.Get<DialogNoInternetConnection>().ShowDialog(false);
                if (AppIntroController.instance)
                {
                    AppIntroController.instance.FadeToBlack(true);
                }
            }
            else if (App.m_Instance.Get<Prefabs>().IsAnyPlayerReady() && !App.m_Instance.Get<Prefabs>().IsAnyPlayerFailing() && App.m_Instance.m_LoadedLevel)
            {
                Debug.Log("App.m_Instance.Get<Prefabs>().IsAnyPlayerReady(): " + Time.timeScale);
                App.m_Instance.Get<DialogPause>().ShowDialog(true);
            }
            else
            {
                // Fallback when no earlier branch matched. Outside a level, it skips the intro or
                // quits from it; otherwise it opens the quit dialog if world selection is missing
                // or accepts clicks. Inside a level, it cancels the level intro or pauses.
                if (!App.m_Instance.m_LoadedLevel)
                {
                    if (AppIntroController.instance && AppIntroController.instance.gameObject.activeSelf)
                    {
                        if (AppIntroController.instance.m_SkipButton.gameObject.activeSelf)
                        {
                            AppIntroController.instance.FinishIntro();
                        }
                        else
                        {
                            // run on fade in finish
                            AppIntroController.instance.FadeToBlack(false).onFinished = delegate
                            {
                                App.m_Instance.Get<DialogQuitApp>().ShowDialog(true);
                            };
                        }
                        Debug.Log("it is app start intro");
                    }
                    else if (!App.m_Instance.Get<DialogWorldSelection>() || App.m_Instance.Get<DialogWorldSelection>().m_EnabledClicks)
                    {
                        App.m_Instance.Get<DialogQuitApp>().ShowDialog(true);
                    }
                    else
                    {
                        Debug.Log("WAS NOT ABLE TO DETECT ANDROID BACK BUTTON STATE!");
                    }
                }
                else if (App.m_Instance.m_LoadedLevel)
                {
                    if (App.m_Instance.Get<HUD>().m_SkipIntro.activeSelf)
                    {
                        App.m_Instance.Get<HUD>().EnableSkipIntro(false);
                        // The coroutine is started on this wrapper, so it runs under this object
                        // rather than under the HUD.
                        StartCoroutine(App.m_Instance.Get<HUD>().Get<Prefabs>().CancelIntroAnimationOnLevelStart(false));
                    }
                    else if (!App.m_Instance.Get<Prefabs>().IsAnyPlayerFailing())
                    {
                        App.m_Instance.Get<DialogPause>().ShowDialog(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity reports the Android back button as KeyCode.Escape, so this per-frame poll drives all
    /// back handling.
    /// </summary>
    void Update()
    {
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            AndroidBackButtonPressed();
        }
    }

    /// <summary>
    /// The flag is assigned before the banner is shown or hidden, so enabling ads shows the banner
    /// on this call.
    /// </summary>
    public void SetAdvertisementsEnabled(bool enabled)
    {
        AdvertisementsEnabled = enabled;
        if (!enabled)
        {
            HideBanner();
        }
        else
        {
            ShowBanner();
        }
        Debug.Log("SetAdvertisementsEnabled 305");
        if( App.m_Instance )
        {
            Debug.Log("SetAdvertisementsEnabled 307");
            // The remove-ads button in the gem store is shown only while ads are enabled, and only
            // once App exists.
            App.m_Instance.Get<DialogGemStore>().m_ButtonRemoveAds.gameObject.SetActive(enabled);
        }
        Debug.Log("SetAdvertisementsEnabled 309");
        // Stored as 1 or 0. Other methods read this key with a default of 1, so ads count as
        // enabled until this method is first called.
        PlayerPrefs.SetInt("AdvertisementsEnabled", AdvertisementsEnabled ? 1 : 0);
        Debug.Log("SetAdvertisementsEnabled OK.");
    }

    #region service_management
    /// <summary>
    /// The started flag is set before Setup, so it is true even when Setup fails. Only a successful
    /// Setup configures the lifecycle manager and loads "Info" game-level data, which leaves
    /// GameLevelData null on failure.
    /// </summary>
    public bool StartPsdk()
    {
        _psdkAlreadyStarted = true;
        bool res = _sm.Setup();
        if (!res)
        {
            Debug.LogError("_sm.Setup failed to start !!!");
        }
        else
        {
            IPsdkAppLifeCycleManager appLifecycle = PSDKMgr.Instance.GetAppLifecycleManager();
            appLifecycle.SetConfigParams(300, 3600, 10);
            GameLevelData = ReadGld("Info");
        }
        return res;
    }

    /// <summary>
    /// Shows a named location and returns false only when the service is missing or Show reports
    /// exactly NO_SOURCE. The status check tests the SOURCE_EXIST bit, while the Show result is
    /// compared for equality, so any other combination of bits counts as shown. Music stops before
    /// showing when a source exists and is restored on failure, or later by OnClosed.
    /// </summary>
    public bool ShowLocation(string location)
    {
        IPsdkLocationManagerService service = _sm.GetLocationManagerService();
        if (service == null)
        {
            Debug.LogError("LocationMGr not initialized !");
            return false;
        }
        Debug.Log("LOCATION: " + location);
        long attributes = service.LocationStatus(location);
        if ((attributes & (long)TabTale.Plugins.PSDK.LocationManagerAttribute.LOCATION_MGR_ATTR_SOURCE_EXIST) > 0)
        {
            StopAppMusic();
        }
        service.ReportLocation( location );
        attributes = service.Show(location);
        if (attributes == (long)LocationManagerAttribute.LOCATION_MGR_ATTR_NO_SOURCE)
        {
            Debug.Log("LOCATION_MGR_ATTR_NO_SOURCE:" + location);
            ContinueAppMusic();
            return false;
        }
        // Scene transitions always silence music, even when the earlier status check found no
        // source bit.
        if (location == "sceneTransitions")
        {
            StopAppMusic();
        }
        Debug.Log(location.ToLower()+ " "+PlayerPrefs.GetInt("AdvertisementsEnabled", 1));
        if (m_IsBannerEnabled && App.m_Instance)
        {
            // During moreApps and sessionStart, cameras are passed false while the banner state is
            // latched on and ads are persisted as on. The empty action replaces any pending
            // interstitial callback so that DoAfterLocationFinish does not return early and can
            // call ShrinkCameras(true) again when the placement closes.
            if ((location.ToLower() == "moreapps") || (location.ToLower() == "sessionstart"))
            {
                if (PlayerPrefs.GetInt("AdvertisementsEnabled", 1) == 1)
                {
                    App.m_Instance.Get<Prefabs>().ShrinkCameras(false, true);

                    m_DoAfterInterstitial = () =>
                    {
                    };
                }
            }
        }
        return true;
    }

    public bool OnBackPressed()
    {
        return _sm.OnBackPressed();
    }

    /// <summary>
    /// Returns false without touching the service when ads are off or banners are missing;
    /// otherwise it returns the service's Show result. A failed show still passes false to
    /// ShrinkCameras.
    /// </summary>
    public bool ShowBanner()
    {
        if (AdvertisementsEnabled == false)
        {
            Debug.Log("!AdvertisementsEnabled");
            return false;
        }
        var service = _sm.GetBannersService();
        if (service == null)
        {
            Debug.LogError("Banners are not initialized !");
            return false;
        }
        bool show = service.Show( );
        m_IsBannerEnabled =m_IsBannerEnabled || show;
        Debug.Log("SHOW BANNER RESULT: "+ show);
        // Before App exists (on the intro) there are no game cameras to shrink, as in HideBanner.
        if( App.m_Instance )
        {
            App.m_Instance.Get<Prefabs>().ShrinkCameras(show, true);
        }
        return show;
    }
    
    /// <summary>
    /// Hides the banner whatever AdvertisementsEnabled says, and passes false to ShrinkCameras when
    /// App exists.
    /// </summary>
    public void HideBanner()
    {
        var service = _sm.GetBannersService();
        if (service == null)
        {
            Debug.LogError("Banners are not initialized !");
            return;
        }

        Debug.Log("Hiding banner");
        service.Hide();
        Debug.Log("ShrinkCameras");
        if( App.m_Instance )
        {
            App.m_Instance.Get<Prefabs>().ShrinkCameras( false, true );
        }
        Debug.Log("ShrinkCameras OK.");
    }

    /// <summary>
    /// Checks only that the banners service exists, not that a banner has loaded.
    /// </summary>
    public bool IsBannersReady()
    {
        var service = _sm.GetBannersService();
        if (service == null)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Public_API

    public bool IsRewardedAdReady()
    {
        var service = _sm.GetRewardedAdsService();
        if (service == null)
        {
            return false;
        }
        if (service.IsAdReady())
        {
            return true;
        }
        return false;
    }
    #endregion

    #region RewardedVideo

    //CODE:: PSDK RewardedAds
    public static bool TryShowRV(Action<bool> onFinished)
    {
        // The callback is stored only after the ad actually started showing. OnRewardedAdClosed
        // later runs it once with the reward flag and clears it. When this returns false the
        // callback is never called, so the caller must continue on its own.
        if (PsdkSingleton<PSDKWrapper>.Instance && PsdkSingleton<PSDKWrapper>.Instance.IsRewardedAdReady() && PsdkSingleton<PSDKWrapper>.Instance.ShowRewardedAd())
        {
            PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterRV = onFinished;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pending completion callbacks, at most one each. A new assignment replaces an earlier
    /// callback that has not yet run.
    /// </summary>
    private System.Action<bool> m_DoAfterRV;
    private System.Action m_DoAfterInterstitial;
    private System.Action m_DoAfterMoreApps;

    /// <summary>
    /// onFinished either runs at once (ads off, tutorial on, or neither location shown) or is
    /// stored for OnClosed. "interstitial" is tried first, and "sceneTransitions" is the fallback
    /// when that fails.
    /// </summary>
    public static bool TryShowInterstitialAndLoadLevel(Action onFinished)
    {
        if (PSDKWrapper.AdvertisementsEnabled && !LevelTutorial.IsTutorialEnabled())
        {
            if (PsdkSingleton<PSDKWrapper>.Instance && PsdkSingleton<PSDKWrapper>.Instance.ShowLocation("interstitial"))
            {
                PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterInterstitial = onFinished;
                return true;
            }
            else if (PsdkSingleton<PSDKWrapper>.Instance && PsdkSingleton<PSDKWrapper>.Instance.ShowLocation("sceneTransitions"))
            {
                PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterInterstitial = onFinished;
                return true;
            }
            onFinished();
            return false;
        }
        else
        {
            onFinished();
            return false;
        }
    }
    #endregion

    #region session_start
    /// <summary>
    /// On success, the app's resume handler runs as OnApplicationPause(false). When the location is
    /// not ready, the request is recorded so that a sessionStart load within 2 seconds shows it
    /// then.
    /// </summary>
    public void ShowSessionStartInterstitial()
    {
        if (PSDKWrapper.AdvertisementsEnabled == false)
        {
            return;
        }
        if (ShowLocation("sessionStart"))
        {
            if (App.m_Instance)
            {
                App.m_Instance.OnApplicationPause(false);
            }
        }
        else
        {
            // DateTime.Now is used only for logging; the retry window is measured with Time.time.
            Debug.Log("time session start requested: " + DateTime.Now.ToString());
            Debug.Log("CB NOT READY ON SESSION START");
            m_ShowSessionStartOnReceived = true;
            m_TimeSessionStartRequested = Time.time;
        }
    }
    #endregion

    #region more_apps
    /// <summary>
    /// Unlike ShowLocation, this calls Show on PSDKMgr directly and neither checks the status bits,
    /// reports the location nor stops music. An exact NO_SOURCE result returns false without
    /// storing the callback; every other result stores it for DoAfterLocationFinish's "moreApps"
    /// case.
    /// </summary>
    public static bool TryShowMoreApps(Action onClosedPopup)
    {
        if (IsMoreAppsReady())
        {
            long attributes = PSDKMgr.Instance.GetLocationManagerService().Show("moreApps");
            switch (attributes)
            {
                case (long)TabTale.Plugins.PSDK.LocationManagerAttribute.LOCATION_MGR_ATTR_NO_SOURCE:
                    Debug.Log("LOCATION_MGR_ATTR_NO_SOURCE");
                    return false;
                case (long)TabTale.Plugins.PSDK.LocationManagerAttribute.LOCATION_MGR_ATTR_SOURCE_EXIST:
                    Debug.Log("LOCATION_MGR_ATTR_SOURCE_EXIST");
                    PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterMoreApps = onClosedPopup;
                    break;
                case (long)TabTale.Plugins.PSDK.LocationManagerAttribute.LOCATION_MGR_ATTR_HTML5_ACTIVE:
                    Debug.Log("LOCATION_MGR_ATTR_SOURCE_EXIST");
                    PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterMoreApps = onClosedPopup;
                    break;
                default:
                    Debug.Log("DEFAULT");
                    PsdkSingleton<PSDKWrapper>.Instance.m_DoAfterMoreApps = onClosedPopup;
                    break;
            }
            // Cameras are passed false for the popup; DoAfterLocationFinish passes true again when
            // "moreApps" closes.
            if (App.m_Instance && m_IsBannerEnabled && PlayerPrefs.GetInt("AdvertisementsEnabled", 1) == 1)
            {
                App.m_Instance.Get<Prefabs>().ShrinkCameras(false, true);
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unity's != is also false for a destroyed instance, which short-circuits before _sm is
    /// touched.
    /// </summary>
    public static bool IsMoreAppsReady()
    {
        return PsdkSingleton<PSDKWrapper>.Instance != null && PsdkSingleton<PSDKWrapper>.Instance._sm.GetLocationManagerService().IsLocationReady("moreApps");
    }
    #endregion


    #region faster than a speeding bullet

    #region show_rewarded_ad
    
    /// <summary>
    /// Shows a rewarded ad if the service exists and has an ad ready.
    /// </summary>
    private bool ShowRewardedAd()
    {
        
        IPsdkRewardedAds service = _sm.GetRewardedAdsService();
        if (service == null)
        {
            DebugLog("RewardedAd service  not initiated !");
            return false;
        }
        
        if (service.IsAdReady() == false)
        {
            DebugLog("RewardedAd not ready !");
            return false;
        }
        // Subscribing before ShowAd means a close event raised during the show is not missed. The
        // handler is removed again if ShowAd fails, so no stale subscription stays behind.
        PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardedAdClosed;
        if( service.ShowAd() == false )
        {
            DebugLog("RewardedAd failed to show !");
            PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedAdClosed;
            return false;
        }
        return true;

    }

    /// <summary>
    /// Removes itself first, so each successful show gets one handler call. The permanent
    /// adDidClose subscription handles music and status separately. The stored callback is cleared
    /// after it runs, so a later close cannot fire it again.
    /// </summary>
    private void OnRewardedAdClosed( bool rewarded )
    {
        PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardedAdClosed;
        if( rewarded )
        {
            DebugLog("Rewarded !");
        }
        else
        {
            DebugLog("Not Rewarded");
        }
        if (m_DoAfterRV != null)
        {
            m_DoAfterRV(rewarded);
            m_DoAfterRV = null;
        }
    }
    #endregion

    #region Game_Level_Data
    /// <summary>
    /// Returns true once a game-level data service has been obtained and cached.
    /// </summary>
    public bool IsGLDEnabled()
    {
        GLDInit();
        if (_gldController != null)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Caches the first non-null service. A null result is looked up again on the next call.
    /// </summary>
    private void GLDInit()
    {
        if (_gldController != null)
        {
            return;
        }

        _gldController = _sm.GetGameLevelDataService();
    }

    /// <summary>
    /// Any requested name falls back to "Info2" when its data is null or lacks
    /// "LocalNotificationTitle"; "Info2" itself returns null in those cases, which ends the
    /// recursion. For example, ReadGld("Info") whose data lacks the key returns ReadGld("Info2").
    /// Exceptions are logged and give null.
    /// </summary>
    public IDictionary<string, object> ReadGld(string gldName)
    {

        GLDInit();

        try
        {
            if (_gldController == null)
            {
                Debug.LogError("GLD implementation is null.");

                return null;
            }

            Debug.Log("_gldController.GetData(gldName)");
            IDictionary<string, object> jsonDict = _gldController.GetData(gldName);

            if (jsonDict == null)
            {
                Debug.LogWarning("GLD plist is null.");
                return gldName == "Info2" ? null : ReadGld("Info2");
            }

            if (jsonDict.ContainsKey("LocalNotificationTitle") == false)
            {
                return gldName == "Info2" ? null : ReadGld("Info2");
            }

            return jsonDict;
        }
        catch (Exception e)
        {
            DebugLog("GLD Got exception: " + e.ToString());
            UnityEngine.Debug.LogException(e);
        }
        return null;
    }
    #endregion
    

    /// <summary>
    /// base.Awake runs the singleton setup. _sm must be assigned before anything uses it, and the
    /// listeners are registered once per instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _sm = PSDKMgr.Instance;
        playMusicEvent += playBgMusic;
        RegisterListeners();
        UnityEngine.Debug.Log("PSDKWrpper started !");

    }

    /// <summary>
    /// Undoes Awake's subscriptions before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        playMusicEvent -= playBgMusic;
        UnregisterListeners();
        base.OnDestroy();
    }

    /// <summary>
    /// Sets the Sounds silenced flag before calling SilenceMusic, with 0.5 to play and 0.001 to
    /// silence. Nothing happens without App.
    /// </summary>
    private void playBgMusic(bool play)
    {
        Debug.Log("playBgMusic: "+play);
        if (play)
        {
            if (App.m_Instance)
            {
                App.m_Instance.Get<Sounds>().m_MusicSilenced = false;
                App.m_Instance.Get<Sounds>().SilenceMusic(0.5f);
            }
        }
        else
        {
            if (App.m_Instance)
            {
                App.m_Instance.Get<Sounds>().m_MusicSilenced = true;
                App.m_Instance.Get<Sounds>().SilenceMusic(0.001f);
            }
        }
    }


    /// <summary>
    /// After Awake, playBgMusic is always subscribed, so this acts until OnDestroy.
    /// </summary>
    private void StopAppMusic()
    {
        if (playMusicEvent != null)
        {
            playMusicEvent(false);
            // Global audio is near-muted rather than set to zero, and ContinueAppMusic restores it
            // to 1 only if music or sounds are enabled.
            AudioListener.volume = 0.001f;
        }
    }

    /// <summary>
    /// The event is always raised with true, but the global volume returns to 1 only when music or
    /// sounds are enabled.
    /// </summary>
    private void ContinueAppMusic()
    {
        if (playMusicEvent != null)
        {
            playMusicEvent(true);
            if (Sounds.IsMusicEnabled() || Sounds.IsSoundsEnabled())
            {
                AudioListener.volume = 1;
            }
        }
    }

    /// <summary>
    /// Pairs with UnregisterListeners; a handler added here and not removed there would stay on the
    /// event system after this object is destroyed.
    /// </summary>
    private void RegisterListeners()
    {
        Debug.Log(name + " RegisterListners");
        // Subscribe to psdk events
        PsdkEventSystem.Instance.onLocationLoadedEvent += OnLocationLoaded;
        PsdkEventSystem.Instance.onLocationFailedEvent += OnLocationFailed;
        PsdkEventSystem.Instance.onShownEvent += OnShown;
        PsdkEventSystem.Instance.onClosedEvent += OnClosed;
        PsdkEventSystem.Instance.onConfigurationLoadedEvent += OnConfigurationLoaded;

        // app shelf event
        PsdkEventSystem.Instance.onPlaySoundEvent += appShelfOnPlaySound;
        PsdkEventSystem.Instance.onStartAnimationEndedEvent += appShelfOnStartAnimationEnded;

        // Rewarded Ads
        PsdkEventSystem.Instance.onRewardedAdWillShowEvent += adWillShow;
        PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent += adDidClose;
        PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent += adIsNotReady;
        PsdkEventSystem.Instance.onRewardedAdIsReadyEvent += adIsReady;

        // psdk configuration
        PsdkEventSystem.Instance.onConfigurationReady += OnSplashConfigurationLoaded;
        PsdkEventSystem.Instance.onPsdkReady += OnPsdkReady;

        //YouTube
        PsdkEventSystem.Instance.onYouTubeLoad += youTubeOnLoad;
        PsdkEventSystem.Instance.onYouTubeError += youTubeOnError;
        PsdkEventSystem.Instance.onYouTubeClose += youTubeOnClose;
        PsdkEventSystem.Instance.onYouTubeImageDownload += youTubeOnImageDownload;

        //Banners
        PsdkEventSystem.Instance.onBannerConfigurationUpdateEvent += onBannerConfigurationUpdateEvent;
        PsdkEventSystem.Instance.onBannerFailedEvent += onBannerFailedEvent;
        PsdkEventSystem.Instance.onBannerShownEvent += onBannerShownEvent;
        PsdkEventSystem.Instance.onBannerCloseEvent += onBannerCloseEvent;
        PsdkEventSystem.Instance.onBannerWillDisplayEvent += onBannerWillDisplayEvent;
        
        //Splash Screen
        PsdkEventSystem.Instance.onSplashAdded += OnSplashAdded;
        PsdkEventSystem.Instance.onSplashRemoved += OnSplashRemoved;

        // Other
        PsdkEventSystem.Instance.onResumeEvent += onPsdkResume;
    }

    /// <summary>
    /// Each group checks PsdkEventSystem.Instance again, because during teardown the event system
    /// may already be destroyed. This also removes onBannerHiddenEvent, which RegisterListeners
    /// never adds; removing an absent handler is harmless.
    /// </summary>
    private void UnregisterListeners()
    {
        Debug.Log(name + " UnregisterListners");
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onLocationLoadedEvent -= OnLocationLoaded;
            PsdkEventSystem.Instance.onLocationFailedEvent -= OnLocationFailed;
            PsdkEventSystem.Instance.onShownEvent -= OnShown;
            PsdkEventSystem.Instance.onClosedEvent -= OnClosed;
            PsdkEventSystem.Instance.onConfigurationLoadedEvent -= OnConfigurationLoaded;
        }

        // app shelf event
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onPlaySoundEvent -= appShelfOnPlaySound;
            PsdkEventSystem.Instance.onStartAnimationEndedEvent -= appShelfOnStartAnimationEnded;
        }
            // Rewarded Ads
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onRewardedAdWillShowEvent -= adWillShow;
            PsdkEventSystem.Instance.onRewardedAdDidClosedWithResultEvent -= adDidClose;
            PsdkEventSystem.Instance.onRewardedAdIsNotReadyEvent -= adIsNotReady;
            PsdkEventSystem.Instance.onRewardedAdIsReadyEvent -= adIsReady;
        }
        
            // psdk configuration
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onConfigurationReady -= OnSplashConfigurationLoaded;
            PsdkEventSystem.Instance.onPsdkReady -= OnPsdkReady;
            PsdkEventSystem.Instance.onResumeEvent -= onPsdkResume;
        }
        //YouTube
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onYouTubeLoad -= youTubeOnLoad;
            PsdkEventSystem.Instance.onYouTubeError -= youTubeOnError;
            PsdkEventSystem.Instance.onYouTubeClose -= youTubeOnClose;
            PsdkEventSystem.Instance.onYouTubeImageDownload -= youTubeOnImageDownload;
        }
        //Banners
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onBannerConfigurationUpdateEvent -= onBannerConfigurationUpdateEvent;
            PsdkEventSystem.Instance.onBannerFailedEvent -= onBannerFailedEvent;
            PsdkEventSystem.Instance.onBannerShownEvent -= onBannerShownEvent;
            PsdkEventSystem.Instance.onBannerHiddenEvent -= onBannerHiddenEvent;
        }


        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onBannerCloseEvent -= onBannerCloseEvent;
            PsdkEventSystem.Instance.onBannerWillDisplayEvent -= onBannerWillDisplayEvent;
        }

        //Splash Screen
        if (PsdkEventSystem.Instance != null)
        {
            PsdkEventSystem.Instance.onSplashAdded -= OnSplashAdded;
            PsdkEventSystem.Instance.onSplashRemoved -= OnSplashRemoved;
        }
    }

    /// <summary>
    /// Logs only in development builds, while plain Debug.Log calls elsewhere always log.
    /// </summary>
    private void DebugLog(string msg)
    {
        if (Debug.isDebugBuild)
            Debug.Log(msg);
    }

    /// <summary>
    /// AppIsReady is sent on every resume; only a new-session resume leads to a session-start
    /// interstitial.
    /// </summary>
    private void onPsdkResume(AppLifeCycleResumeState resumeState)
    {
        DebugLog("psdk resumed with state: " + resumeState);
        _sm.AppIsReady();

        if (resumeState == AppLifeCycleResumeState.ALCRS_NEW_SESSION)
            NewSessionStarted();
    }

    /// <summary>
    /// Ads are checked here and again inside ShowSessionStartInterstitial.
    /// </summary>
    public void NewSessionStarted() {
        if (AdvertisementsEnabled)
        {
            ShowSessionStartInterstitial();
        }
  
}
    #region banners
    private void onBannerConfigurationUpdateEvent()
    {
        DebugLog("onBannerConfigurationUpdateEvent");
    }
    private void onBannerFailedEvent()
    {
        DebugLog("onBannerFailedEvent");
    }
    private void onBannerShownEvent()
    {
        DebugLog("onBannerShownEvent");
    }
    private void onBannerHiddenEvent()
    {
        DebugLog("onBannerHiddenEvent");
    }
    private void onBannerCloseEvent()
    {
        DebugLog("onBannerCloseEvent");
    }
    /// <summary>
    /// When a banner is about to display during play with a ready player, the pause dialog is
    /// opened unless it is already open.
    /// </summary>
    private void onBannerWillDisplayEvent()
    {
        if (App.m_Instance.Get<Prefabs>().IsAnyPlayerReady() && App.m_Instance.Get<Levels>().IsPlaying() && !App.m_Instance.Get<DialogPause>().IsOpened())
        {
            App.m_Instance.Get<DialogPause>().ShowDialog(true);
        }
        DebugLog("onBannerWillDisplayEvent");
    }
    #endregion

    #region rewarded_ads

    private void adIsReady()
    {
        _rewardedAdStatus = "Ready";
        DebugLog("DemoRewardedAds::adIsReady !");
    }

    private void adIsNotReady()
    {
        _rewardedAdStatus = "Not Ready";
        DebugLog("DemoRewardedAds::adIsNotReady !");
    }

    private void adWillShow()
    {
        _rewardedAdStatus = "Will Show";
        DebugLog("DemoRewardedAds::adWillShow !");
        StopAppMusic();
    }

    /// <summary>
    /// The reward helpers clear the status, and then it is set to "Closed", so after any close the
    /// status is "Closed" and _isRewarded holds the outcome. Music stopped by adWillShow is
    /// restored here.
    /// </summary>
    private void adDidClose(bool rewarded )
    {
        if( rewarded )
        {
            adShouldReward();
        }
        else
        {
            adShouldNotReward();
        }
        _rewardedAdStatus = "Closed";
        DebugLog("DemoRewardedAds::adDidClose !");
        ContinueAppMusic();
    }

    private void adShouldReward()
    {
        _isRewarded = "Rewarded";
        _rewardedAdStatus = string.Empty;
        DebugLog("DemoRewardedAds::adShouldReward !");
    }

    private void adShouldNotReward()
    {
        _isRewarded = "Not Rewarded";
        _rewardedAdStatus = string.Empty;
        DebugLog("DemoRewardedAds::adShouldNotReward !");
    }
    #endregion

    private void OnSplashConfigurationLoaded()
    {
        DebugLog("DemoAll::OnSplashConfigurationLoaded !");
    }

    /// <summary>
    /// Unsubscribes itself, so the ready event is handled only once per instance. Analytics stays
    /// null if the service is not configured, and the Log methods below then only report it.
    /// </summary>
    private void OnPsdkReady()
    {
        _psdkAlreadyStarted = true;
        DebugLog("psdkReady !");
        PsdkEventSystem.Instance.onPsdkReady -= OnPsdkReady;
        psdkReady = true;

        // Fetched directly from PSDKMgr. Until this runs, every analytics Log call only logs an
        // error.
        m_AnalyticsService = PSDKMgr.Instance.GetAnalyticsService();

        if (m_AnalyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
        }
    }
    #region music

    private void pauseGameMusic(bool pause)
    {
        if (pause)
        {
            StopAppMusic();
        }
        else
        {
            ContinueAppMusic();
        }
    }
    #endregion

    #region location_events

    /// <summary>
    /// Records the location and marks it wanted-ready. For sessionStart (any case), a pending
    /// request is honoured only within 2 seconds: requested at Time.time 10.0 and loaded at 11.5,
    /// it shows; loaded at 12.5, it is dropped. The pending flag clears either way.
    /// </summary>
    private void OnLocationLoaded(string location, long attributes)
    {
        if (!_loadedLocations.Contains(location))
        {
            _loadedLocations.Add(location);
        }
        if (_wantedLocation == location)
        {
            _locationReady = true;
        }

        if (location.ToLower() == "sessionstart")
        {
            Debug.Log("time session start loaded: " + DateTime.Now.ToString());
            if (m_ShowSessionStartOnReceived)
            {
                if (Time.time - m_TimeSessionStartRequested <= 2)
                    ShowSessionStartInterstitial();
            }
            m_ShowSessionStartOnReceived = false;
        }
        DebugLog("Location loaded " + location);
    }

    /// <summary>
    /// Forgets the location so that _loadedLocations lists only names whose last report was a load.
    /// </summary>
    private void OnLocationFailed(string location, string psdkError)
    {
        if (_loadedLocations.Contains(location))
        {
            _loadedLocations.Remove(location);
        }

        DebugLog("Location failed  " + location + ", error:" + psdkError);
    }

    private IEnumerator OnLocationFailedInterstitial(String location)
    {
        yield return new WaitForSeconds(2f);
    }

    private void OnShown(string location, long attributes)
    {
        DebugLog("Location shown " + location);
    }

    /// <summary>
    /// Music is restored before the callbacks run, so code continuing after the ad starts with
    /// audio back on.
    /// </summary>
    private void OnClosed(string location, long attributes)
    {
        ContinueAppMusic();
        DoAfterLocationFinish(location);
        DebugLog("Location closed " + location);
    }

    /// <summary>
    /// Returns early when no callback is pending, which also skips the camera restore. The switch
    /// matches "moreApps" exactly, and every other location (interstitial, sceneTransitions,
    /// sessionStart) fires the interstitial callback. For example, sessionStart closing after
    /// ShowLocation stored the empty action runs it, then passes true to ShrinkCameras.
    /// </summary>
    private void DoAfterLocationFinish(string location)
    {
        if (m_DoAfterMoreApps == null && m_DoAfterInterstitial == null)
        {
            return;
        }
        switch (location)
        {
            case "moreApps":
                if (m_DoAfterMoreApps != null)
                {
                    m_DoAfterMoreApps();
                    m_DoAfterMoreApps = null;
                }
                break;
            default:
                if (m_DoAfterInterstitial != null)
                {
                    m_DoAfterInterstitial();
                    m_DoAfterInterstitial = null;
                }
                break;
        }
        if (m_IsBannerEnabled && App.m_Instance)
        {
            if ((location.ToLower() == "moreapps") || (location.ToLower() == "sessionstart"))
            {
                if (PlayerPrefs.GetInt("AdvertisementsEnabled", 1) == 1)
                {
                    App.m_Instance.Get<Prefabs>().ShrinkCameras(true, true);
                }
            }
        }
    }

    #endregion

    private void OnConfigurationLoaded()
    {
        DebugLog("location configuration loaded ");
    }

    #region you_tube

    private void youTubeOnLoad()
    {
        DebugLog("YouTube : OnLoad ");
    }

    private void youTubeOnError()
    {
        DebugLog("YouTube : OnError ");
    }

    private void youTubeOnClose()
    {
        DebugLog("YouTube : OnClose ");
    }

    private void youTubeOnImageDownload(string srcPath, string dstPath, bool success)
    {
        DebugLog("YouTube : OnImageDownload srcPath:" + srcPath + ", dstPath:" + dstPath + ",success:" + success);
    }
    #endregion
    #region app_shelf

    /// <summary>
    /// PlayClipAtPoint plays the clip once from a temporary audio source at the world origin.
    /// </summary>
    private void appShelfOnPlaySound(AudioClip clip) {
        DebugLog("appShelfOnPlaySound");
        AudioSource.PlayClipAtPoint(clip, Vector3.zero);
    }

    private void appShelfOnStartAnimationEnded() {
        DebugLog("appShelfOnStartAnimationEnded");
    }

    #endregion

    #region Splash Screen

    private void OnSplashAdded()
    {
        DebugLog("OnSplashAdded");
    }

    private void OnSplashRemoved()
    {
        DebugLog("OnSplashRemoved");
    }
    #endregion

    #region analytics

    /// <summary>
    /// Sends a single-pair parameter dictionary, so param must not be null. Without analytics, it
    /// only logs an error.
    /// </summary>
    public void LogNonTimedEvent(string eventName, string param, string value)
    {
        if (m_AnalyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        m_AnalyticsService.LogEvent(eventName, new Dictionary<string, string> { { param, value } });
        if (m_LogAnalyticEvents) Debug.Log("LogNonTimedEvent " + eventName + " " + param + " " + value);
    }

    /// <summary>
    /// Starts a timed event with no parameters; param and value appear only in the optional console
    /// echo.
    /// </summary>
    public void LogTimedEventStart(string eventName, string param, string value)
    {
        if (m_AnalyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        m_AnalyticsService.LogEvent(eventName, null, true);
        if (m_LogAnalyticEvents) Debug.Log("LogTimedEventStart " + eventName + " " + param + " " + value);
    }

    /// <summary>
    /// Ends the timed event with a single-pair dictionary built from param and value.
    /// </summary>
    public void LogTimedEventEnd(string eventName, string param, string value)
    {
        if (m_AnalyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        m_AnalyticsService.EndLogEvent(eventName, new Dictionary<string, string> { { param, value } });
        if (m_LogAnalyticEvents) Debug.Log("LogTimedEventEnd " + eventName + " " + param + " " + value);
    }

    /// <summary>
    /// The console echo joins the pairs as "key=value;key=value", for example "level=3;stars=2".
    /// </summary>
    public void LogTimedEventEnd(string eventName, Dictionary<string, string> parameters)
    {
        if (m_AnalyticsService == null)
        {
            Debug.LogError("PSDK Analytics was not initialized, please check psdk json configuration !");
            return;
        }
        m_AnalyticsService.EndLogEvent(eventName, parameters);
        if (m_LogAnalyticEvents) Debug.Log("LogTimedEventEnd " + eventName + " " + String.Join(";", parameters.Select(x => x.Key + "=" + x.Value).ToArray()));
    }

    #endregion

    #region Crash

    /// <summary>
    /// A missing crash tool is reported as a warning here, but ClearAllBreradCrumbs reports the
    /// same case as an error.
    /// </summary>
    public void AddBreadCrumb(string message)
    {
        IPsdkCrashTool service = PSDKMgr.Instance.GetCrashMonitoringToolService();
        if (service == null)
        {
            Debug.LogWarning("CrashMonitoringToolService not enabled");
            return;
        }
        service.AddBreadCrumb(message);
    }

    public void ClearAllBreradCrumbs()
    {
        IPsdkCrashTool service = PSDKMgr.Instance.GetCrashMonitoringToolService();
        if (service == null)
        {
            Debug.LogError("CrashMonitoringToolService not enabled");
            return;
        }
        service.ClearAllBreradCrumbs();
    }

    #endregion

    #endregion
}
