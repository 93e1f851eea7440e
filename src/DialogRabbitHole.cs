/*
 * Drives the endless-level entry, made of a HUD button with a sliding info ribbon and a dialog
 * with Play, rewarded-ad and diamond unlock buttons. Asking to show the dialog does not open it:
 * with health above zero it starts the run via Play, otherwise it opens the lives dialog. The
 * ribbon is animated by one coroutine kept in m_TextsRoutine. LoopDialogRibbonTexts starts it,
 * ShowArrayOfTexts restarts it after its last text, and TryStopRoutine stops it and clears the
 * text and tween. Reset either plays the one-time unlock message requested by
 * ShowTextFor1stTimeUnlocked or restarts the loop, and stops it while a level is loaded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogRabbitHole : DialogComponentBase
{
	bool 	m_DoTextFor1stTime = false;
	Button 	m_PlayButton;
	Button 	m_WatchAdsButton;
	Button 	m_PayDiamondsButton;
	Text 	m_UnlockTimer;

	Text 	m_HUDMaxDistance;

	Text 	m_HUDInfoSlidingText;
	Text 	m_MaxDistance;
	Coroutine m_TextsRoutine;
	bool 	m_AbleToPlay = false;

	public override void Init ()
	{
		// The navigation button and the dialog must be found before FindUIButtons, because it
		// reads children of both m_NavButton and m_Dialog.
		FindNavigation ("RabbitHole", "HUD/");
		FindDialog ("RabbitHole", "DIALOGS/");
		FindUIButtons ();

		base.Init ();
		if (Get<Defaults>().IsRabbitHoleEnabled()) {
			RefreshHUDRecord ();
			LoopDialogRibbonTexts ();
		}
	}

	public override void Reset ()
	{

		if (!App.m_Instance.m_LoadedLevel) {
			if (Get<Defaults>().IsRabbitHoleEnabled()){
				// The one-time message replaces the loop: the running routine is stopped and the
				// flag cleared before the message coroutine starts.
				if (m_DoTextFor1stTime) {
					TryStopRoutine ();
					m_DoTextFor1stTime = false;
					m_TextsRoutine = StartCoroutine (SetInfoTextAndWait (1.0f, PSDKWrapper.GameLevelData ["RabbitHoleText1stTime"].ToString ()));		
				} else {
					RefreshHUDRecord ();
					ResetDialogRibbonTexts ();
					
				}
			} 
		} else {
			TryStopRoutine();
		}
	}
	
	public override void ShowDialog (bool value)
	{
		if (value) {
			// Availability depends only on current health, not on the cooldown timer.
			if(IsAbleToPlay())
			{
				StartCoroutine(Get<HUD>().EnableEndlessButtonNotification(false));
				Play ();
			} else {
				Get<DialogLives>().ShowDialog(true, false);
			}
		} else {
			base.ShowDialog (value);
			// Closing refreshes the button states and the record label. If a level is playing, it
			// then fades out and returns to the menu.
			RefreshAvailability(false);
			RefreshRecord ();
			if (Get<Levels> ().IsPlaying () && !value) {
				Get<GUIFader> ().SetFadeToBlack ();
				Get<GUIFader> ().SetFadeEndDelegate (delegate() {
					m_App.LoadMenu (Defaults.NavigationOrder.Nothing);
				});
			}
		}
	}

	private void FindUIButtons ()
	{
		m_WatchAdsButton = m_Dialog.transform.Find ("WatchRV").GetComponent<Button> ();
		m_WatchAdsButton.onClick.RemoveAllListeners ();
		m_WatchAdsButton.onClick.AddListener (WatchRV);

		m_PayDiamondsButton = m_Dialog.transform.Find ("UnlockForDiamonds").GetComponent<Button> ();
		m_PayDiamondsButton.onClick.RemoveAllListeners ();
		m_PayDiamondsButton.onClick.AddListener (PayDiamonds);

		m_PlayButton = m_Dialog.transform.Find ("Play").GetComponent<Button> ();
		m_PlayButton.onClick.RemoveAllListeners ();
		m_PlayButton.onClick.AddListener (Play);

		m_UnlockTimer = m_Dialog.transform.Find ("CooldownTimer").GetComponent<Text> ();

		m_MaxDistance = m_Dialog.transform.Find ("MaxDistance").GetComponent<Text>();

		m_HUDMaxDistance = m_NavButton.transform.Find ("DistanceTextHolder/Mask/Distance").GetComponent <Text> ();
		m_HUDInfoSlidingText = m_NavButton.transform.Find ("DistanceTextHolder/Mask/InfoText").GetComponent <Text> ();
	}

	 public void ShowTextFor1stTimeUnlocked()
	{
		m_DoTextFor1stTime = true;
	}

	private void ResetDialogRibbonTexts()
	{
		TryStopRoutine ();
		LoopDialogRibbonTexts ();
	}
	
	

	/// <summary>
	/// Stopping also clears the sliding text and disables and resets its tween, so the next routine
	/// starts from a blank ribbon.
	/// </summary>
	private void TryStopRoutine() {
		if (m_TextsRoutine != null) {
			if (m_TextsRoutine != null) {
				StopCoroutine (m_TextsRoutine);	
			}
			m_TextsRoutine = null;
			m_HUDInfoSlidingText.text = String.Empty;
			m_HUDInfoSlidingText.GetComponent<TweenAnchorPosition> ().enabled = false;
			m_HUDInfoSlidingText.GetComponent<TweenAnchorPosition> ().Reset ();

		}
	}
	private void LoopDialogRibbonTexts()
	{
		string[] texts = new string[4];
		texts[0] = PSDKWrapper.GameLevelData["RabbitHoleText1"].ToString();
		texts[1] = PSDKWrapper.GameLevelData["RabbitHoleText2"].ToString();
		texts[2] = PSDKWrapper.GameLevelData["RabbitHoleText3"].ToString();
		// The fourth ribbon entry is the current distance record. It is rebuilt on each pass, so a
		// new record shows on the next cycle.
		texts [3] = Get<Defaults> ().GetEndlessDistanceRecord () + "m";

		m_TextsRoutine = StartCoroutine(ShowArrayOfTexts (texts));
	}

	/// <summary>
	/// Each text is parked at x=1000 for three fixed steps, then placed at x=100. It slides at 100
	/// units per second to the middle (minus half its width), holds, then slides off to minus width
	/// minus 100. For a width of 300: 100 to -150 takes 2.5s and is followed by a 10s wait (four
	/// times the duration); then -150 to -400 takes 2.5s.
	/// </summary>
	IEnumerator ShowArrayOfTexts(string[] textsToDisplay)
	{
		Text infoText = m_HUDInfoSlidingText;
		TweenAnchorPosition tweener = infoText.GetComponent<TweenAnchorPosition> ();
		if (!tweener) {
			tweener = infoText.gameObject.AddComponent<TweenAnchorPosition> (); tweener.enabled = false;		
		}			
		
		tweener.style = UITweener.Style.Once;
		
		
		Vector2 anchoredPst = infoText.GetComponent<RectTransform> ().anchoredPosition;
	
		yield return new WaitForSeconds (1.0f);
		
		for (int i = 0; i < textsToDisplay.Length; i++) {
			string text = textsToDisplay[i];
			infoText.text = text;
			anchoredPst.x = 1000;
			infoText.GetComponent<RectTransform> ().anchoredPosition = anchoredPst;
			yield return new WaitForSeconds (Time.fixedDeltaTime * 3f);
		
			anchoredPst.x = 100;
			infoText.GetComponent<RectTransform> ().anchoredPosition = anchoredPst;
		
			tweener.from = infoText.GetComponent<RectTransform> ().anchoredPosition3D;	
		
			Vector3 to = tweener.from;
			to.x = -infoText.GetComponent<RectTransform> ().sizeDelta.x / 2.0f;		
			tweener.to = to;
			Debug.Log ("Tweener calcs: " + i + " " + tweener.to.x + " " + tweener.from.x);
			tweener.duration = Mathf.Abs (tweener.to.x - tweener.from.x) / 100.0f;
			tweener.enabled = true;
			tweener.Reset ();
			yield return new WaitForSeconds (tweener.duration * 4f);
			
			tweener.from = infoText.GetComponent<RectTransform> ().anchoredPosition3D;
			
			to = tweener.from;
			to.x = -infoText.GetComponent<RectTransform> ().sizeDelta.x - 100;
			tweener.to = to;
			tweener.duration = Mathf.Abs (tweener.to.x - tweener.from.x) / 100.0f;
			tweener.enabled = true;
			tweener.Reset ();
			yield return new WaitForSeconds (tweener.duration);
		}
		// Restarting through LoopDialogRibbonTexts stores the new coroutine in m_TextsRoutine, so
		// TryStopRoutine always stops the one currently running.
		LoopDialogRibbonTexts ();
	}

	/// <summary>
	/// Unlike the ribbon loop, this uses a looping tween that scrolls from x=100 to minus width
	/// minus 120. An empty text keeps whatever the ribbon already shows.
	/// </summary>
	public IEnumerator SetInfoTextAndWait(float  delay ,  string text = "")
	{
		yield return new WaitForSeconds (delay);
		Text infoText = m_HUDInfoSlidingText;
		TweenAnchorPosition tweener = infoText.GetComponent<TweenAnchorPosition> ();
		if (!tweener) {
			tweener = infoText.gameObject.AddComponent<TweenAnchorPosition> (); tweener.enabled = false;		
		}			
		
		tweener.style = UITweener.Style.Loop;
		
		
		Vector2 anchoredPst = infoText.GetComponent<RectTransform> ().anchoredPosition;
		// Text left of x=90 with its tween still enabled is mid-slide. The swap waits until it
		// reaches the tween's target at 100 units per second; otherwise the HUD distance label is
		// hidden and the info text is shown at once.
		if (anchoredPst.x < 90 && tweener.enabled) {
			float timeToWait = System.Math.Abs(anchoredPst.x - tweener.to.x)/100.0f;
			yield return new WaitForSeconds (timeToWait);
			if (text.Length > 0) {
				infoText.text = text;
			}
			yield return new WaitForSeconds (Time.fixedDeltaTime * 3f);
		} else {
			m_HUDMaxDistance.gameObject.SetActive (false);
			if (text.Length > 0) {
				infoText.text = text;
			}
			infoText.gameObject.SetActive (true);
			
			yield return new WaitForSeconds (Time.fixedDeltaTime * 3f);
		}

		
		anchoredPst.x = 100;
		infoText.GetComponent<RectTransform> ().anchoredPosition = anchoredPst;
		
		tweener.from = infoText.GetComponent<RectTransform> ().anchoredPosition3D;
		
		Vector3 to = tweener.from;
		to.x = -infoText.GetComponent<RectTransform> ().sizeDelta.x - 120;		
		tweener.to = to;
		tweener.duration = Mathf.Abs (tweener.to.x - tweener.from.x) / 100.0f;
		tweener.enabled = true;
		tweener.Reset ();
	}
	
	void Update() {
		if (m_DialogOpened) {
			RefreshCoolDownTimer();
		}
	}

	public void RefreshAvailability(bool forceEnable = false)
	{
		bool enable = false;
		// Passing true, as after an ad or a diamond purchase, hides the timer, disables both
		// unlock buttons and enables Play, whatever the health.
		if (forceEnable) {
			enable = true;
		} else {
			enable = IsAbleToPlay ();
		}

		m_UnlockTimer.gameObject.SetActive (!enable);
		m_WatchAdsButton.interactable = !enable;
		m_PayDiamondsButton.interactable = !enable;
		m_PlayButton.interactable = enable;
	}
	
	private void RefreshCoolDownTimer()
	{
		TimeSpan timeLeft = GetTimeleft ();
		// Fields are not zero-padded: 1 hour, 5 minutes and 3 seconds shows as "1:5:3".
		m_UnlockTimer.text = timeLeft.Hours + ":" + timeLeft.Minutes + ":" + timeLeft.Seconds;
	}

	private void RefreshRecord()
	{
		m_MaxDistance.text = "Max distance: " + Get<Defaults>().GetEndlessDistanceRecord ();
	}

	private void RefreshHUDRecord()
	{
		m_HUDMaxDistance.text = Get<Defaults>().GetEndlessDistanceRecord() + "m";
	}

	private TimeSpan GetTimeleft()
	{
		DateTime now = System.DateTime.Now;
		TimeSpan timeSincelastPlayed = now.Subtract(Get<Defaults>().GetEndlessLastPlayed());
		// The remaining time is the cooldown minus the time since the last play. With a two-hour
		// cooldown and a last play 30 minutes ago, it is 1:30:0.
		return Defaults.GetEndlessCooldownTime().Subtract(timeSincelastPlayed);
	}

	public bool IsAbleToPlay()
	{
		return Get<DialogLives>().GetCurrentHealth() > 0;
	}

	private void EndOfRV(bool value)
	{
		RefreshAvailability (true); 
	}
	
	private void WatchRV()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		PSDKWrapper.TryShowRV(EndOfRV);
	}

	private void PayDiamonds()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		// When ChangeDiamonds reports success for the ticket price, one ticket is added and Play
		// is enabled. Otherwise the gem store opens, and its exit delegate calls ShowDialog(true),
		// which re-checks health.
		if (Defaults.ChangeDiamonds(-Defaults.GetItemPrice("TicketToRabbitHole"))){
			Defaults.IncreaseItemCount("TicketToRabbitHole", 1);
			RefreshAvailability(true);
		} else {
			Get<DialogGemStore>().SetExitDelegate(delegate {
				ShowDialog(true);
			});
			Get<DialogGemStore>().ShowDialog(true, true);
		}
	}
	

	private void Play()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		Get<DialogDailyTasks>().Trigger(TaskAction.PlayEndlessLevel, 1);
		// The last-played time saved here is what GetTimeleft measures the cooldown from.
		Get<Defaults>().SetEndlessLastPlayed(DateTime.Now);
		
		GUIFader fader = Get<GUIFader>();
		
		
		fader.SetFadeToBlack();
		fader.SetFadeEndDelegate(delegate {
			PSDKWrapper.TryShowInterstitialAndLoadLevel(delegate {
				m_App.LoadEndlessLevel();
			});
		});

		// The dialog is closed only when EndlessGeneration is not generating.
		if (!Get<EndlessGeneration>().IsGenerating())
			ShowDialog(false);
		

	}
}
