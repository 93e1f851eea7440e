/*
 * Keeps a lives counter that refills over time and drives the lives dialog. Init loads the count,
 * maximum, cooldown and start time from Defaults. Every frame, Update redraws the open dialog and
 * grants one life per full cooldown elapsed since m_LastTimeStamp, carrying leftover time forward.
 * The dialog offers two refills: paying gems for all lives, or watching a rewarded ad for one.
 * AddHealth clamps the count and writes it back to Defaults.
 */
using System;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.UI;

public class DialogLives : DialogSideTransitionComponentBase
{
    #region Members

    private     Text            m_HealthLeft;
    private     Text            m_TimeLeft;

    public      int             m_CurrentHealth;
    private     int             m_MaxHealth;
    private     int             m_RecoveryPrice;

    /// <summary>
    /// Time passed since m_LastTimeStamp, minus any cooldowns already granted. It is recomputed
    /// every frame.
    /// </summary>
    public      TimeSpan        m_CurrentDifference;
    public      TimeSpan        m_CooldownTime;
    /// <summary>
    /// Start of the cooldown in progress; UpdateTimeStamp resets it to now.
    /// </summary>
    public      DateTime        m_LastTimeStamp;

    
    #endregion


    #region Unity Methods
    public override void        Init()
    {
        FindDialog("Lives", "DIALOGS/");
        InitDefaultValues();
        FindUIElements();
        base.Init();
    }
    #endregion

    #region Own Methods
    public override void        ShowDialog( bool value )
    {
        if ( value == true )
        {
             // The free-restore button is re-evaluated on each opening, since ad readiness can
             // change between openings.
             SetDialogForRVEnabled();
           TransitionWindow(value, true, true);
        }
        else
        {
            base.ShowDialog(false);
        }
    }

    public void ShowDialog(bool value, bool closeOthers = true)
    {
        if (value == true)
        {
            SetDialogForRVEnabled();
            // This overload also calls SimpleShowDialog(true) before the transition and passes
            // closeOthers through to TransitionWindow.
            SimpleShowDialog(true);
            TransitionWindow(true, closeOthers, true);
        }
        else
        {
            base.ShowDialog(false);
        }
    }

    public void                 AddHealth( int count )
    {
        m_CurrentHealth += count;
        // The result stays within 0..max: with max 5, adding 5 to 4 gives 9, which clamps to 5,
        // and negative counts stop at 0.
        m_CurrentHealth = Mathf.Clamp( m_CurrentHealth, 0, m_MaxHealth );
        Get<Defaults>().SetCurrentHealth(m_CurrentHealth);
    }

    public void                 UpdateTimeStamp()
    {
        m_LastTimeStamp = System.DateTime.Now;
    }

    public bool                 CanPlay()
    {
        return m_CurrentHealth > 0;
    }

    public bool                 IsFullHealth()
    {
        return m_CurrentHealth == m_MaxHealth;
    }

    public int                  GetCurrentHealth()
    {
        return m_CurrentHealth;
    }

    public string               GetTimeleft()
    {
        // With a 10-minute cooldown and 3 min 25 s passed, time is 6:35 and the label reads
        // "06:35".
        TimeSpan time = m_CooldownTime.Subtract(m_CurrentDifference);
        
        if (IsFullHealth() == true)
        {
            return "FULL";
        }

        return time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
    }

    /// <summary>
    /// Seconds left for the current life plus a full cooldown for each further missing life. With
    /// max 5, health 2, cooldown 600 s and 200 s passed, the result is 400 + 2*600 = 1600. At full
    /// health it is 0.
    /// </summary>
    public int                  GetTimeleftToRecoverAllLives()
    {
        if (IsFullHealth() == true)
        {
            return 0;
        }

        int timeleft = 0;
        TimeSpan time = m_CooldownTime.Subtract(m_CurrentDifference);
        timeleft = (int)time.TotalSeconds;

        // Missing lives beyond the one currently counting down. Each needs a full cooldown.
        int left = m_MaxHealth - GetCurrentHealth() - 1;
        if (left > 0)
            timeleft += left * (int)m_CooldownTime.TotalSeconds;

        return timeleft;
    }

    #endregion


    #region Private Methods

    private void                Update()
    {
        ProcessLabels();
        ProcessHealthCount();
    }

    private void                ProcessHealthCount()
    {
        bool wasChanged = false;

        // Example: with a 10-minute cooldown, 25 minutes passed and health 2 of 5, count is 2, so
        // health becomes 4. The difference drops to 5 minutes, and the timestamp is set to now
        // minus 5 minutes, so the next life comes 5 minutes later. At full health nothing is
        // granted.
        m_CurrentDifference = System.DateTime.Now.Subtract(m_LastTimeStamp);
        if (m_CurrentDifference.TotalMinutes >= m_CooldownTime.TotalMinutes
            && m_CurrentHealth != m_MaxHealth)
        {
            int count = (int)(m_CurrentDifference.TotalMinutes / m_CooldownTime.TotalMinutes);
            AddHealth(count);
            
            for (int i = 0; i < count; ++i )
            {
                m_CurrentDifference = m_CurrentDifference.Subtract(m_CooldownTime);
            }

            Debug.Log("after" + m_CurrentDifference);

            wasChanged = true;
        }

        if ( wasChanged == true )
        {
            // Backdating the timestamp by the leftover keeps partial progress toward the next
            // life.
            m_LastTimeStamp = System.DateTime.Now.Subtract(m_CurrentDifference);
            // During a level only the count and timestamp change; the particle and sound are
            // skipped.
            if ( Get<Levels>().IsPlaying() == true ) 
                return;

            GameObject particle = Get<HUD>().GetHealthPanel().transform.Find("Particle").gameObject;
            particle.SetActive(true);
            // The health panel's particle is shown and then switched off after one second.
            StartCoroutine(Get<Prefabs>().DeactivateAfterTime(particle, 1.0f));

            Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
        }
    }

    private void ProcessLabels()
    {
        // Labels are only written while the dialog is open.
        if (IsOpened())
        {
            m_HealthLeft.text           = m_CurrentHealth.ToString();
            m_TimeLeft.text             = GetTimeleft();
        }
    }

    private void FindUIElements()
    {
        m_HealthLeft = m_Dialog.transform.Find("CurrentHealthCount").GetComponent<Text>();
        m_TimeLeft = m_Dialog.transform.Find("Timeleft").GetComponent<Text>();

        Button b = m_Dialog.transform.Find("ButtonRestoreAll").GetComponent<Button>();
        // Clearing listeners first keeps repeated Init calls from stacking duplicate handlers on
        // either button.
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(RestoreAllLives);

        b = m_Dialog.transform.Find("ButtonRestoreFree").GetComponent<Button>();
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(RestoreForFree);
    }

    private void InitDefaultValues()
    {
        m_CurrentHealth = Get<Defaults>().GetCurrentHealth();
        m_MaxHealth = Defaults.GetMaxHealthCount();
        // The stored cooldown value is read as minutes.
        m_CooldownTime = TimeSpan.FromMinutes(Defaults.GetCooldownTime());
        m_LastTimeStamp = Defaults.GetLastLevelFailedTime();
        m_RecoveryPrice = Defaults.GetRecoveryPrice();
    }

    #region Rv

    void EndOfRV(bool value)
    {
        // The breadcrumb records whether a level or the map was loaded.
        PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb("DialogNoMoreLives"
            + (App.m_Instance.m_LoadedLevel ? "Level" : "Map")
            + " -> RV_Finished:"
            + value);
        // Only a finished ad grants the life and closes the dialog. Breadcrumbs are cleared either
        // way.
        if ( value == true )
        {
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Lives1");
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel()+1).ToString());
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "RV");
            Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
            AddHealth(1);
            ShowDialog(false,true);
        }
        PsdkSingleton<PSDKWrapper>.Instance.ClearAllBreradCrumbs();
    }

    void WatchRV()
    {
        PsdkSingleton<PSDKWrapper>.Instance.AddBreadCrumb("DialogNoMoreLives"
               + (App.m_Instance.m_LoadedLevel ? "Level" : "Map")
               + " -> WatchRV");
        // EndOfRV is passed as the completion callback. The "started" events are logged only when
        // TryShowRV reports that an ad began.
        bool rvStarted = PSDKWrapper.TryShowRV(EndOfRV);
        if ( rvStarted == true)
        {
            PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Scene", "More_Life", Get<LevelGeneration>().GetLevelName( false ));
            PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Highest_Level", "More_Life", (Levels.GetMaxUnlockedLevel() + 1).ToString());
            PSDKWrapper.Instance.AddBreadCrumb("DialogNoMoreLives"
                + (App.m_Instance.m_LoadedLevel ? "Level" : "Map")
                + " -> RV_Started");
        }
    }

    void SetDialogForRVEnabled()
    {
        m_Dialog.transform.Find("ButtonRestoreFree").gameObject.SetActive(PSDKWrapper.Instance.IsRewardedAdReady());
    }

    #endregion Rv


    #region Gem
    void PayDiamonds()
    {
        Sounds sounds = Get<Sounds>();
        sounds.PlaySound(SoundClips.ButtonClick);

        int price = Defaults.GetContinuePrice();
        // A true result means the continue price was taken; otherwise the gem store opens with an
        // empty exit callback.
        if (Defaults.ChangeDiamonds(-price) == true)
        {
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "Lives1");
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
        }
        else
        {
            Get<DialogGemStore>().SetFastClosing();
            Get<DialogGemStore>().SetExitDelegate(() =>
            {
            });

            Get<DialogGemStore>().ShowDialog(true,true);
        }
    }
    private void RestoreAllLives()
    {
        Sounds sounds = Get<Sounds>();
        sounds.PlaySound(SoundClips.ButtonClick);

        // A false result means nothing was charged. The dialog then hides itself, opens the gem
        // store without closing others, and reopens itself without closing others when the store
        // exits.
        if (Defaults.ChangeDiamonds(-m_RecoveryPrice) == true)
        {
            Get<Sounds>().PlaySound(SoundClips.PlayerPickUp);
            // Adding the maximum always fills to full, because AddHealth clamps.
            AddHealth(m_MaxHealth);
            ShowDialog(false,true);
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "ItemPurchase", "LivesFull");
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "Level", (Levels.GetMaxUnlockedLevel() + 1).ToString());
            PSDKWrapper.Instance.LogNonTimedEvent("Game_Transaction", "PurchasedBy", "Gems");
        }
        else
        {
            SimpleShowDialog(false);
            Get<DialogGemStore>().SetFastClosing();
            Get<DialogGemStore>().SetExitDelegate(() =>
            {
                ShowDialog(true, false);
            });
            Get<DialogGemStore>().ShowDialog(true, false);
        }
    }
    #endregion

    private void RestoreForFree()
    {
        Get<Sounds>().PlaySound(SoundClips.ButtonClick);
        // The life is granted later, in EndOfRV, once the ad finishes.
        WatchRV();
    }

    #endregion
}
