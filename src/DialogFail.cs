/*
 * Runs the continue-or-quit dialog shown after the player fails. Opening is delayed 3 s; while
 * open and counting, Update runs a 5 s countdown shown on a fill image and calls EndPlaying when
 * it runs out. ApplyContinueButton shows either a rewarded-video button or a gem button, and the
 * gem price grows by the multiplier after each paid continue. ContinuePlaying puts the player back
 * into the run and adds to a revive count kept in PlayerPrefs. EndPlaying sends story levels to
 * the failed dialog and endless runs to the endless finish dialog. m_CanCount pauses the countdown
 * while an ad or the gem store is in front.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale.Plugins.PSDK;

public class DialogFail : DialogSideTransitionComponentBase
{
    private Image   m_CountdownTimer                = null;
    /// <summary>
    /// Seconds left on the countdown; each show resets it to the default.
    /// </summary>
    private float   m_FailTimer                     = 5f;
    private float   m_WaitForClickOnRvDefaultValue  = 5f;

    private GameObject m_RVContinueButton           = null;
    private GameObject m_DiamondContinueButton      = null;

    private GameObject m_LevelProgress              = null;
    private GameObject m_EndlessProgress            = null;

    /// <summary>
    /// False while an ad plays or the gem store is open, so the countdown cannot end the run in the
    /// background.
    /// </summary>
    private bool m_CanCount                         = false;

    // multuplies the gem price every gem re-play
    private int m_Multiplier                        = 1;

    public override void Init()
    {
        FindDialog          ( "Fail", "DIALOGS/" ); 
        FindButtons         ();
        m_CanCount              = true;
    }

    public override void Reset()
    {
        // A fresh level starts with the base gem price and zero revives.
        m_FailTimer             = m_WaitForClickOnRvDefaultValue;
        m_Multiplier            = 1;
        m_CanCount              = true;
        base.Reset();

        AddNumbOfRevivesInLevel(true);
    }
    // show fail dialog
    public void ShowDialog(bool value, bool fall)
    {
        m_FailTimer             = m_WaitForClickOnRvDefaultValue;

        // disable surprize box if player is in endless mode
        bool showSurprizeBox = !Get<Levels>().IsPlayingEndless() && Get<DialogSurprizeBox>().GetCollectedBoxCount() > 0;
        // The surprise-box warning shows only in story levels with at least one collected box.
        m_Dialog.transform.Find("SurprizeBox").gameObject.SetActive(showSurprizeBox);

        ShowDialog( value );

        if( value && fall  ) {
            // disable animator to prevent laggs
            Get<Prefabs>().DisablePlayerAnimators();
            ShowFailAnimation();
        }

        // trigger fall daily task
        Get<DialogDailyTasks>().Trigger( TaskAction.Fall );
    }

    public int GetNumbOfRevivesInLevel ()
    {
        return PlayerPrefs.GetInt( "NumbOfRevivesInLevel", 0 );
    }

    public void AddNumbOfRevivesInLevel (bool reset = false)
    {
        if ( reset ) 
        {
            PlayerPrefs.SetInt( "NumbOfRevivesInLevel", 0 );
        }
        else {
            // Read, add one, write back; "NumbOfRevivesInLevel" is the same key that
            // GetNumbOfRevivesInLevel reads.
            PlayerPrefs.SetInt( "NumbOfRevivesInLevel", 
                               PlayerPrefs.GetInt( "NumbOfRevivesInLevel", 0) + 1  );
        }
    }

    /// <summary>
    /// Opening waits 3 s in OpenWithDelay; the continue button and pause state are set right away
    /// either way.
    /// </summary>
    public override void ShowDialog ( bool value )
    {
        m_FailTimer             = m_WaitForClickOnRvDefaultValue;

        if (value) {
            StartCoroutine ( OpenWithDelay() );
        }
        else {
            Get<Sounds>().StopNarration(Narrations.Falling);
            base.ShowDialog(value);
        }       

        // Runs on close as well as on open, so the button choice, price, progress and box text are
        // recomputed each time.
        ApplyContinueButton();

        // disable pause button
        Get<HUD>().EnablePause(false);
    }

    // click on level is never back
    public void ShowDialog ()
    {
        // Used as the gem store's exit callback: it restarts the full countdown and counting, then
        // reopens with the transition and no 3 s delay.
        m_FailTimer             = m_WaitForClickOnRvDefaultValue;
        m_CanCount              = true;
        TransitionWindow(true,true,true);
    }
    
    private void ShowFailAnimation()
    {        
       GameObject failAnimation = Get<Prefabs>().m_FailObject;
       failAnimation.SetActive(true);

       Transform fallAnimation = failAnimation.transform.Find("fall");

       string characterId = Get<DialogCharacterSelection>().GetCurrentCharacterID();

       foreach(Transform child in fallAnimation)
       {
           // Among the children whose names contain "Character", only the one named exactly as the
           // current character ID stays active.
           if(child.name.Contains("Character") )
    	   {
    	   	child.gameObject.SetActive(child.name == characterId);
    	   }
    	   
       }
    }

    void Update()
    {
        if( m_DialogOpened && m_CanCount) { 
            m_FailTimer -= Time.deltaTime;
            // The fill shows the fraction of time left: 2.5 s of 5 s gives 0.5.
            m_CountdownTimer.fillAmount = m_FailTimer/m_WaitForClickOnRvDefaultValue;
            // At zero the run ends as if Exit had been pressed.
            if (m_FailTimer <= 0) {  
                EndPlaying();
            }
        }
    }

    private void FindButtons ()
    {
        m_EndlessProgress                   = m_Dialog.transform.Find("ProgressEndless").gameObject;
        m_LevelProgress                     = m_Dialog.transform.Find("ProgressLevel"). gameObject;
        m_RVContinueButton                  = m_Dialog.transform.Find("ContinuePlayingRV").gameObject;

        Button btn                          = m_RVContinueButton.GetComponent<Button>();
        btn.onClick.RemoveAllListeners      ();
        btn.onClick.AddListener             ( WatchRV );

        m_DiamondContinueButton             = m_Dialog.transform.Find("ContinuePlayingDiamond").gameObject;
        btn                                 = m_DiamondContinueButton.GetComponent<Button>();
        btn.onClick.RemoveAllListeners      ();
        btn.onClick.AddListener             ( PayDiamonds );

        btn                                 = m_Dialog.transform.Find("ContinueFree").GetComponent<Button>();
        btn.onClick.RemoveAllListeners      ();
        btn.onClick.AddListener             ( ContinuePlaying );

        btn                                 = m_Dialog.transform.Find("Exit").GetComponent<Button>();
        btn.onClick.RemoveAllListeners      ();
        btn.onClick.AddListener             ( EndPlaying );

        m_CountdownTimer = m_Dialog.transform.Find("Counter").GetComponent<Image>();
    }

    private void ApplyContinueButton()
    {
        string priority         = Defaults.GetContinuePriority();

        bool isRvReady          = false;
        if ( PsdkSingleton<PSDKWrapper>.Instance )
            isRvReady           = PsdkSingleton<PSDKWrapper>.Instance.IsRewardedAdReady();        

        int cost                = Defaults.GetContinuePrice() * m_Multiplier;
        bool enableRV;
        // With RV priority, the RV button shows only when an ad is ready. Otherwise gems win when
        // affordable, the ad is offered when they are not, and the gem button is the fallback.
        // Example: price 10, multiplier 2 gives cost 20; with 15 gems and an ad ready, the RV
        // button shows.
        if (priority == "RV") {       
            if(isRvReady) {
                enableRV        = true;
            }
            else {
                enableRV        = false;
            }
        }
        else {      // play for gems 
            if ( Defaults.GetDiamondCount() >= cost)
                enableRV = false;
            else if( isRvReady)
                enableRV = true;
            else
                enableRV        = false;
        }

        // Exactly one of the two continue buttons is active.
        m_RVContinueButton.SetActive            ( enableRV );
        m_DiamondContinueButton.SetActive       ( !enableRV );

        // The price text is only refreshed when the gem button is the one shown.
        if( !enableRV)
            ApplyContinueWithDiamonds();

        ApplyProgress();
        ApplySurprizeBoxCount();
    }

    private void ApplyContinueWithDiamonds()
    {
        m_DiamondContinueButton.transform.Find("Price").GetComponent<Text>().text = (Defaults.GetContinuePrice() * m_Multiplier).ToString();
    }

    private void ApplySurprizeBoxCount()
    {
        if ( Get<Levels>().IsPlayingEndless()  )
            return;
        
        int boxCount    = Get<DialogSurprizeBox>().GetCollectedBoxCount();

        // "box" only for exactly one; 0 or 3 gives "boxes".
        m_Dialog.transform.Find("SurprizeBox/Text").GetComponent<Text>().text =  "if you fail, you lose \n" + 
                                                                            boxCount + " surprise " + 
                                                                            (boxCount == 1? "box" : "boxes") + "...";
    }

    private void ApplyProgress()
    {
        m_LevelProgress.SetActive       ( !Get<Levels>().IsPlayingEndless() );
        m_EndlessProgress.gameObject.SetActive( Get<Levels>().IsPlayingEndless() );

        int childId                     = Get<Prefabs>().GetMainPlayerId();

        if ( Get<Levels>().IsPlayingEndless() )
        {
            m_EndlessProgress.transform.Find("Current").GetComponent<Text>().text = "current: " + 
                                                                                    Get<HUD>().GetVisableDistance(childId) + " m";
            m_EndlessProgress.transform.Find("Best").GetComponent<Text>().text    = "best: "    + 
                                                                                     Get<Defaults>().GetEndlessDistanceRecord() 
                                                                                     + " m";
        }
        else
        {
            // The fill width is the distance fraction times 494, clamped to 0..494, and the height
            // is 68: 0.5 gives 247.
            m_LevelProgress.transform.Find("Fill").GetComponent<RectTransform>().sizeDelta = 
                new Vector2( Mathf.Clamp( Get<HUD>().GetDistancePercent(childId) * 494.0f, 0, 494.0f ) , 68.0f );
        }        
    }

    private IEnumerator FadeInTimeScale()
    {
        float targetScale = Get<Levels>().IsPlayingEndless() ? Get<EndlessGeneration>().GetTimeScale() :
                                                            Get<LevelGeneration>().GetTimeScale();

        // Raises time scale by 0.1 every 0.1 s until it reaches the target. The last step clamps
        // any overshoot: a 0.95 target goes 0.9, then 1.0, clamped to 0.95.
        while (Time.timeScale < targetScale)
        {
            Time.timeScale += 0.1f;
            if (Time.timeScale > targetScale)
            {
                 Time.timeScale = targetScale;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void ContinuePlaying()
    {
        // Counting is re-armed before closing, so the next open counts down.
        m_CanCount          = true;
        ShowDialog          ( false );
        StartCoroutine      ( FadeInTimeScale() );
        Get<Prefabs>().MovePlayersToRestartPosition();
        Get<Prefabs>().RestartElements();
        Get<CameraFollow>().PositionToPlayer();
 
        Get<Prefabs>().m_FailObject.SetActive(false);
        
        Get<HUD>().EnablePause      ( true );
        Get<HUD>().EnableJump       ( true );

        Get<Sounds>().PlayNarration(Narrations.PlayOnUsed, Get<DialogCharacterSelection>().GetCurrentCharacterID(), 0.5f);

        // Each successful continue, by ad or by gems, adds one revive.
        AddNumbOfRevivesInLevel (false);
    }    

    /// <summary>
    /// value is true only when the ad was watched to the end; only then is the continue granted.
    /// Breadcrumbs are cleared and the countdown resumes either way.
    /// </summary>
    private void EndOfRV( bool value )
    {
        PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ( "DialogLevelPlayOn -> RV_Finished:" + value);
        m_CanCount                          = true;

        if( value ) {
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","ItemPurchase", "PlayOn" );
            // The level is logged as the highest unlocked level plus one.
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","Level", 
                (Levels.GetMaxUnlockedLevel()+1).ToString() );
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","PurchasedBy", "RV" );

            ContinuePlaying();
        }

        PsdkSingleton<PSDKWrapper>.Instance.ClearAllBreradCrumbs();
    }

    private void WatchRV()
    {
        PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ( "DialogLevelPlayOn -> WatchRV" );
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        // The countdown stops while the ad is up; EndOfRV turns it back on.
        m_CanCount                          = false;

        if (PSDKWrapper.TryShowRV ( EndOfRV))
        {
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "RV_watch_Scene","Play_on", 
                                                                  Get<LevelGeneration>().GetLevelName(false) );
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "RV_watch_Highest_Level","Play_on", 
                (Levels.GetMaxUnlockedLevel()+1).ToString() );
            PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb ( "DialogLevelPlayOn -> RV_Started" );
        }
        else
        {
            // If no ad could be shown, the countdown resumes and the buttons are recomputed,
            // which may swap to the gem button.
            m_CanCount                      = true;
            ApplyContinueButton();
        }
    }

    // pay for gem re-play
    private void PayDiamonds()
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);

        // Cost uses the same formula as the displayed price.
        int cost            = Defaults.GetContinuePrice() * m_Multiplier;

        // The continue only goes ahead when ChangeDiamonds reports the deduction succeeded.
        if ( Defaults.ChangeDiamonds ( -cost ) ) 
        {
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","ItemPurchase", "PlayOn" );
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","Level", 
                (Levels.GetMaxUnlockedLevel()+1).ToString() );
            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent ( "Game_Transaction","PurchasedBy", "Gems" );

            ContinuePlaying();
            // Raised after paying, so the next gem continue in this level costs more: a base price
            // of 10 gives 10, 20, 30.
            m_Multiplier++;
        }
        else {
            // Without enough gems, the countdown stops and the gem store opens; closing it reopens
            // this dialog through ShowDialog().
            m_CanCount = false;
            // open gem store web
            Get<DialogGemStore>().SetFastClosing();

            Get<DialogGemStore>().SetExitDelegate( delegate
            {
                ShowDialog();
            }); 

            Get<DialogGemStore>().ShowDialog(true, true);
        }
    }

    public void EndPlaying()
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClose);

        ShowDialog(false);
        Get<Sounds>().StopNarration(Narrations.Falling);

        

        // In story levels the failed dialog takes over; in endless mode a life is removed, the
        // run is logged as ended and the endless result screen opens.
        if ( !Get<Levels>().IsPlayingEndless() )
            Get<DialogFailed>().ShowDialog(true);
        else
        {
            // dont remove health only if player has full health
            if (Get<DialogLives>().IsFullHealth())
                Get<DialogLives>().UpdateTimeStamp();

            // One life is removed either way; when health was full, its timestamp is refreshed
            // first.
            Get<DialogLives>().AddHealth(-1);
            Get<Defaults>().SetLastLevelFailedTime();

            // Ends the level's timed duration event with the revive count and a "Completed"
            // marker.
            var props = new System.Collections.Generic.Dictionary<string, string>
            {
                { "Revives",    Get<DialogFail>().GetNumbOfRevivesInLevel().ToString() },             
                { "Level_end",  "Completed"}
            };

            PsdkSingleton<PSDKWrapper>.Instance.LogTimedEventEnd ( App.m_Instance.Get<LevelGeneration>().GetLevelName(true) + "_Duration", props );

            PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent( "Level_Completed_" + Get<LevelGeneration>().GetLevelName(false), 
                                                                "Boxes", Get<DialogSurprizeBox>().GetCollectedBoxCount().ToString() );
            Get<DialogFinishEndless>().ShowDialog(true);
        }
    }

    IEnumerator OpenWithDelay()
    {
        // A 3 s pause before the dialog slides in, counted in scaled time.
        yield return new WaitForSeconds(3.0f);
        TransitionWindow(true, true, true);
    }
}
