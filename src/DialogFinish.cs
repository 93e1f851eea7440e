/*
 * Runs the level-complete dialog: it turns the collected coin percentage into zero to three stars,
 * animates stars, progress bar, score counters and flying coins, saves a coin record and unlocks
 * the next level, and offers a rewarded video that doubles the level's coins. ShowDialog first
 * hands off to the surprise box dialog while boxes are collected and reopens itself from that
 * dialog's exit delegate. m_PlayDialogSounds is set on open and cleared by every navigation
 * action, so the delayed coroutine sounds stop once the player leaves. Menu and Next go through
 * TryCallNavigationTutorial, which may send the player to the menu with a navigation order
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;

public class DialogFinish : DialogComponentBase
{
	#region member
	/// <summary>
	/// Set once a rewarded video has finished successfully; DoubleScore checks it so the coins can
	/// be doubled only once per opening.
	/// </summary>
	bool m_Doubled;
	/// <summary>
	/// Zero-based index of the finished level, copied in UpdateFinishInfo and used later by Next,
	/// Replay and the tutorial checks.
	/// </summary>
	int m_LevelNum;
	
	Image m_Progress;
	Text m_Score;
	Text m_TotalCoins;
	Text m_CoinScore;
	GameObject m_FlyingCoinsParticles;
	GameObject m_DoubleScoreParticles;
	
	GameObject[] m_Stars = new GameObject[3];
	GameObject m_RecordRibbon;
	GameObject m_DoubleScore;

	/// <summary>
	/// Guards the delayed sounds in ShowNewRecord and AnimateFlyingCoins, which would otherwise
	/// play after navigating away.
	/// </summary>
	bool m_PlayDialogSounds = false;
	#endregion 
	#region implementation 
	public override void Init()
	{
		FindDialog("Finish", "DIALOGS/");
		FindElements();
	}
	
	public override void Reset()
	{
		m_Doubled = false;
		for(int index = 0; index < 3; index++)
		{
			m_Stars[index].SetActive(false);
			m_Stars[index].GetComponent<Image>().color = Color.white;
		}
		
		m_Progress.fillAmount = 0.0f;
		m_DoubleScore.SetActive(true);
		m_DoubleScoreParticles.SetActive(false);
		m_RecordRibbon.SetActive(false);
	}
	
	public override void ShowDialog (bool value)
	{
		// This runs on every call, including closing and the surprise box detour, so the double
		// button follows the current ad readiness.
		m_DoubleScore.SetActive(PSDKWrapper.Instance.IsRewardedAdReady());

		// While boxes are collected, the surprise box dialog opens first and its exit delegate
		// calls ShowDialog(true) again, which repeats this check.
		if (Get<DialogSurprizeBox>().GetCollectedBoxCount() > 0)
		{
			Get<DialogSurprizeBox>().ShowDialog(true);
			Get<DialogSurprizeBox>().SetExitDelegate(() =>
			                                         {
				ShowDialog(true);
			});
		}
		else
		{
			if (value)
			{
				m_PlayDialogSounds = true;
				// The label is set to the old total before ChangeCoins, because AnimateFlyingCoins
				// parses it as the tween start and counts up to the new total.
				m_TotalCoins.text = Defaults.GetCoinCount().ToString ();
				Get<Defaults>().ChangeCoins (Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount ());
				UpdateFinishInfo();
			}
			Get<LetterCollecting>().DeactivateLetters();
			base.ShowDialog (value);
			if(LevelTutorial.IsTutorialEnabled())
			{
				LevelTutorial.SetTutorialFinishedForLvl(m_LevelNum);
			}
		}
	}
	
	void UpdateFinishInfo(bool failed = false)
	{
		int level = Get<LevelGeneration>().GetLevelIndex();
		int coinCount = Get<HUD>().GetCollectedCoinCount();
		float coinInPercent = Get<HUD>().GetCoinPercent();
		m_LevelNum = level;

		int starCount = 0;
		// Configure the star count that we get in this level
		if ((coinInPercent * 100) >= Get<LevelGeneration>().GetLevel().Get1StarPercent())
		{
			starCount = 1;
		}
		
		if ((coinInPercent * 100) >= Get<LevelGeneration>().GetLevel().Get2StarPercent())
		{
			starCount = 2;
		}
		
		if ((coinInPercent * 100) >= Get<LevelGeneration>().GetLevel().Get3StarPercent())
		{
			starCount = 3;
		}

		// With failed set, the result is forced to zero stars and the completion event is not
		// logged.
		if (failed)
		{
			starCount = 0;
		}
		else
		{
			PSDKWrapper.Instance.LogNonTimedEvent("Level_Completed_" + Get<LevelGeneration>().GetLevelName(false), "Stars", starCount.ToString());
		}

		// The daily task trigger runs even for zero stars.
		Get<DialogDailyTasks>().Trigger(TaskAction.EarnStar, starCount);

		Get<Sounds>().PlayMusic(MusicClips.FinishMusic, 1.5f);
        // The menu music is given the finish clip's length plus the same 1.5 used for the finish
        // music.
        float length = App.m_Instance.Get<Sounds>().GetClipMusic(MusicClips.FinishMusic).length;
        Get<Sounds>().PlayMusic(MusicClips.MenuMusic, length+1.5f);
		
		AnimateStars(starCount);
		AnimateProgressBar(starCount);
		StartCoroutine(AnimateFlyingCoins(coinCount));
		m_Score.GetComponent<TweenTextNumber>().to = coinCount;
		m_Score.GetComponent<TweenTextNumber>().Reset();
		m_Score.GetComponent<TweenTextNumber>().enabled = true;
		m_CoinScore.GetComponent<TweenTextNumber>().to = coinCount;
		m_CoinScore.GetComponent<TweenTextNumber>().Reset();
		m_CoinScore.GetComponent<TweenTextNumber>().enabled = true;
		LevelsStateData data = Defaults.GetLevelData (level);
		// A record needs strictly more coins than the saved value; the ribbon then waits for the
		// score tween's onFinished.
		bool newRecord = data.currenciesEarned.value < coinCount;
		Debug.Log("RECORD DATA" + data.currenciesEarned.value + " " + coinCount);
		if (newRecord)
		{
			m_Score.GetComponent<TweenTextNumber>().onFinished = () =>
			{
				StartCoroutine(ShowNewRecord());
			};
		}
		else
		{
			m_RecordRibbon.SetActive(false);
			m_Score.GetComponent<TweenTextNumber>().onFinished = null;
		}
		// Level data, stars included, is saved only together with a coin record, so equal or fewer
		// coins leave the stored stars unchanged.
		if (coinCount > data.currenciesEarned.value)
		{
			Get<Defaults>().ChangeLevelData (level , starCount, coinCount, 
			                                                 0, MatchStatus.Won);
		}
		
		// The next level is unlocked only while it is still Locked, so an already Ready or Won
		// level keeps its saved data.
		if (level < Constants.m_LevelCount && Defaults.GetLevelData(level + 1).status == (int)MatchStatus.Locked)
		{
			Get<Defaults>().ChangeLevelData(level + 1, 0, 0, 
			                                                 0, MatchStatus.Ready);
		}
	}
	
	IEnumerator ShowNewRecord()
	{
		m_RecordRibbon.SetActive (true);
		yield return new WaitForSeconds(1.0f);
		// The sound is skipped if the player navigated away during the one-second wait.
		if (m_PlayDialogSounds)
		{
			Get<Sounds>().PlaySound (SoundClips.DailyRewardClaim);
		}
	}
	
	void AnimateStars(int count)
	{
		for (int index = 0; index < 3; index++)
		{
			// Only the highest earned star plays a sound. This relies on FinishStar1..FinishStar3 being
			// consecutive SoundClips values.
			if (count - 1 == index)
			{
				// With count 2, only index 1 matches, so FinishStar2 plays; stars 0 and 1 are
				// white and star 2 is drawn at 0.2 alpha. A count of 0 plays no sound and fades
				// all three.
				Get<Sounds>().PlaySound ((SoundClips)((int)(SoundClips.FinishStar1) + index), 0.5f);
			}
			m_Stars[index].SetActive(true);
			m_Stars[index].GetComponent<Image>().color = (count > index)?Color.white :new Color (1.0f, 1.0f, 1.0f, 0.2f);
		}
	}
	
	void AnimateProgressBar(int count)
	{
		// Any count outside 1 to 3, including 0, leaves the target at 0 so the bar stays empty.
		float to = 0.0f;
		switch (count)
		{
			case 1:
				to = 0.18f;
				break;
			case 2:
				to = 0.50f;
				break;
			case 3:
				to = 1.00f;
				break;
		}
		TweenFillAmount twn = TweenFillAmount.Begin(m_Progress.gameObject, 0.7f, 0.0f, to, 0.5f);
		twn.method = UITweener.Method.EaseOut;
	}
	
	IEnumerator AnimateFlyingCoins(int coinCount)
	{
		TweenPosition tap = m_FlyingCoinsParticles.GetComponent<TweenPosition>();
		// Both tween endpoints get the same -200 z offset, so the particles move only across the
		// screen plane.
		tap.from = m_Dialog.transform.Find ("CountEffectStart").position + new Vector3(0.0f, 0.0f, -200.0f);
		tap.to = m_TotalCoins.transform.position + new Vector3(0.0f, 0.0f, -200.0f);
		m_FlyingCoinsParticles.SetActive(true);
		TweenTextNumber ttm = m_TotalCoins.GetComponent<TweenTextNumber>();
		// The start value is read back from the label written in ShowDialog before the coins were
		// added.
		ttm.from = int.Parse(m_TotalCoins.GetComponent<Text>().text);
		ttm.to = Defaults.GetCoinCount();
		ttm.Reset();
		ttm.enabled = true;

		yield return new WaitForSeconds(2.7f);
		if (!m_PlayDialogSounds) yield break;
		Get<Sounds>().PlaySound(SoundClips.DoubleCoinSound);

		yield return new WaitForSeconds(1.5f);
		if (!m_PlayDialogSounds) yield break;
		Get<Sounds>().PlaySound(SoundClips.DoubleCoinCollectPowerup);
		Debug.Log("ttm.delay + 1: " + (ttm.delay + 1.0f));

		// The first two waits total 4.2 seconds, so this wait makes the third sound fire about
		// ttm.delay + 1 seconds after the coroutine started, when that is later than 4.2.
		yield return new WaitForSeconds(ttm.delay + 1.0f - 4.2f);
		if (!m_PlayDialogSounds) yield break;
		Get<Sounds>().PlaySound(SoundClips.CoinsBarRising);
	}

	public void TryHideOrShowButtonsInTutorial(GameObject btnMenu = null, GameObject btnReplay = null)
	{
		if (!btnMenu)
		{
			btnMenu = m_Dialog.transform.Find ("Menu").gameObject;
		}
		if (!btnReplay)
		{
			btnReplay = m_Dialog.transform.Find ("Replay").gameObject;
		}

		int level = Get<LevelGeneration>().GetLevelIndex();
		// Menu and Replay are hidden only on level index 0 with its tutorial enabled.
		if(LevelTutorial.IsTutorialEnabled(level) && level==0)
		{
			btnMenu.SetActive(false);
			btnReplay.SetActive(false);
		}
		else
		{
			btnMenu.SetActive(true);
			btnReplay.SetActive(true);
		}
	}

	void TryCallNavigationTutorial(Action doIfNotTutorial)
	{
		if (!App.m_NavigationTutorialEnabled)
		{
			Get<Defaults>().m_CurrentNavigationTutorialMode = Defaults.NavigationOrder.Nothing;
			doIfNotTutorial();
			return;
		}

		string[] levelsForTutorial = PSDKWrapper.GetGameLevelData("GoToMapAfterLevel");
		// Tutorial levels are listed as one-based number strings, so finishing index 4 is matched
		// against "5".
		bool needTutorial = System.Array.Exists(levelsForTutorial, t => t == (m_LevelNum + 1).ToString());
		bool makeEffectOnAppearingRabbitHole = Get<HUD>().m_NowMakeEffectsOnAppearingRabbitHole;
		if (needTutorial || makeEffectOnAppearingRabbitHole)
		{
			// The rabbit hole effect takes precedence; otherwise the menu is forced only when at
			// least one notification is pending.
			if (makeEffectOnAppearingRabbitHole)
			{
				GoToMenu(Defaults.NavigationOrder.RabbitHole);
				return;
			}
			else
			{
				bool hasNotification = false;
				hasNotification = hasNotification || Get<Notifications>().IsNewCharacterAvailable();
				hasNotification = hasNotification || Get<Notifications>().IsNewCollectionAvailable();
				hasNotification = hasNotification || Get<Notifications>().IsNewDailyTaskRewardAvailable();
				hasNotification = hasNotification || Get<Notifications>().IsNewPowerUpAvailable();
				if (hasNotification)
				{
					GoToMenu(Defaults.NavigationOrder.PowerUps);
					return;
				}
			}
		}

		// Reached when no redirect applies; the navigation mode is reset before running the
		// caller's action.
		Get<Defaults>().m_CurrentNavigationTutorialMode = Defaults.NavigationOrder.Nothing;
		doIfNotTutorial();
	}

	void FindElements()
	{
		Button menuBtn = m_Dialog.transform.Find ("Menu").GetComponent<Button>();
		menuBtn.onClick.RemoveAllListeners();
		menuBtn.onClick.AddListener(() =>
		                            {
			                        	TryCallNavigationTutorial(()=>{ GoToMenu(); });
		                            }
		);
		
		Button nextBtn = m_Dialog.transform.Find ("Next").GetComponent<Button>(); 
		nextBtn.onClick.RemoveAllListeners();
		nextBtn.onClick.AddListener(() =>
		                            {
			                        	// Past 99 the Next button goes to the menu; LoadLevel also
			                        	// falls back to the menu for any level at or beyond the
			                        	// level count.
			                        	if (m_LevelNum + 1 <= 99)
			                        		TryCallNavigationTutorial(()=>{ LoadLevel(m_LevelNum + 1);});
			                        	else
			                        		TryCallNavigationTutorial(()=>{ GoToMenu();});
		                            }
		);
		
		Button replayBtn = m_Dialog.transform.Find ("Replay").GetComponent<Button>(); 
		replayBtn.onClick.RemoveAllListeners();
		replayBtn.onClick.AddListener(() =>
		                            {
			                        	ReplayLevel ();
		                            }
		);
		
		m_DoubleScore = m_Dialog.transform.Find ("Progress/DoubleScore").gameObject;
		Button doubleBtn = m_DoubleScore.GetComponent<Button>(); 
		doubleBtn.onClick.RemoveAllListeners();
		doubleBtn.onClick.AddListener(() =>
		                            {
			                        DoubleScore();
		                            }
		);
		
		m_Stars[0] = m_Dialog.transform.Find ("Star1/Active").gameObject;
		m_Stars[1] = m_Dialog.transform.Find ("Star2/Active").gameObject;
		m_Stars[2] = m_Dialog.transform.Find ("Star3/Active").gameObject;
		m_RecordRibbon = m_Dialog.transform.Find ("Record").gameObject;
		m_Score = m_Dialog.transform.Find ("Score").GetComponent<Text>();
		m_CoinScore = m_Dialog.transform.Find ("Progress/CoinScore").GetComponent<Text>();
		m_TotalCoins = m_Dialog.transform.Find ("TotalScore/Score").GetComponent<Text>();
		m_Progress = m_Dialog.transform.Find ("Progress/Progressbar").GetComponent<Image>();
		m_DoubleScoreParticles = m_CoinScore.transform.Find("DoubleEffect").gameObject;
		m_FlyingCoinsParticles = m_Dialog.transform.Find("CountEffect").gameObject;
	}
	
	void EndOfRV(bool value)
	{
		PSDKWrapper.Instance.AddBreadCrumb("DialogLevelFinish -> RV_Finished:"+value);
		// A false result only clears the breadcrumbs and leaves the double button shown.
		if (value)
		{
			m_Doubled = true;
			int coins = Get<HUD>().GetCollectedCoinCount();
			// The level's coins are added to the total a second time, and the coin score tweens
			// from coins to twice that, e.g. 40 to 80.
			Get<Defaults>().ChangeCoins (coins);
			TweenTextNumber ttn = m_CoinScore.GetComponent<TweenTextNumber>();
			ttn.from = coins;
			ttn.to = coins * 2;
			ttn.Reset();
			ttn.enabled = true;
			m_TotalCoins.text = Defaults.GetCoinCount().ToString ();
			m_DoubleScore.SetActive(false);
			m_DoubleScoreParticles.SetActive(true);
		}
		PSDKWrapper.Instance.ClearAllBreradCrumbs();
	}
	
	void WatchRV()
	{
		PSDKWrapper.Instance.AddBreadCrumb("DialogLevelFinish -> WatchRV");
		// The analytics events are logged only when TryShowRV returns true.
		if (PSDKWrapper.TryShowRV(EndOfRV))
		{
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Scene", "Double_the_Prize", Get<LevelGeneration>().GetLevelName(false)); 
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Highest_Level", "Double_the_Prize", (Levels.GetMaxUnlockedLevel()+1).ToString()); 
			PSDKWrapper.Instance.AddBreadCrumb("DialogLevelFinish -> RV_Started");
		}
	}
	
	public void GoToMenu(Defaults.NavigationOrder andForceLoadNavigation = Defaults.NavigationOrder.Nothing)
	{
		m_PlayDialogSounds = false;
		Get<Sounds>().PlaySound(SoundClips.ButtonClose);
		Get<CameraFollow>().LockCameraPosition (true);	
		Get<CameraFollow>().LockCameraRotation (true);
		GUIFader fader = Get<GUIFader>();
		fader.SetFadeToBlack();
		fader.SetFadeEndDelegate(() =>
		{
			// The stored value is the one-based level number.
			PlayerPrefs.SetInt("LastPlayed", Get<LevelGeneration>().GetLevelIndex() + 1);

			PSDKWrapper.TryShowInterstitialAndLoadLevel(()=>
			{
				m_App.LoadMenu(andForceLoadNavigation);
			});
		});
	}
	
	public void LoadLevel(int level)
	{
		m_PlayDialogSounds = false;
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		if (level >= Constants.m_LevelCount)
		{
			GoToMenu();
			return;
		}
		Get<GUIFader>().SetFadeToBlack();
		// The next level is not loaded here: the HUD controls are disabled, this dialog is closed,
		// and the world map is opened for that level.
		Get<GUIFader>().SetFadeEndDelegate(() =>
		{
			Get<HUD>().EnablePowerUpAction(false);
			Get<HUD>().EnableJump(false);
			Get<HUD>().EnableProgress(false);
			Get<HUD>().EnableSkipIntro(false);
			Get<HUD>().EnablePause(false);
			ShowDialog(false);
			Get<DialogWorldSelection>().OpenMapForNextLevel(level);
		});
	}
	
	public void ReplayLevel()
	{
		m_PlayDialogSounds = false;
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		Get<GUIFader>().SetFadeToBlack();
		Get<GUIFader>().SetFadeEndDelegate(() =>
		{
			Debug.Log("Interstitial in Finish:ReplayLevel");
			PSDKWrapper.TryShowInterstitialAndLoadLevel(()=>
			                                            {
				                        	            // m_LevelNum is captured when the lambda runs, so it
				                        	            // holds the index set by the last UpdateFinishInfo.
				                        	            m_App.LoadLevel(m_LevelNum);
			});
		});
	}
	
	public void DoubleScore ()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		if (!m_Doubled)
		{
			WatchRV();
		}
	}
	#endregion
}
