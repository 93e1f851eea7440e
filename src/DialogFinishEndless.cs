/*
 * Runs the end-of-run screen for the endless level. Opening it first defers to the surprise-box
 * dialog while boxes are collected, and returns here through that dialog's exit delegate.
 * Otherwise it plays the finish sounds, logs analytics and animates the run distance, collected
 * coins and coin total. It also banks the run's coins into Defaults and saves a new distance
 * record. A rewarded ad can add the collected coins once more, guarded by m_Doubled. While the
 * dialog is open, the health texts refresh every frame, and both exit buttons fade to black, then
 * show an interstitial, then load the menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogFinishEndless : DialogComponentBase
{
	private bool m_Doubled;
	private TweenTextNumber m_DistanceText;
	private TweenTextNumber m_CoinText;
	private Text m_BestDistance;
	private GameObject m_RecordRibbon;
	private Text m_TotalCoins;
	private Text m_HealthCooldown;
	private Text m_HealthCount;
	private Button m_DoubleRewardButton;

	public float m_NewRecordDelay = 2f;

	public override void Init ()
	{
		FindDialog ("FinishEndless", "DIALOGS/");

		FindButtons();
	}

	/// <summary>
	/// Shows the double-reward button again and clears m_Doubled, so each opening allows one
	/// doubling. Also hides the record ribbon left over from a previous run.
	/// </summary>
	public override void Reset ()
	{
		m_DoubleRewardButton.gameObject.SetActive (true);
		m_Doubled = false;
		base.Reset ();
		m_RecordRibbon.SetActive (false);
	}

	public override void ShowDialog (bool value)
	{
		// The finish screen opens only when this count is zero. The exit delegate calls this
		// method again, so the check is repeated each time.
		if (Get<DialogSurprizeBox>().GetCollectedBoxCount() > 0) {
			Get<DialogSurprizeBox>().ShowDialog(true);
			Get<DialogSurprizeBox>().SetExitDelegate(delegate {
				ShowDialog(true);
			});
			return;
		}

		base.ShowDialog (value);
		if (value) {
			// The double-reward button is visible only when a rewarded ad is ready at the moment
			// of opening.
			m_DoubleRewardButton.gameObject.SetActive(PSDKWrapper.Instance.IsRewardedAdReady());
			Get<Sounds>().PlaySound(SoundClips.FinishStar3, 0.5f);
			Get<Sounds>().PlayMusic(MusicClips.FinishMusic, 2f);

			// The menu music call gets the finish clip's length plus 1.5 seconds.
			float duration = App.m_Instance.Get<Sounds>().GetClipMusic(MusicClips.FinishMusic).length;

			Get<Sounds>().PlayMusic(MusicClips.MenuMusic, duration + 1.5f);

			PSDKWrapper.Instance.LogNonTimedEvent("Endless_Level", "Distance", Get<HUD>().GetVisableDistance(Get<Prefabs>().GetMainPlayerId()).ToString());
			PSDKWrapper.Instance.LogNonTimedEvent("Level_Completed_" + Get<LevelGeneration>().GetLevelName(false), "Stars", "3");
			// SetRunDistance must run before SetRecord. A beaten record is saved first, so the
			// label then shows the new best: a record of 500 and a run of 620 gives "your best is
			// 620m".
			SetRunDistance(Get<HUD>().GetVisableDistance(Get<Prefabs>().GetMainPlayerId()));
			// SetTotalCoins reads the stored coin count before ChangeCoins adds the run's coins.
			// The tween therefore runs from the old total to the old total plus this run.
			SetTotalCoins(Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount());
			SetRecord(Get<Defaults>().GetEndlessDistanceRecord());
			Get<Defaults>().ChangeCoins(Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount());
			SetCollectedCoins(Get<HUD>().GetCollectedCoinCount());
		}
	}

	private void Update() {
		if (m_DialogOpened) {
			ProcessHealthBar();
		}
	}

	private void SetCollectedCoins(int count)
	{
		m_CoinText.to = count;
		m_CoinText.Reset();
		m_CoinText.enabled = true;
	}

	private void SetRecord(int maxDistance)
	{
		m_BestDistance.text = "your best is " + maxDistance + "m";
	}

	public void SetRunDistance(int distance)
	{
		int record = Get<Defaults>().GetEndlessDistanceRecord();

		m_DistanceText.to = distance;
		m_DistanceText.Reset();
		m_DistanceText.enabled = true;

		// With the record read before the update, a run of 620 against 500 saves 620 and shows the
		// ribbon when the distance tween finishes.
		if(distance > record)
		{
			Get<Defaults>().SetEndlessDistanceRecord(distance);
			m_DistanceText.onFinished = delegate() {
				m_RecordRibbon.SetActive(true);
				Get<Sounds>().PlaySound(SoundClips.WellDone, 0.8f);
			};
		}
		else{
			// Clearing the callback keeps a ribbon delegate from an earlier opening from firing on
			// a run that set no record.
			m_DistanceText.onFinished = null;
		}

		Get<DialogDailyTasks>().Trigger(TaskAction.TravelInEndlessLevel, distance);
	}

	private IEnumerator EnableNewRecordImg()
	{
		yield return new WaitForSeconds(m_NewRecordDelay);

		m_RecordRibbon.SetActive(true);

		yield return new WaitForSeconds(0.2f);

		Get<Sounds>().PlaySound(SoundClips.WellDone);
	}
	
	/// <summary>
	/// Shows the final total at once, then tweens from the stored count to stored plus score. The
	/// coin-bar sound is timed to the tweener's delay plus 0.7 seconds.
	/// </summary>
	private void SetTotalCoins(int score)
	{
		m_TotalCoins.text = (Defaults.GetCoinCount() + score).ToString ();
		
		TweenTextNumber tweener = m_TotalCoins.GetComponent<TweenTextNumber> ();
		
		Get<Sounds>().PlaySound(SoundClips.CoinsBarRising, tweener.delay + 0.7f);
		
		tweener.from = Defaults.GetCoinCount();
		tweener.to = Defaults.GetCoinCount() + score;
		tweener.Reset();
		tweener.enabled = true;
	}

	private void ProcessHealthBar ()
	{
		m_HealthCooldown.text = Get<DialogLives>().GetTimeleft();
		m_HealthCount.text = Get<DialogLives>().GetCurrentHealth().ToString();
	}

	private void FindButtons ()
	{
		m_DistanceText = m_Dialog.transform.Find ("Progress/Distance").GetComponent<TweenTextNumber>();
		m_CoinText = m_Dialog.transform.Find ("CoinCounter/Count").GetComponent<TweenTextNumber>();
		m_BestDistance = m_Dialog.transform.Find ("Progress/BestDistance").GetComponent<Text> ();
		m_TotalCoins = m_Dialog.transform.Find ("TotalScore/Score").GetComponent<Text> ();
		m_RecordRibbon = m_Dialog.transform.Find ("Record").gameObject;
        m_HealthCount = m_Dialog.transform.Find ("Health/Count").GetComponent<Text> ();
		m_HealthCooldown = m_Dialog.transform.Find ("Health/Text").GetComponent<Text> ();
		m_DoubleRewardButton = m_Dialog.transform.Find ("CoinCounter/DoubleScore").GetComponent<Button> ();
		// Listeners are removed before adding, so a repeated Init does not stack duplicate
		// handlers.
		m_DoubleRewardButton.onClick.RemoveAllListeners ();
		m_DoubleRewardButton.onClick.AddListener (DoubleReward);

		Button next = m_Dialog.transform.Find ("Next").GetComponent<Button>();
		next.onClick.RemoveAllListeners ();
		next.transform.FindChild ("Text").GetComponent<Text> ().text = PSDKWrapper.GameLevelData ["ok_FinishEndlessButton"].ToString ();
		next.onClick.AddListener (ExitToMenu);

		Button menu = m_Dialog.transform.Find ("Menu").GetComponent<Button>();
		menu.onClick.RemoveAllListeners ();
		menu.onClick.AddListener (ExitToMenu);
		// The Menu button is wired to ExitToMenu but hidden, which leaves Next as the visible
		// exit.
		menu.gameObject.SetActive (false);
	}

	private void WatchRV()
	{
		// Only one doubling per opening is allowed; Reset clears the flag.
		if(m_Doubled)
			return;

		// The analytics events are logged only when TryShowRV reports that the ad was shown.
		if(PSDKWrapper.TryShowRV(EndOfRV))
		{
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Scene", "Double_the_Prize", Get<LevelGeneration>().GetLevelName(false));
			PSDKWrapper.Instance.LogNonTimedEvent("RV_watch_Highest_Level", "Double_the_Prize", (Levels.GetMaxUnlockedLevel() + 1).ToString());
		}
	}

	private void EndOfRV(bool value)
	{
		// On a successful ad, the collected coins are added to the bank a second time. The counter
		// then tweens from score to double, for example 40 to 80, and the total text is set
		// directly without a tween.
		if (value) {
			int score = Get<HUD>().GetCollectedCoinCount();
			Get<Defaults>().ChangeCoins(score);
			m_CoinText.from = score;
			m_CoinText.to = score * 2;
			m_CoinText.Reset();
			m_CoinText.enabled = true;
			m_TotalCoins.text = Defaults.GetCoinCount().ToString();
			m_DoubleRewardButton.gameObject.SetActive(false);
			m_Doubled = true;
		}
	}
	
	private void ReplayLevel()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		if(Get<DialogRabbitHole>().IsAbleToPlay()){
			PSDKWrapper.TryShowInterstitialAndLoadLevel(delegate() {
				m_App.LoadEndlessLevel();
			});
		}else{
			Get<DialogRabbitHole>().ShowDialog(true);
		}
		
	}

	private void DoubleReward()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		WatchRV();
	}

	public void ExitToMenu ()
	{		
		Get<Sounds>().PlaySound(SoundClips.ButtonClose);
		GUIFader fader = Get<GUIFader>();
		fader.SetFadeToBlack();
		// The interstitial and menu load wait until the fade to black has finished.
		fader.SetFadeEndDelegate(delegate {
			PSDKWrapper.TryShowInterstitialAndLoadLevel(delegate {
				m_App.LoadMenu(Defaults.NavigationOrder.Nothing);
			});
		});
	}
}
