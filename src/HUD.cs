/*
 * Drives the heads-up display for menus, single-player levels, endless runs and multiplayer races.
 * FindElements locates every panel and button under m_GUI by path and wires their click handlers,
 * so it must run, through Init, before any other member. Init, Reset and the three Start*Level
 * methods then switch a fixed set of panels through the Enable* methods. Each frame Update turns
 * character snap points into distance travelled and fills the progress bars; in multiplayer it
 * also ranks players to place pins and the place label. Coin and diamond counters tween from the
 * shown number to the stored count, and four per-player distance arrays indexed by player id hold
 * state that Reset clears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HUD : MainComponent
{
	/// <summary>
	/// Shown when the HUD buttons are turned off, because EnableHudButtons sets it to the inverse
	/// of its argument.
	/// </summary>
	GameObject m_HUDFader;
	GameObject m_PowerUpIcons;
	/// <summary>
	/// Only ever shown when the platform wrapper reports its more-apps content ready.
	/// </summary>
	GameObject m_MoreAppsButton; // TEMP FOR ANDROID LOCAL MONEY MODE
	GameObject m_MultiplayerButton;
	GameObject m_PauseButton;
	GameObject m_Characters;
	GameObject m_PowerUps;
	GameObject m_Collections;
	GameObject m_DailyTask;
	GameObject m_PowerUpAction;
	GameObject m_DistanceRecord;
	GameObject m_Place;
	GameObject m_Jump;
	GameObject m_ExitButton;
	/// <summary>
	/// Public, but assigned from the GUI hierarchy in FindElements, so any value set in the
	/// inspector is replaced.
	/// </summary>
	public GameObject m_SkipIntro;
	public GameObject m_StartCounter;
	GameObject m_HealthPanel;
	/// <summary>
	/// Whether this text is active in the hierarchy decides if Update refreshes the health readout
	/// on that frame.
	/// </summary>
	Text m_HealthTimer;
	Text m_HealthCount;
	GameObject m_HealthButton;
	GameObject m_BoxCounterPanel; // TEMP FOR ANDROID LOCAL MONEY MODE
	Text m_BoxCounterText; // TEMP FOR ANDROID LOCAL MONEY MODE
	TweenScale m_BlinkTweenBoxes; // TEMP FOR ANDROID LOCAL MONEY MODE

	GameObject m_CoinsPanel;
	Text m_CoinText;
	TweenScale m_BlinkTweenCoin;
	GameObject m_DiamondsPanel;
	Text m_DiamondText;
	/// <summary>
	/// Mask whose width is set each frame to the main player's share of the path, as a fraction of
	/// m_MaximumLevelProgressBar.
	/// </summary>
	RectTransform m_LevelProgressImage;
	RectTransform m_MultiplayerProgressImage;
	/// <summary>
	/// Template pin kept inactive; Update clones it into m_ProgressPins, one clone per player
	/// present.
	/// </summary>
	GameObject m_OriginalPin;
	Text m_EndlessCoins;
	RectTransform m_CoinProgressImage;


	/// <summary>
	/// Full widths of the three bars; the 500 defaults are replaced in FindElements by the widths
	/// measured from the layout.
	/// </summary>
	float m_MaximumCoinProgressBar;
	float m_MaximumLevelProgressBar = 500;
	float m_MaximumMultiplayerProgressBar = 500;
	/// <summary>
	/// Pin slots are filled by race rank, not by player id, so slot 0 always holds the leader.
	/// </summary>
	GameObject[] m_ProgressPins = new GameObject[4];
	/// <summary>
	/// Stored coin total taken when a level starts; nothing in this class reads it back.
	/// </summary>
	public int m_CoinCountOnLevelStart;
	/// <summary>
	/// Coins available in the level, the divisor for the coin bar; RefreshCoinValue draws an empty
	/// bar while it is zero.
	/// </summary>
	public int m_LevelCoins = 0;
	int[] m_CharacterIconState = new int[4];
	/// <summary>
	/// The nine icons under HUD/UsePower; SetPowerUp shows only the one whose object name matches.
	/// </summary>
	List<GameObject> powerUpIcons = new List<GameObject>();

	public bool m_NowMakeEffectsOnAppearingRabbitHole;

	Text m_DistanceText;
	/// <summary>
	/// Per-player distance state, indexed by player id, so ids must stay within 0..3.
	/// m_ShowDistance is the smoothed pin fraction, m_LastDistance the furthest distance reached,
	/// m_SnapPointDistance the length since the last snap point, and m_TotalDistance the sum of
	/// finished segments.
	/// </summary>
	float[] m_ShowDistance = new float[4];
	float[] m_LastDistance = new float[4];
	float[] m_SnapPointDistance = new float[4];
	float[] m_TotalDistance = new float[4];
	Vector3[] m_LastSnapPoint = new Vector3[4];

	/// <summary>
	/// Menu layout on first load. FindElements comes first because every Enable call dereferences
	/// the fields it fills.
	/// </summary>
	public override void Init()
	{
		FindElements();
		EnablePowerUpAction(false);
		EnableJump(false);
		EnableProgress(false);
		EnableProgressMP(false);
		EnableSkipIntro(false);
		EnableStartCounter(false);
		EnableTotalCoins(true);
		EnableTotalRunDistance(false);
		EnablePause(false);
		EnableExit(false);
		EnableEndlessCollectedCoins(false);
		EnableMultiplayerButton(true);
		EnableMoreApps(true);

		// Writes the counters directly rather than tweening, so their texts hold plain numbers
		// before any later tween parses them with float.Parse.
		RefreshCoinValue( false, true );
		RefreshDiamondValue( true );
		EnableBoxCounter( false );
		EnableHealthPanel( true );

		UpdatePowerUp();
	}

	/// <summary>
	/// Returns the HUD to its menu layout after a level and clears the distance state for the next
	/// run.
	/// </summary>
	public override void Reset()
	{
		EnablePowerUpAction(false);
		EnableJump(false);

		EnableBoxCounter( false ); // TEMP FOR ANDROID LOCAL MONEY MODE
		
		EnableHudButtons(true);
		EnableDailyTasks(true);
		EnableMultiplayerButton(true);

		EnableEndlessCollectedCoins(false);
		EnableTotalRunDistance(false);
		EnableSkipIntro(false);
		EnableStartCounter(false);
		EnableProgress(false);
		EnableProgressMP(false);
		EnableTotalCoins(true);
		EnablePause(false);
		EnableExit(false);
		EnableTotalDiamonds(true);
		EnableNavigation(true);
		EnableMoreApps(true);
		EnableSettings(true);
		EnableHealthPanel(true);
		
		UpdatePowerUp();

		if (Get<Defaults>().m_CurrentNavigationTutorialMode > Defaults.NavigationOrder.Characters)
		{
			// HERE WE CHANGE BUTTONES FROM TUTORIAL TO NORMAL STATE
			// IF WE JUST ENABLE COIN PANEL IT CALLS HIGHLIGHTED EFFECT BUT WE JUST SET IT TO SPECIFIED.
			Debug.Log("RefreshCoinValue from reset: " + 
			          Get<Defaults>().m_CurrentNavigationTutorialMode +
			          " " + DateTime.Now.TimeOfDay);
			// With andPlaySound set and noTween left false, the menu counter tweens to the stored
			// count and may play the rising sound.
			RefreshCoinValue( true );
		}
		RefreshDiamondValue( false );

		RefreshSurprizeBoxValue();

		// CalcPlayerDistance only ever raises m_LastDistance, so without this clearing the next
		// run would start from the old furthest distance.
		for (int i = 0; i < 4; ++i) 
		{
			m_ShowDistance[i] = 0;
			m_LastDistance[i] = 0;
			m_SnapPointDistance[i] = 0;
			m_TotalDistance[i] = 0;
			m_LastSnapPoint[i] = Vector3.zero;
		}

		m_LevelCoins = 0;
		// Hiding the record badge lets the new-record sound in CalcPlayerDistance fire again in
		// the next endless run.
		m_DistanceRecord.SetActive(false);
	}

	/// <summary>
	/// Single-player layout: jump, progress bar, pause, skip intro (only once the intro has been
	/// seen), collected coins and box counter; menu panels, navigation and settings are hidden.
	/// </summary>
	public void StartLevel()
	{
		m_CoinCountOnLevelStart = Defaults.GetCoinCount();

		EnablePowerUpAction(false);
		EnableJump(true);
		EnableProgress(true);
		EnableProgressMP(false);
		EnableSkipIntro(true);
		EnableStartCounter(false);
		EnableTotalCoins(false);
		EnablePause(true);
		EnableExit(false);
        EnableTotalDiamonds(false);
		EnableNavigation(false); // TEMP FOR ANDROID LOCAL MONEY MODE
		EnableMultiplayerButton(false);
		EnableEndlessCollectedCoins(true);
		EnableMoreApps(false);
		EnableDailyTasks(false); // TEMP FOR ANDROID LOCAL MONEY MODE
		EnableSettings(false);

		EnableBoxCounter( true ); // TEMP FOR ANDROID LOCAL MONEY MODE
		EnableHealthPanel( false );

		UpdatePowerUp();
		// While a level is playing this updates the collected-coin text and the coin bar instead
		// of the menu counter.
		RefreshCoinValue(false, false);
	}

	/// <summary>
	/// Race layout: the power-up button and exit replace pause, the multiplayer bar replaces the
	/// level bar, and skip intro and the box counter stay hidden.
	/// </summary>
	public void StartMultiplayerLevel()
	{
		m_CoinCountOnLevelStart = Defaults.GetCoinCount();

		EnablePowerUpAction(true);
		EnableJump(true);
		EnableProgress(false);
		EnableProgressMP(true);
		EnableSkipIntro(false);
		EnableTotalCoins(false);
		EnablePause(false);
		EnableExit(true);
		EnableStartCounter(false);
        EnableTotalDiamonds(false);
		EnableNavigation(false);
		EnableMultiplayerButton(false);
		EnableEndlessCollectedCoins(false);
		EnableMoreApps(false);
		EnableDailyTasks(false);
		EnableSettings(false);
		EnableBoxCounter(false);
		EnableHealthPanel(false);

		UpdatePowerUp();
		RefreshCoinValue(false, false);
	}

	/// <summary>
	/// Like StartLevel, but the distance counter is shown instead of the progress bar.
	/// </summary>
	public void StartEndlessLevel()
	{
		m_CoinCountOnLevelStart = Defaults.GetCoinCount();
		
		EnablePowerUpAction(false);
		EnableJump(true);
		EnableProgress(false);
		EnableProgressMP(false);
		EnableSkipIntro(true);
		EnableStartCounter(false);
		EnableTotalCoins(false);
		EnablePause(true);
		EnableExit(false);
		EnableTotalDiamonds(false);
		EnableNavigation(false);
		EnableTotalRunDistance(true);
		EnableEndlessCollectedCoins(true);
		EnableMultiplayerButton(false);
		EnableMoreApps(false);
		EnableDailyTasks(false);
		EnableSettings(false);

		EnableBoxCounter(true);
		EnableHealthPanel(false);
		
		UpdatePowerUp();
		RefreshCoinValue(false, false);
	}

	public void EnableJump(bool value)
	{
		m_Jump.SetActive(value);
		// The "Front" child is switched explicitly as well, so it follows the button in both
		// directions.
		m_Jump.transform.FindChild("Front").gameObject.SetActive(value);
	}

	public void EnableStartCounter(bool value)
	{
		m_StartCounter.SetActive(value);
	}

	public void EnablePowerUpAction(bool value)
	{
		m_PowerUpAction.SetActive(value);
	}

	public void EnableHealthPanel(bool value)
	{
		m_HealthPanel.SetActive( value );
	}

	// TEMP FOR ANDROID LOCAL MONEY MODE
	public void EnableBoxCounter(bool value)
	{
		m_BoxCounterPanel.SetActive( value );
		// Shown with the current count: HUD resets before the box dialog clears its count.
		if ( value )
			RefreshSurprizeBoxValue();
	}

	/// <summary>
	/// The settings button belongs to DialogSettings, so it is reached through that dialog rather
	/// than through a cached field.
	/// </summary>
	public void EnableSettings(bool value)
	{
		Get<DialogSettings>().GetNavigationButton().SetActive( value );
	}

	public void EnableHudButtons(bool value)
	{
		m_HUDFader.SetActive(!value);
	}

	/// <summary>
	/// Grows or shrinks the HUD icon whose child name equals the enum name, then restacks every
	/// active icon in one column at x 250 and y = -140 * k - 70, so the first sits at -70, the
	/// second at -210 and the third at -350.
	/// </summary>
	public void EnablePowerUpIcon(PowerUps type, bool value)
	{
		foreach (Transform child in m_PowerUpIcons.transform)
		{
			if (child.name == type.ToString())
			{
				// Hiding an icon that is already inactive returns at once; no tween runs and no
				// restack is needed.
				if (value == false && !child.gameObject.activeSelf)
					return;

				TweenScale ts = child.GetComponent<TweenScale>();
				// Showing scales from zero to full size; hiding scales from full size to zero.
				ts.from = value ? Vector3.zero : Vector3.one;
				ts.to = value ? Vector3.one : Vector3.zero;
				if (value == true)
				{
					// A hide still shrinking must not deactivate the icon when this grow ends.
					ts.onFinished = null;
					child.gameObject.SetActive(true);
				}
				else
				{
					// The hidden icon is only deactivated and the column closed up once the shrink
					// ends. The handler clears itself first so a later reuse of the tween does not
					// run it again.
					ts.onFinished = delegate()
					{
						ts.onFinished = null;
						ts.gameObject.SetActive(false);
						int activeIconCounter = 0;
						foreach (Transform child2 in m_PowerUpIcons.transform)
						{
							if (child2.gameObject.activeSelf)
							{
								child2.GetComponent<RectTransform>().anchoredPosition = new Vector2(250, -140 * activeIconCounter - 70);
								activeIconCounter++;
							}
						}
					};
				}
				// Reset puts the tween back at its start before enabling it, so a tween
				// interrupted halfway restarts from "from".
				ts.Reset();
				ts.enabled = true;
			}
		}

		// On show the column is restacked at once, so the newly activated icon takes its slot
		// without waiting for the tween.
		if (value == true)
		{
			int activeIconCounter = 0;
			foreach (Transform child2 in m_PowerUpIcons.transform)
			{
				if (child2.gameObject.activeSelf)
				{
					child2.GetComponent<RectTransform>().anchoredPosition = new Vector2(250, -140 * activeIconCounter - 70);
					activeIconCounter++;
				}
			}
		}
	}

	public void EnableMapCountersBetweenLevels(bool value)
	{
		// Looks both objects up by path on each call instead of using cached fields.
		m_GUI.transform.Find("HUD/CoinsInEndless").gameObject.SetActive(value);
		m_GUI.transform.Find("HUD/SurprizeBoxProgress").gameObject.SetActive(value);
	}


	public void EnableProgress(bool value)
	{
		// Switches the whole progress bar by toggling the mask's parent; EnableProgressMP does the
		// same for the race bar.
		m_LevelProgressImage.parent.gameObject.SetActive(value);
	}

	public void EnableProgressMP(bool value)
	{
		m_MultiplayerProgressImage.parent.gameObject.SetActive(value);
	}

	public void EnableSkipIntro(bool value)
	{
		// A show request is turned into a hide until the first level's intro has been completed
		// once; hide requests always go through.
		if ( value && !Defaults.IsLvl1IntroFallToChairDone() )
		{
			value = false;
		}

		m_SkipIntro.SetActive(value);
	}

	public void EnablePause(bool value)
	{
		m_PauseButton.SetActive(value);
	}

	public void EnableExit(bool value)
	{
		m_ExitButton.SetActive(value);
	}

	public void EnableMoreApps(bool value)
	{
		// A show request is turned into a hide while the wrapper reports more apps not ready.
		if ( value && !PSDKWrapper.IsMoreAppsReady() )
		{
			value = false;
		}

		m_MoreAppsButton.SetActive(value);
	}

	public void EnableTotalCoins(bool value)
	{
		m_CoinsPanel.SetActive(value);
	}

	public void EnableTotalDiamonds(bool value)
	{
		m_DiamondsPanel.SetActive(value);
	}

	/// <summary>
	/// Also rewrites the text with the main player's visible distance, even when hiding. A stored
	/// distance of 45 outside endless mode gives floor(45 / 3) = 15 and "15m".
	/// </summary>
	public void EnableTotalRunDistance(bool value)
	{		
		m_DistanceText.transform.parent.gameObject.SetActive( value );
		m_DistanceText.text = GetVisableDistance( Get<Prefabs>().GetMainPlayerId() ).ToString("f0") + "m";
	}

	public void EnableEndlessCollectedCoins(bool value)
	{
		m_EndlessCoins.transform.parent.gameObject.SetActive(value);
	}

	/// <summary>
	/// An iterator, so nothing happens unless it is passed to StartCoroutine; the notification
	/// switches 1.5 seconds after the start.
	/// </summary>
	public IEnumerator EnableMultiplayerButtonNotification (bool value)
	{
		yield return new WaitForSeconds(1.5f);
		m_MultiplayerButton.transform.FindChild("Notification").gameObject.SetActive(value); // in multi player mode notification on multi button lies on top of screen
	}

	public IEnumerator EnableEndlessButtonNotification (bool value)
	{
		// Waits 1.5 seconds before toggling, as its multiplayer twin does.
		yield return new WaitForSeconds(1.5f);
		// The endless button's notification is found by path when it switches, not cached.
		m_GUI.transform.Find("HUD/RabbitHole/Notification").gameObject.SetActive(value);
	}

	public void EnableMultiplayerButton(bool value) 
	{
		// when we use direct reference to object this enables notification on it
		m_MultiplayerButton.SetActive(value);
	}

	/// <summary>
	/// Show requests are turned into hides while level tutorial 0 is enabled, or while a world
	/// selection dialog exists with clicks turned off; hide requests always go through.
	/// </summary>
	public void EnableNavigation(bool value)
	{
		if ( value )
		{
			if ( LevelTutorial.IsTutorialEnabled(0) )
			{
				value = false;
			}

			// The Unity object's bool conversion tests whether the dialog exists before its click
			// flag is read.
			if ( App.m_Instance.Get<DialogWorldSelection>() &&
				!App.m_Instance.Get<DialogWorldSelection>().m_EnabledClicks )
			{
				value = false;
				Debug.Log("DONT ENABLE NAVIGATION, WORLD ENABLED");
			}
		}

		m_GUI.transform.Find("HUD/Navigation").gameObject.SetActive(value);
	}

	public void EnableDailyTasks(bool value)
	{
		m_DailyTask.SetActive(value);
	}

	/// <summary>
	/// Sets the divisor used by RefreshCoinValue and GetCoinPercent.
	/// </summary>
	public void SetLevelCoinCount(int count)
	{
		m_LevelCoins = count;
	}

	public RectTransform GetCoinProgressPanel()
	{
		return m_CoinProgressImage;
	}

	public RectTransform GetSurprizeBoxPanel()
	{
		return m_BoxCounterPanel.GetComponent<RectTransform>();
	}

	public RectTransform GetPowerUpPanel()
	{
		return m_PowerUpAction.GetComponent<RectTransform>();
	}

	public GameObject GetDiamonPanel()
	{
		return m_DiamondsPanel;
	}

	public GameObject GetHealthPanel()
	{
		return m_HealthPanel;
	}

	public GameObject GetMoreAppsButton()
	{
		return m_MoreAppsButton;
	}

	/// <summary>
	/// Shows the icon for the main player's held power-up. With no main player, or no power-up, the
	/// empty name matches no icon, so all nine are hidden.
	/// </summary>
	public void UpdatePowerUp()
	{
		PowerUp type = null;
		GameObject mainPlayer = Get<Prefabs>().GetMainPlayer();
		if ( mainPlayer != null )
		{
			type = mainPlayer.GetComponent<CustomCharacterMotor>().GetPowerUp();
		}

		if (type == null)
		{
			SetPowerUp("");
		}
		else
		{
			SetPowerUp(type.GetName());
		}
	}

	/// <summary>
	/// A count of 2 shows "Ready", 1 shows "Set", and any other value, including 0 or 3, shows
	/// "Go!", each with its sound.
	/// </summary>
	public void UpdateStartCounter(int value)
	{
		Text counterText = m_StartCounter.GetComponentInChildren<Text>();
		
		if (value == 2)
		{
			counterText.text = "Ready";
			Get<Sounds>().PlaySound(SoundClips.Ready);
		}
		else if (value == 1)
		{
			counterText.text = "Set";
			Get<Sounds>().PlaySound(SoundClips.Set);
		}
		else
		{
			counterText.text = "Go!";
			Get<Sounds>().PlaySound(SoundClips.Go);
		}
	}

	/// <summary>
	/// Exact name match, so at most the icons sharing that name stay active.
	/// </summary>
	public void SetPowerUp(string name)
	{
		foreach (GameObject item in powerUpIcons)
		{
			item.SetActive(item.name == name);
		}
	}
	
	/// <summary>
	/// Runs once per frame. Single-player and endless play only update the main bar; races also
	/// rank every present player and position their pins. The health readout updates in any mode
	/// while its text is visible.
	/// </summary>
	void Update()
	{
		if (Get<Levels>().IsPlaying())
		{
			CalcMainProgress();
		}
		else if (Get<Levels>().isPlayingMultiplayer())
		{
			CalcMainProgress();

			// Local buffers sized four, like the per-player arrays; slot order is rank order after
			// the sort below.
			float[] count = new float[4];
			string[] character = new string[4];
			int[] id = new int[4];

			DialogMultiplayer dm = Get<DialogMultiplayer>();
			Prefabs prf = Get<Prefabs>();
			int present = 0;
			// present counts the players found, so pins fill slots 0..present-1 even when player slots have
			// gaps; id maps each sorted slot back to its player index.
			for (int j = 0; j < prf.GetMaxPlayers(); j++)
			{
				GameObject player = prf.GetPlayer(j);
				if (player != null)
				{
					id[present] = j;

					character[present] = dm.GetPlayerCharacter(j);
					CalcPlayerDistance(j);
					float dist = GetDistancePercent(j);
					// Eases each pin toward its real fraction. With a 0.02 s frame the factor is
					// 0.1, so the pin covers a tenth of the remaining gap; a frame of 0.2 s or
					// longer makes it jump straight there.
					float speed = Time.unscaledDeltaTime * 5;
					if (speed > 1) speed = 1;
					m_ShowDistance[j] += (dist - m_ShowDistance[j]) * speed;
					count[present++] = m_ShowDistance[j];
				}
			}

			// Exchange sort in descending order of distance; character and id are swapped with the
			// count so the three arrays stay aligned.
			for (int i = 0; i < present - 1; i++)
				for (int j = i + 1; j < present; j++)
					if(count[i] < count[j])
					{
						float tf = count[i];
						count[i] = count[j];
						count[j] = tf;

						string ts = character[i];
						character[i] = character[j];
						character[j] = ts;

						int ti = id[i];
						id[i] = id[j];
						id[j] = ti;
					}
			
			for (int i = 0; i < present; i++)
			{
				if (m_ProgressPins[i] == null)
				{
					// Pins are cloned on first need and kept afterwards, parented next to the
					// template under the race bar.
					m_ProgressPins[i] = Instantiate(m_OriginalPin);
					m_ProgressPins[i].transform.parent = m_OriginalPin.transform.parent.transform;
					m_ProgressPins[i].SetActive(true);
				}

				Vector3 pos = m_ProgressPins[i].transform.localPosition;
				Color c1 = new Color(0.85f, 0.85f, 0.85f);
				Color c2 = new Color(0.65f, 0.65f, 0.65f);
				// Pins travel along the fill width less 10 units; s, one and a half pin widths, is
				// how close another pin may come to the main player's pin.
				float w = m_MaximumMultiplayerProgressBar - 10;
				float p = count[i] * w;
				float s = m_ProgressPins[i].GetComponent<RectTransform>().rect.width * 1.5f;
				// The main player's pin is drawn untinted and moved last among its siblings, so it
				// renders on top.
				if (id[i] == prf.GetMainPlayerId())
				{
					c1 = new Color(1, 1, 1);
					c2 = new Color(1, 1, 1);
					m_ProgressPins[i].transform.SetAsLastSibling();
					
					// A place of 0 from GetPlace falls back to the sorted rank; otherwise the
					// 1-based place becomes 0-based, so a place of 2 shows "2nd".
					int place = prf.GetPlace(prf.GetPlayer(id[i]));
					if (place == 0) place = i; else place--;

					if (place == 0) m_Place.GetComponent<Text>().text = "1st";
					if (place == 1) m_Place.GetComponent<Text>().text = "2nd";
					if (place == 2) m_Place.GetComponent<Text>().text = "3rd";
					if (place == 3) m_Place.GetComponent<Text>().text = "4th";
				}
				else
				{
					// Another pin within s of the main pin is pushed away by (d / s)^0.3 * s. With
					// s = 30 and d = 3, 0.1^0.3 is about 0.5, so it is drawn about 15 units from
					// the main pin instead of 3. Near the bar ends s shrinks so the pushed pin
					// stays inside 0..w, and equal positions take neither branch.
					float mpos = GetDistancePercent(prf.GetMainPlayerId()) * w;
					float d = Mathf.Abs(mpos - p);
					if (d < s)
					{
						if (mpos > p)
						{
							if (mpos - s < 0) s = mpos;
							if (p + s > w) s = w - p;
							p = mpos - Mathf.Pow(d / s, 0.3f) * s;
						}
						else if(mpos < p)
						{
							if (p - s < 0) s = p;
							if (mpos + s > w) s = w - mpos;
							p = mpos + Mathf.Pow(d / s, 0.3f) * s;
						}
					}
				}
					
				// Final clamp to the bar, whichever branch set p.
				if (p < 0) p = 0;
				if (p > w) p = w;
				// Only the icon for this slot's character is shown and then tinted; FindChild
				// needs a child with exactly that character name.
				m_ProgressPins[i].transform.FindChild("Character_Alice").gameObject.SetActive(character[i] == "Character_Alice");
				m_ProgressPins[i].transform.FindChild("Character_Cat").gameObject.SetActive(character[i] == "Character_Cat");
				m_ProgressPins[i].transform.FindChild("Character_Queen").gameObject.SetActive(character[i] == "Character_Queen");
				m_ProgressPins[i].transform.FindChild("Character_MadHatter").gameObject.SetActive(character[i] == "Character_MadHatter");
				m_ProgressPins[i].transform.FindChild(character[i]).GetComponent<Image>().color = c1;
				m_ProgressPins[i].transform.FindChild("Boarder").GetComponent<Image>().color = c2;

				pos.x = p;
				// Half the parent width is subtracted so that p = 0 falls on the parent's left
				// edge when the parent's pivot is centred.
				pos.x -= m_ProgressPins[i].transform.parent.GetComponent<RectTransform>().rect.width * 0.5f;
				pos.x += 12; // because of pin image is not in center of image
				pos.y =-57;

				// Guards against NaN, for example 0 / 0 from GetDistancePercent when the path
				// length less 12 is zero and no distance has been made.
				if (!float.IsNaN(pos.x))
					m_ProgressPins[i].transform.localPosition = pos;

				m_ProgressPins[i].transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			}

			// Pins left over from a race with more players are hidden, not destroyed, and reused
			// later.
			for (int i = present; i < m_ProgressPins.Length; i++)
				if (m_ProgressPins[i] != null)
					m_ProgressPins[i].SetActive(false);
		}

		if( m_HealthTimer.gameObject.activeInHierarchy )
		{
			ProcessHealthTimer();
		}
	}

	/// <summary>
	/// Caches every HUD element by fixed path, so a renamed object makes Find return null and the
	/// next dereference throw. Each button has its listeners removed before one is added, so
	/// repeated calls never stack handlers.
	/// </summary>
	void FindElements()
	{
		m_HUDFader = m_GUI.transform.Find("HUD/HUDFADER").gameObject;
		m_PowerUpIcons = m_GUI.transform.Find("HUD/PowerUpIcons").gameObject;

		// BOTTOM LEFT NAVIGATION
		m_DailyTask = m_GUI.transform.Find("HUD/Navigation/DailyTasks").gameObject;
		m_Characters = m_GUI.transform.Find("HUD/Navigation/Character").gameObject;
		m_PowerUps = m_GUI.transform.Find("HUD/Navigation/PowerUp").gameObject;
		m_Collections = m_GUI.transform.Find("HUD/Navigation/Collection").gameObject;
		
		m_StartCounter = m_GUI.transform.Find("HUD/StartCounter").gameObject;

		// SKIP INTRO BACK NAVIGATION
		m_SkipIntro = m_GUI.transform.Find("HUD/SkipIntro").gameObject;
		Button skipIntroButton = m_SkipIntro.GetComponent<Button>();
		skipIntroButton.onClick.RemoveAllListeners();
		skipIntroButton.onClick.AddListener(SkipIntroOnLevelStart);


		// SURRPRIZE BOXES IN LEVEL BETWEEN ENDLESS LEVELS
		m_BoxCounterPanel = m_GUI.transform.Find("HUD/SurprizeBoxProgress").gameObject;
		m_BoxCounterText = m_BoxCounterPanel.transform.Find("Fill").GetComponent<Text>();
		m_BlinkTweenBoxes = m_GUI.transform.Find("HUD/SurprizeBoxProgress/Icon").GetComponent<TweenScale>();
		
		// CONTINUOUSLY COINS IN ENDLESS RUN
		m_EndlessCoins = m_GUI.transform.Find("HUD/CoinsInEndless/Text").GetComponent<UnityEngine.UI.Text>();
		m_BlinkTweenCoin = m_GUI.transform.Find("HUD/CoinsInEndless/Icon").GetComponent<TweenScale>();

		// COINS AND DIAMONDS
		m_CoinsPanel = m_GUI.transform.Find("HUD/Coins").gameObject;
		m_CoinText = m_CoinsPanel.transform.Find("Text").GetComponent<Text>();
		// Runs before m_CoinProgressImage is assigned further down, so on the first call the null
		// check at the top of RefreshCoinValue returns straight away.
		RefreshCoinValue(false, false);
		
		m_DiamondsPanel = m_GUI.transform.Find("HUD/Diamonds").gameObject;
		m_DiamondText = m_DiamondsPanel.transform.Find("Text").GetComponent<Text>();

		// POWER UP IN CENTER OF LOWER UI AREA
		m_PowerUpAction = m_GUI.transform.Find("HUD/UsePower").gameObject;
		// Acts on press down; a successful use of slot 0 increments the shared counter in
		// TriggerFinish.
		HoldButton powerUpButton = m_PowerUpAction.GetComponent<HoldButton>();
		powerUpButton.onDown.RemoveAllListeners();
		powerUpButton.onDown.AddListener(delegate () 
		{
			if (Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().UsePowerUp(0))
			{
				TriggerFinish.m_FlurryPowerupsUseCount++;
			}
		}
		);

		// RIGHT CENTER JUMP BUTTON
		m_Jump = m_GUI.transform.Find("HUD/Jump").gameObject;
		HoldButton jumpButton = m_Jump.GetComponent<HoldButton>();
		jumpButton.onDown.RemoveAllListeners();
		// Jump also fires on press down, not on release.
		jumpButton.onDown.AddListener(delegate () { Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().InputJump(false); });

		// PUASE BUTTON
		m_PauseButton = m_GUI.transform.Find("HUD/Pause").gameObject;
		Button pauseButton = m_PauseButton.GetComponent<Button>();
		pauseButton.onClick.RemoveAllListeners();
		pauseButton.onClick.AddListener(delegate()
		                            {
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
			Get<DialogPause>().ShowDialog(true);
		});

		// EXIT BUTTON WHICH ON RIGHT CENTER DURRING MULTIPLAYER GAMES
		m_ExitButton = m_GUI.transform.Find("HUD/Exit").gameObject;
		Button exitButton = m_ExitButton.GetComponent<Button>();
		exitButton.onClick.RemoveAllListeners();
		// Unreadies the players and sets timeScale back to 1 before fading to black; when the fade
		// ends the menu loads and the fader is set to fade back out.
		exitButton.onClick.AddListener(delegate() 
		{
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
			Get<Prefabs>().UnreadyPlayers();
			
			Time.timeScale = 1.0f;
			GUIFader fader = Get<GUIFader>();
			fader.SetFadeToBlack();
			fader.SetFadeEndDelegate(delegate ()
			                         {
				m_App.LoadMenu( Defaults.NavigationOrder.Nothing );
				Get<GUIFader>().SetFadeToAlpha();
			});
		} );

		// POWER UP ICONS DISPLAY WHEN SELECTED WITH APPROPRIATE ICON 
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Size").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Magnet").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Shield").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Speed").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Fly").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/MadCap").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Trap").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/PunchBox").gameObject );
		powerUpIcons.Add( m_GUI.transform.Find("HUD/UsePower/Boulder").gameObject );

		// PROGRESS BAR IS PLACED TOP LEFT AND FILLED BY COLLECTING POINTS DURRING LEVEL
		m_LevelProgressImage = m_GUI.transform.Find("HUD/LevelProgress/Mask").GetComponent<RectTransform>();
		// Bar maximums are read from the layout here, so each bar must be at its full width when
		// FindElements runs.
		m_MaximumLevelProgressBar = m_LevelProgressImage.rect.width;
		
		// MULTIPLAYER PROGRESS BAR TO COMPARE IF YOU ARE ARE FIRST OR NOT WHILE OTHERS ARE PLAYING
		m_MultiplayerProgressImage = m_GUI.transform.Find("HUD/LevelProgressMP/Mask").GetComponent<RectTransform>();
		// The race bar's maximum comes from its Fill child rather than from the mask that Update
		// resizes.
		m_MaximumMultiplayerProgressBar = m_GUI.transform.Find("HUD/LevelProgressMP/Mask/Fill").GetComponent<RectTransform>().rect.width;
		m_Place = m_GUI.transform.Find("HUD/LevelProgressMP/Place").gameObject;
		m_OriginalPin = m_GUI.transform.Find("HUD/LevelProgressMP/Pin").gameObject;
		m_OriginalPin.SetActive(false);


		// UPPER BAR FOR COINS COLLECTED
		m_CoinProgressImage = m_GUI.transform.Find("HUD/CoinProgress/Fill").GetComponent<RectTransform>();
		m_MaximumCoinProgressBar = m_CoinProgressImage.rect.width;
		
		// CALCULATING DISTANCE AND RECORD AFTER PASSING IT
		m_DistanceText = m_GUI.transform.Find("HUD/Distance/Text").GetComponent<Text>();
		m_DistanceRecord = m_GUI.transform.Find("HUD/Distance/Record").gameObject;

		// MULTIPLAYER BUTTON TO ENTER
		m_MultiplayerButton = m_GUI.transform.Find("HUD/Multiplayer").gameObject;
		
		// HEALTH IN TOP RIGHT
		m_HealthPanel = m_GUI.transform.Find("HUD/Health").gameObject;
		m_HealthTimer = m_HealthPanel.transform.Find("Text").GetComponent<Text>();
		m_HealthCount = m_HealthPanel.transform.Find("Count").GetComponent<Text>();
		m_HealthButton = m_HealthPanel.transform.Find("AddHealth").gameObject;

		// THIS EVENT ENABLE EVEN WITH DISABLED HEALTH BUTTON (!!!!)
		Button healthButton = m_HealthButton.GetComponent<Button>();
		healthButton.onClick.RemoveAllListeners();
		healthButton.onClick.AddListener(delegate() 
		{
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
			Get<DialogLives>().ShowDialog(true, true);
		});


		// MORE APPS BUTTON
		m_MoreAppsButton = m_GUI.transform.Find("HUD/MoreApps").gameObject;
		Button moreAppsButton = m_MoreAppsButton.GetComponent<Button>();
		moreAppsButton.onClick.RemoveAllListeners();
		moreAppsButton.onClick.AddListener( OpenMoreApps );
	}

	/// <summary>
	/// Slides the coin, diamond, health and settings elements down 120 units into their current
	/// positions, after a 0.5 s delay over 0.3 s. Each "to" is read before the element is moved
	/// onto its "from", otherwise both ends would match and nothing would move.
	/// </summary>
	public void MoveInTopLeftCounters()
	{
		// top left counters
		TweenAnchorPosition tapC = m_CoinsPanel.GetComponent<TweenAnchorPosition>();
		TweenAnchorPosition tapD = m_DiamondsPanel.GetComponent<TweenAnchorPosition>();
		TweenAnchorPosition tapH = m_HealthPanel.GetComponent<TweenAnchorPosition>();
		TweenAnchorPosition tapS = Get<DialogSettings>().GetNavigationButton().GetComponent<TweenAnchorPosition>();
		
		if( !tapC ) tapC = m_CoinsPanel.AddComponent<TweenAnchorPosition>();
		if( !tapD ) tapD = m_DiamondsPanel.AddComponent<TweenAnchorPosition>();
		if( !tapH ) tapH = m_HealthPanel.AddComponent<TweenAnchorPosition>();
		if( !tapS ) tapS = Get<DialogSettings>().GetNavigationButton().AddComponent<TweenAnchorPosition>();
		
		tapC.from = m_CoinsPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapD.from = m_DiamondsPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapH.from = m_HealthPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapS.from = Get<DialogSettings>().GetNavigationButton().GetComponent<RectTransform>().anchoredPosition3D;

		tapC.from.y += 120;
		tapD.from.y += 120;
		tapH.from.y += 120;
		tapS.from.y += 120;

		tapC.to = m_CoinsPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapD.to = m_DiamondsPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapH.to = m_HealthPanel.GetComponent<RectTransform>().anchoredPosition3D;
		tapS.to = Get<DialogSettings>().GetNavigationButton().GetComponent<RectTransform>().anchoredPosition3D;
		
		tapC.delay = 0.5f;
		tapD.delay = 0.5f;
		tapH.delay = 0.5f;
		tapS.delay = 0.5f;

		tapC.duration = 0.3f;
		tapD.duration = 0.3f;
		tapH.duration = 0.3f;
		tapS.duration = 0.3f;

		// Only the coin tween refreshes the counter when it ends, so the rising sound plays once
		// rather than once per element.
		tapC.onFinished = delegate 
		{
			Debug.Log("RefreshCoinValue from finish" + DateTime.Now.TimeOfDay);
			RefreshCoinValue(true, false); // COINS RISE SOUND TO EVENT BASE ON MEMBERS, SO WE ONLY PLAY IT IN ONE EVENT HERE
		};


		
		m_CoinsPanel.GetComponent<RectTransform>().anchoredPosition3D = tapC.from;
		m_DiamondsPanel.GetComponent<RectTransform>().anchoredPosition3D = tapD.from;
		m_HealthPanel.GetComponent<RectTransform>().anchoredPosition3D = tapH.from;
		Get<DialogSettings>().GetNavigationButton().GetComponent<RectTransform>().anchoredPosition3D = tapS.from;
		
		tapC.enabled = true; 
		tapD.enabled = true; 
		tapH.enabled = true;
		tapS.enabled = true;
		
		// Reset after enabling rewinds all four tweens so they start from "from" together.
		tapC.Reset();
		tapD.Reset();
		tapH.Reset();
		tapS.Reset();
	}

	/// <summary>
	/// Slides the more-apps button in from 250 units to the right after 1.3 s; MoveInNavigation
	/// follows at 2.1 s, so calling all three staggers the elements.
	/// </summary>
	public void MoveInMoreApps()
	{
		TweenAnchorPosition tap = m_MoreAppsButton.GetComponent<TweenAnchorPosition>();
		if( !tap ) tap = m_MoreAppsButton.AddComponent<TweenAnchorPosition>();
		tap.from = m_MoreAppsButton.GetComponent<RectTransform>().anchoredPosition3D;
		tap.from.x += 250;
		tap.to = m_MoreAppsButton.GetComponent<RectTransform>().anchoredPosition3D;
		tap.delay = 1.3f;
		tap.duration = 0.3f;
		tap.enabled = true;
		tap.Reset();
		
		m_MoreAppsButton.GetComponent<RectTransform>().anchoredPosition3D = tap.from;
	}

	public void MoveInNavigation()
	{
		GameObject nav = m_GUI.transform.Find("HUD/Navigation").gameObject;
		TweenAnchorPosition tap = nav.GetComponent<TweenAnchorPosition>();
		if( !tap ) tap = nav.AddComponent<TweenAnchorPosition>();
		tap.from = nav.GetComponent<RectTransform>().anchoredPosition3D;
		tap.from.x -= 270;
		tap.to = nav.GetComponent<RectTransform>().anchoredPosition3D;
		tap.delay = 2.1f;
		tap.duration = 0.3f;
		tap.enabled = true;
		tap.Reset();
		
		nav.GetComponent<RectTransform>().anchoredPosition3D = tap.from;
	}

	/// <summary>
	/// Turns off the Button and EventTrigger on all four navigation buttons, then turns both back
	/// on for the current tutorial step only. Any step outside the four cases, or nowDisableAll,
	/// leaves all four off.
	/// </summary>
	public void EnableNavigationOnlyOneButton( bool nowDisableAll = false )
	{
		m_DailyTask.GetComponent<Button>().enabled = false;
		m_Characters.GetComponent<Button>().enabled = false;
		m_PowerUps.GetComponent<Button>().enabled = false;
		m_Collections.GetComponent<Button>().enabled = false;

		m_DailyTask.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
		m_Characters.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
		m_PowerUps.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
		m_Collections.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;

		if ( nowDisableAll ) return;

		switch( Get<Defaults>().m_CurrentNavigationTutorialMode )
		{
		case Defaults.NavigationOrder.Characters:
			m_Characters.GetComponent<Button>().enabled = true;
			m_Characters.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
			break;
		case Defaults.NavigationOrder.Collections:
			m_Collections.GetComponent<Button>().enabled = true;
			m_Collections.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
			break;
		case Defaults.NavigationOrder.DailyTasks:
			m_DailyTask.GetComponent<Button>().enabled = true;
			m_DailyTask.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
			break;
		case Defaults.NavigationOrder.PowerUps:
			m_PowerUps.GetComponent<Button>().enabled = true;
			m_PowerUps.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
			break;
		}
	}

	/// <summary>
	/// Undoes EnableNavigationOnlyOneButton by turning both components back on for all four
	/// buttons.
	/// </summary>
	public void EnableAllNavigationButtons()
	{
		m_DailyTask.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
		m_Characters.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
		m_PowerUps.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
		m_Collections.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;

		m_DailyTask.GetComponent<Button>().enabled = true;
		m_Characters.GetComponent<Button>().enabled = true;
		m_PowerUps.GetComponent<Button>().enabled = true;
		m_Collections.GetComponent<Button>().enabled = true;
	}

	/// <summary>
	/// The default false hides navigation and makes the coin, diamond and health buttons
	/// unclickable; passing true reverses it, though EnableNavigation can still veto showing the
	/// navigation.
	/// </summary>
	public void DisableNavigationInTutorial( bool orEnable = false )
	{
		EnableNavigation(orEnable);

		m_CoinsPanel.GetComponent<Button>().enabled = orEnable;
		m_DiamondsPanel.GetComponent<Button>().enabled = orEnable;
		m_HealthButton.GetComponent<Button>().enabled = orEnable;
	}
	
	/// <summary>
	/// Rewinds the blink tween and plays it forward from the start, so repeated calls restart the
	/// blink.
	/// </summary>
	public void BlinkCoins()
	{
		m_BlinkTweenCoin.Reset();
		m_BlinkTweenCoin.Play(true);
	}

	// TEMP FOR ANDROID LOCAL MONEY MODE
	public void BlinkSurprizeBox()
	{
		m_BlinkTweenBoxes.Reset();
		m_BlinkTweenBoxes.Play(true);
	}

	/// <summary>
	/// Outside gameplay, or while the buy suggester is open, this updates the menu counter; during
	/// play it updates the collected-coin text and the coin bar.
	/// </summary>
	public void RefreshCoinValue(bool andPlaySound = false, bool noTween = false)
	{
		if (m_CoinProgressImage == null) // on game loading coin count text initialization does not exist (cant find it)
		{
			return;
		}		

		if ( !Get<Levels>().IsPlaying() || Get<DialogSuggesterToBuy>().IsOpened() )
		{
			if ( noTween )
			{
				m_CoinText.text = Defaults.GetCoinCount() + "";
			}
			else
			{
				TweenTextNumber ttn = m_CoinText.GetComponent<TweenTextNumber>();
				// The tween starts from whatever number is shown now, so the text must parse as a
				// number; Init writes it directly for that reason.
				ttn.from = float.Parse(m_CoinText.text);
				ttn.to = Defaults.GetCoinCount();
				ttn.Reset();
				ttn.enabled = true;

				// THIS EVENT CALLED EVEN WHEN NEW COIN APPEARS. WE PLAY IT IN DISTINGUISH METHOD
				if ( ttn.to > ttn.from && andPlaySound && !App.m_Instance.m_LoadedLevel  && !Get<DialogSurprizeBox>().IsOpened() )
				{
					Get<Sounds>().PlaySound( SoundClips.CoinsBarRising ); // sound to rise of counter value at main menu
				}
			}
		}
		else
		{
			m_EndlessCoins.text = Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount() + "";

			if (m_LevelCoins != 0)
			{

				// Bar width is coins over level coins times the full width, clamped. 15 of 60
				// coins on a 400-unit bar gives 100.
				m_CoinProgressImage.sizeDelta = new Vector2(Mathf.Clamp( 
                      ((Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount() * 1.0f) / m_LevelCoins) * m_MaximumCoinProgressBar, 
                      0, m_MaximumCoinProgressBar), m_CoinProgressImage.rect.height);

			}
			else
			{
				m_CoinProgressImage.sizeDelta = new Vector2( 0, m_CoinProgressImage.rect.height );
			}
		}
	}

	/// <summary>
	/// Sets both tween ends to the stored count, so a running tween lands on it instead of
	/// counting.
	/// </summary>
	public void RefreshCoinValueNoTween()
	{
		int coinNow = Defaults.GetCoinCount();

		TweenTextNumber ttn = m_CoinText.GetComponent<TweenTextNumber>();
		ttn.from = coinNow;
		ttn.to = coinNow;
		// we wont enable tween and set text directly in Update() of TweenTextNumber
	}

	// TEMP FOR ANDROID LOCAL MONEY MODE
	public void RefreshSurprizeBoxValue()
	{
		// The box count is shown with an "x" prefix, for example "x3".
		m_BoxCounterText.text = "x" + Get<DialogSurprizeBox>().GetCollectedBoxCount();
	}
	
	public float GetCoinPercent()
	{
		// Not clamped, so it exceeds 1 once more coins are collected than m_LevelCoins.
		return (Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount() * 1.0f)/ m_LevelCoins;
	}

	public float GetDistancePercent(int id)
	{
		// Uses the path length less 12 and the last computed distance without recomputing it. A
		// 512-unit path and a distance of 250 give 250 / 500 = 0.5.
		float length = Get<LevelGeneration>().m_Generator.GetPathDistance() - 12;
		return m_LastDistance[id] / length;
	}

	public int GetCollectedCoinCount()
	{
		return Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().GetCoinCount();
	}

	/// <summary>
	/// Same choice as the menu coin counter: write the stored count directly, or tween from the
	/// shown number to it.
	/// </summary>
	public void RefreshDiamondValue( bool noTween = false )
	{
		if ( noTween )
		{
			m_DiamondText.text = Defaults.GetDiamondCount() + "";
		}
		else
		{
			TweenTextNumber ttn = m_DiamondText.GetComponent<TweenTextNumber>();
			ttn.from = float.Parse(m_DiamondText.text);
			ttn.to = Defaults.GetDiamondCount();
			ttn.Reset();
			ttn.enabled = true;
		}
	}

	void ProcessHealthTimer()
	{
		// Shows "full" at full health, otherwise the time left as returned by DialogLives.
		m_HealthTimer.text = ( Get<DialogLives>().IsFullHealth() ) ? "full" : Get<DialogLives>().GetTimeleft();
		m_HealthCount.text = Get<DialogLives>().GetCurrentHealth() + "";

		// this ensure button disabled always through full health
		if ( m_HealthButton.activeSelf == Get<DialogLives>().CanPlay() )
		{
			// SetActive is called only when the state is wrong, leaving the button active exactly
			// when the player cannot play.
			m_HealthButton.SetActive( !Get<DialogLives>().CanPlay() );
		}
	}

	// *** MULTIPLAYER
	public int GetPlayerPlace(int id)
	{
		float count = GetPlayerDistance(id);
		int ahead = 0;
		for (int j = 0; j < 4; j++)
		{
			if (j != id && App.m_Instance.Get<Prefabs>().GetPlayer(j) != null)
			{
				float distance = GetPlayerDistance(j);
				if (distance > count) ahead++;
			}
		}
		return ahead + 1;
	}
	
	/// <summary>
	/// Recomputes the distance before returning it, so the result is current for this frame.
	/// </summary>
	public float GetPlayerDistance(int id)
	{
		CalcPlayerDistance(id);
		return m_LastDistance[id];
	}
	// ***

	void CalcPlayerDistance(int id)
	{
		CustomCharacterMotor ccm = Get<Prefabs>().GetPlayer(id).GetComponent<CustomCharacterMotor>();
		Vector3 curPos = new Vector3(ccm.transform.position.x, 0, ccm.transform.position.z);
		Vector3 lastSP = new Vector3(m_LastSnapPoint[id].x, 0, m_LastSnapPoint[id].z);

		// Debug line drawn 10 units above the ground between the player and the last snap point.
		Debug.DrawLine(curPos + new Vector3(0, 10, 0), lastSP + new Vector3(0, 10, 0), Color.black);
		m_SnapPointDistance[id] = Vector3.Distance(curPos, lastSP);

		if (m_LastSnapPoint[id] != ccm.GetSnapPoint())
		{
			m_LastSnapPoint[id] = ccm.GetSnapPoint();
			m_TotalDistance[id] += m_SnapPointDistance[id];
			m_SnapPointDistance[id] = 0;
		}

		// The stored distance only grows, so moving backwards never lowers the counter or the
		// bars.
		if(m_LastDistance[id] < m_SnapPointDistance[id] + m_TotalDistance[id])
		{
			m_LastDistance[id] = m_SnapPointDistance[id] + m_TotalDistance[id];
			m_DistanceText.text = GetVisableDistance( id ).ToString("f0") + "m";

			// The record badge and sound fire once per endless run, only when an earlier record
			// above zero is beaten; Reset hides the badge again.
			if( Get<Defaults>().GetEndlessDistanceRecord() < GetVisableDistance( id ) 
			   && !m_DistanceRecord.activeSelf 
			   && Get<Defaults>().GetEndlessDistanceRecord() > 0 // TO NOT PLAY SOUND FIRST TIME WE - PLAY
			   && Get<Levels>().IsPlayingEndless())
			{
				m_DistanceRecord.SetActive(true);
				Get<Sounds>().PlaySound(SoundClips.DailyRewardClaim); //NICE "ding"
			}
		}
	}

	/// <summary>
	/// Fills the race bar in multiplayer and the level bar otherwise, both from the main player's
	/// distance fraction.
	/// </summary>
	void CalcMainProgress()
	{
		int id = Get<Prefabs>().GetMainPlayerId();
		CalcPlayerDistance(id);

		if (Get<Levels>().isPlayingMultiplayer())
		{
			m_MultiplayerProgressImage.sizeDelta = new Vector2(Mathf.Clamp(GetDistancePercent(id) * m_MaximumMultiplayerProgressBar, 0, m_MaximumMultiplayerProgressBar), m_MultiplayerProgressImage.rect.height);
		}
		else
		{
			m_LevelProgressImage.sizeDelta = new Vector2(Mathf.Clamp(GetDistancePercent(id) * m_MaximumLevelProgressBar, 0, m_MaximumLevelProgressBar), m_LevelProgressImage.rect.height);
		}
	}

	// we decrease level counter for extra endless player in 2 distance 
	public int GetVisableDistance( int id )
	{
		// Shows one metre per 3 units of distance, rounded down: 100 units gives 33, or 31 in
		// endless mode.
		return ( Mathf.FloorToInt(m_LastDistance[id] / 3.0f) - ((Get<Levels>().IsPlayingEndless()) ? 2 : 0) );
	}

	public float GetDistance(int id)
	{
		return m_LastDistance[id];
	}

	/// <summary>
	/// Marks the more-apps notification as seen and hides its sign. If the wrapper shows the
	/// content, the HUD buttons stay off until EndOfMoreApps runs as its callback.
	/// </summary>
	void OpenMoreApps()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClick);
		
		Get<Notifications>().m_Watched = true;
		Get<Notifications>().HideSign( (int)NavigationButton.Type.MORE_APPS );

		if ( PSDKWrapper.TryShowMoreApps(EndOfMoreApps) )
		{
			EnableHudButtons(false);
		}
	}

	void SkipIntroOnLevelStart()
	{
		// The button hides itself first so a second tap cannot start the cancel coroutine again.
		EnableSkipIntro(false);
		Get<Sounds>().PlaySound( SoundClips.ButtonClick );

		// now skipping intro makes in other way and no black screen appear
		StartCoroutine( Get<Prefabs>().CancelIntroAnimationOnLevelStart (false) );
	}

	/// <summary>
	/// Callback passed to TryShowMoreApps; turns the HUD buttons back on.
	/// </summary>
	void EndOfMoreApps()
	{
		EnableHudButtons(true);
	}
}
