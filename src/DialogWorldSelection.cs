/*
 * Drives the scrolling world map, where a pin marks the level played last and each level button
 * starts that level. Init fills m_Buttons from the "Level{i}" children under MAP/Content, wires
 * each one to PlayLevel, paints its lock and star state, caches the map, cloud and pin transforms,
 * and places the pin from the "LastPlayed" PlayerPrefs entry. While no level is loaded or playing,
 * Update moves the clouds and either keeps the pin over its level or turns it into an arrow at the
 * screen edge. Starting a level configures a generator through LevelLoading, which also hides the
 * map.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


public class DialogWorldSelection : DialogComponentBase
{
	/// <summary>
	/// Gates PlayLevel. It is cleared while the pin moves and the screen fades so a second tap
	/// cannot start another load, and Reset sets it again.
	/// </summary>
	public bool m_EnabledClicks = true;

	/// <summary>
	/// While true, Update keeps easing the scroll toward the pin every frame, even after
	/// m_MovingToMap clears. Only Reset assigns it here.
	/// </summary>
	bool m_ForceFollowingPin = false;

	/// <summary>
	/// Set by a click on the edge-arrow pin and cleared by ProcessScrollMapToPin once the scroll
	/// reaches its target.
	/// </summary>
	bool m_MovingToMap = false;
	/// <summary>
	/// Set by MovePinToLevel and cleared only in Reset. While it is true, ProcessPinPosition leaves
	/// the pin position to the tween.
	/// </summary>
	bool m_Tweening = false;
	/// <summary>
	/// Index into m_Buttons of the level the pin sits over. It is read from PlayerPrefs and capped
	/// at 99.
	/// </summary>
	int m_LastPlayed = 0;

	RectTransform m_MapObject;
	RectTransform m_BackgroundParalax;
	RectTransform m_ForegroundParalax;
	RectTransform m_Pin;

	// Buttons on the UI
	List<Transform> m_Buttons = new List<Transform>();


	/// <summary>
	/// The order matters. FindLevelButtons sets m_Dialog and fills m_Buttons, FindUIElements needs
	/// m_Dialog to find the pin, and SetPlayerPin needs both.
	/// </summary>
	public override void Init()
	{
		m_GUI = GameObject.Find("GUIMap");
		FindLevelButtons();
		FindUIElements();
		SetPlayerPin();
	}

	//---------------------------------------------------------------------------------------------------
	// after init, here we scroll to pin
	public override void LateInit()
	{
		ScrollMapToPin();
	}

	//---------------------------------------------------------------------------------------------------
	// call go to pin on reset, should settup pin position
	public override void Reset()
	{
		ShowDialog(true);
		for (int i=0; i<Get<Prefabs>().m_Levels.Length; i++)
		{
			// Every button is repainted because stars and locks may have changed since the map was
			// last shown.
			ApplyLevelVisual(i);
		}
		SetPlayerPin();
		UpdatePinIcon();
		ScrollMapToPin(); 
		
		m_EnabledClicks = true;
		m_Tweening = false;
		m_ForceFollowingPin = false;

		// Restores the upright (0,50) offset that ProcessPinPosition uses when the level is on
		// screen.
		TweenAnchorPosition pinParent = m_Pin.transform.Find("Parent").GetComponentInParent<TweenAnchorPosition>();
		pinParent.to = new Vector3(0, 50, 0);
	}

	//---------------------------------------------------------------------------------------------------
	void Update()
	{
		// Parallax and pin tracking run only on the map: no level loaded, none playing, no intro
		// running.
		if (!App.m_Instance.m_LoadedLevel && !Get<Levels>().IsPlaying()  && !AppIntroController.instance)
		{
			ProcessParalax();
			ProcessPinPosition();
		}

		// The scroll easing sits outside the map check, so it also runs whenever either flag is
		// set.
		if (m_MovingToMap || m_ForceFollowingPin)
			ProcessScrollMapToPin();
	}

	//---------------------------------------------------------------------------------------------------
	public override void ShowDialog(bool value) 
	{
		m_DialogOpened = value;
		if (value)
		{
			// value is true in this branch, so DeactivateAll always receives false.
			DeactivateAll(!value);
		}
		else
		{
			// The exit delegate fires before the dialog object is deactivated.
			CallExitDelegate();
		}
		m_Dialog.SetActive(value);
	}

	/// <summary>
	/// Toggles the MAP object directly, without touching m_DialogOpened or the exit delegate. The
	/// default argument hides it.
	/// </summary>
	public void TempShowDialog(bool show = false)
	{
		Debug.Log("TempShowDialog");
		m_GUI.transform.Find("MAP").gameObject.SetActive(show);
	}

	public bool IsMapEnabled()
	{
		return m_GUI.transform.Find("MAP").gameObject.activeSelf;
	}

	//---------------------------------------------------------------------------------------------------
	// starts new level
	public void LoadLevel(int index)
	{
		LevelLoading(Get<Prefabs>().m_Levels[index], index, Get<LevelGeneration>());
		Get<HUD>().StartLevel();
		// SetPlayerPin reads this saved index the next time the map opens.
		PlayerPrefs.SetInt("LastPlayed", index);
	}

	public void LoadMultiplayer(int kingdom)
	{
		Get<MultiplayerGeneration>().SetKingdom(kingdom);
		// Multiplayer always passes level index 0 and its own level asset.
		LevelLoading(Get<Prefabs>().m_MultiplayerLevel, 0, Get<MultiplayerGeneration>());
		Get<HUD>().StartMultiplayerLevel();
	}

	public void LoadEndlessLevel()
	{
		// Spends one TicketToRabbitHole item before the endless level is generated.
		Get<Defaults>().DecreaseItemCount("TicketToRabbitHole", 1);
		LevelLoading(Get<Prefabs>().m_EndlessLevel, 0, Get<EndlessGeneration>());
		Get<HUD>().StartEndlessLevel();
	}

	//---------------------------------------------------------------------------------------------------
	// when dialog is shown and game ended - opens the dialog next level. / first open
	public void OpenMapForNextLevel(int level)
	{
		// The pin snaps to the level played last and the map shows with clicks disabled. After the
		// fade ends, the rate dialog, the buy suggester or the pin move follows. The pin move then
		// fades to black and loads the level. In the rate-dialog branch this method moves no pin
		// and loads no level.
		App.m_Instance.m_LoadedLevel = false;

		m_EnabledClicks = false;
		SetPlayerPin();
		ScrollMapToPin();
		ShowDialog(true);
		Get<HUD>().EnableMapCountersBetweenLevels(false);
		Get<HUD>().EnableNavigation(false);
		// Repaints the button for level - 1, for example button 4 when level is 5.
		ApplyLevelVisual(level - 1);

		Get<GUIFader>().SetFadeToAlpha();

		// The coin, diamond and health counters are shown only when the buy suggester will appear
		// and the rate dialog will not.
		if (Get<DialogSuggesterToBuy>().ShouldShowDialog() && !Get<DialogRateMe>().ShouldShowRateDialog())
		{
			Get<HUD>().EnableTotalCoins(true);
			Get<HUD>().EnableTotalDiamonds(true);
			Get<HUD>().EnableHealthPanel(true);
			Get<HUD>().RefreshCoinValueNoTween();
		}
		
		Get<GUIFader>().SetFadeEndDelegate(() =>
		{
			if (Get<DialogRateMe>().ShouldShowRateDialog())
			{
				Get<DialogRateMe>().ShowDialog(true);
			}
			else if(Get<DialogSuggesterToBuy>().ShouldShowDialog())
			{
				Get<DialogSuggesterToBuy>().ShowDialog(true);
				Get<DialogSuggesterToBuy>().SetActionAfterDialog(()=>
				{
					OpenMapForNextLevelMovePinToLevel(level);
				});
			}
			else
			{
				OpenMapForNextLevelMovePinToLevel(level);
			}
		});
	}

	void OpenMapForNextLevelMovePinToLevel(int level)
	{
		// Once the pin tween finishes, the screen fades to black, and only when that fade ends
		// does the interstitial and level load start.
		MovePinToLevel(level, ()=>
		{
			Get<GUIFader>().SetFadeToBlack();
			Get<GUIFader>().SetFadeEndDelegate(()=>
			{
				m_App.ShowInterstitialAndLoadLevel(level);
			});
		});
	}

	//---------------------------------------------------------------------------------------------------
	public void UpdatePinIcon()
	{
		string currentChar = Get<DialogCharacterSelection>().GetCurrentCharacterID();

		Transform parent = m_Pin.transform.Find("Parent");
		foreach(Transform child in parent)
		{
			// The Boarder child stays as it is. Every other child is a character icon, shown only
			// when its name matches the current character ID.
			if (child.name != "Boarder")
				child.gameObject.SetActive(child.name == currentChar);
		}
	}

	public void MakePinVisible(bool value)
	{
		m_Pin.transform.Find("Parent").gameObject.SetActive(value);
	}


	//---------------------------------------------------------------------------------------------------
	// set the map scroll
	void ScrollMapToPin()
	{
		// Example: contentWidth 4000, dialogWidth 1000. A button at x 2000 gives targetScroll 0.5
		// and an offset of (500-500)/4000 = 0, so 0.5. A button at x 1000 gives 0.25 -
		// (500-250)/4000 = 0.1875.
		float dialogWidth = m_Dialog.GetComponent<RectTransform>().rect.size.x;
		float contentWidth = m_Dialog.transform.Find("Content").GetComponent<RectTransform>().rect.width;
		float targetScroll = m_Buttons[m_LastPlayed].GetComponent<RectTransform>().anchoredPosition.x / contentWidth;
		float targetLevelPosition = (targetScroll - (dialogWidth/2f - targetScroll*dialogWidth)/contentWidth);
		
		m_Dialog.GetComponent<ScrollRect>().horizontalNormalizedPosition = targetLevelPosition;
	}
	// same as above, but move smoothly
	void ProcessScrollMapToPin()
	{
		float dialogWidth = m_Dialog.GetComponent<RectTransform>().rect.size.x;
		float contentWidth = m_Dialog.transform.Find("Content").GetComponent<RectTransform>().rect.width;
		float targetScroll = m_Buttons[m_LastPlayed].GetComponent<RectTransform>().anchoredPosition.x / contentWidth;
		float targetLevelPosition = (targetScroll - (dialogWidth/2f - targetScroll*dialogWidth)/contentWidth);
		
		float currentScrollNormalized = m_Dialog.GetComponent<ScrollRect>().horizontalNormalizedPosition;
		// The step is capped at deltaTime/3, so at most a third of the normalized range scrolls
		// per second.
		m_Dialog.GetComponent<ScrollRect>().horizontalNormalizedPosition = Mathf.MoveTowards(currentScrollNormalized, targetLevelPosition, Time.deltaTime/3f);

		// Also stops when the target lies at or past an end and the scroll has already reached
		// that end.
		if (Mathf.Abs(currentScrollNormalized - targetLevelPosition) < 0.005f || (currentScrollNormalized<=0 && targetLevelPosition<=0) || (currentScrollNormalized>=1 && targetLevelPosition>=1))
			m_MovingToMap = false;
	}

	// just set the pin icon under current level icon
	void SetPlayerPin()
	{
		// Defaults to level 0 when no key is saved.
		m_LastPlayed = 0;
		if (PlayerPrefs.HasKey("LastPlayed"))
			m_LastPlayed = PlayerPrefs.GetInt("LastPlayed");
		if (m_LastPlayed > 99)
			m_LastPlayed = 99;
		// For an index outside m_Buttons, the pin keeps its previous position.
		if (m_LastPlayed < m_Buttons.Count)
			m_Pin.anchoredPosition = m_Buttons[ m_LastPlayed ].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 150);
	}

	//---------------------------------------------------------------------------------------------------
	// when pressed level - move pin below it
	void MovePinToLevel(int level, UITweener.OnFinished del=null)
	{
		// Tweens the pin from where it is to 150 above the target button. A supplied callback runs
		// once and then removes itself from onFinished.
		TweenAnchorPosition pinForwardTween = m_Pin.GetComponent<TweenAnchorPosition>();
		pinForwardTween.from = m_Pin.anchoredPosition;
		pinForwardTween.to = m_Buttons[level].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 150);


		if (del!=null)
			pinForwardTween.onFinished = ()=>
			{
					del();
					pinForwardTween.onFinished = null;
			};

		pinForwardTween.Reset();
		pinForwardTween.enabled = true;
		m_Tweening = true;
	}

	// process the pin logic. if pin not visible - it will showw arrow type pin
	void ProcessPinPosition()
	{
		if (m_Tweening)
		{
			// While tweening, only the border rotation eases back to 0 degrees, at up to 400
			// degrees per second.
			var boarder = m_Pin.transform.Find("Parent/Boarder").GetComponent<RectTransform>();
			boarder.localEulerAngles = new Vector3(0, 0, Mathf.MoveTowardsAngle(boarder.localEulerAngles.z, 0, Time.deltaTime * 400f));

			return;
		}
		
		// The left tenth of the screen is excluded: at width 1920, x runs from 192 and the right
		// edge is still 1920.
		Rect safeZone = new Rect(Screen.width/10, 0, Screen.width  - Screen.width/10, Screen.height);
		Vector3[] selectedLVLWorldSpace = new Vector3[4];
		m_Buttons[ m_LastPlayed ].GetComponent<RectTransform>().GetWorldCorners(selectedLVLWorldSpace);

		// calculate the visibility of current selected pin, toggle visibility
		bool pinVisibleCompletely = true;
		float angle = 0;
		// All four corners must lie inside the zone, and the loop stops at the first corner
		// outside it.
		foreach (var worldCorner in selectedLVLWorldSpace) 
		{
			pinVisibleCompletely = safeZone.Contains(worldCorner);
			if (!pinVisibleCompletely)
				break;
		}

		TweenAnchorPosition pinParent = m_Pin.transform.Find("Parent").GetComponentInParent<TweenAnchorPosition>();
		if (!pinParent) return;
		if (!pinVisibleCompletely)
		{
			// Corner 0 is the bottom-left corner. Below x 200 the level is off to the left, so the
			// arrow offset is (50,0) with angle -90. Otherwise it is off to the right.
			if (selectedLVLWorldSpace[0].x < 200f)
			{
				if (pinParent != null) pinParent.to =  new Vector3(50f, 0, 0);
				angle = -90;
			}
			else
			{
				if (pinParent != null) pinParent.to =  new Vector3(-50f, 0, 0);
				angle = 90;
			}
		}
		else
		{
			if (pinParent != null) pinParent.to =  new Vector3(0, 50f, 0);
		}

		var pinBoarder = m_Pin.transform.Find("Parent/Boarder").GetComponent<RectTransform>();
		pinBoarder.localEulerAngles = new Vector3(0, 0, Mathf.MoveTowardsAngle(pinBoarder.localEulerAngles.z, angle, Time.deltaTime * 400f));
		
		// The pin is clickable only while it acts as an edge arrow, and a click sets
		// m_MovingToMap.
		m_Pin.GetComponent<CanvasGroup>().interactable = !pinVisibleCompletely;
		m_Pin.GetComponent<CanvasGroup>().blocksRaycasts = !pinVisibleCompletely;

		// if not visible - move it in uppder position (like paralax)
		if (!pinVisibleCompletely)
		{
			float currentScrollNormalized = m_Dialog.GetComponent<ScrollRect>().horizontalNormalizedPosition;
			// Assumes a view width of 1536 times the aspect ratio. (mapWidth - viewWidth)*scroll
			// gives the view's left edge in content space, plus 350 on the left or viewWidth-145
			// on the right. At 1920x1080 the view is about 2731, so the right offset is about
			// 2586.
			m_Pin.anchoredPosition = new Vector2((m_MapObject.rect.width - 1536f * Screen.width  / Screen.height) * currentScrollNormalized + (angle < 0 ? 350f : 1536f * Screen.width  / Screen.height - 145f), m_Pin.anchoredPosition.y);
		}
		else // if visible - move it under base level
		{
			m_Pin.anchoredPosition = m_Buttons[ m_LastPlayed ].GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 150);
		}
	}

	// jst a fake pasalax, very simple, just move
	void ProcessParalax()
	{
		// The clouds follow the content's x at 0.4 and 1.3 times, giving slower and faster layers.
		m_BackgroundParalax.anchoredPosition = new Vector2(m_MapObject.anchoredPosition.x*0.4f, 0);
		m_ForegroundParalax.anchoredPosition = new Vector2(m_MapObject.anchoredPosition.x*1.3f, 0);
	}

	//---------------------------------------------------------------------------------------------------
	// populate the map by level items
	public void CreateLevelButtons()
	{
		// Clones the hidden reference once per Constants.m_LevelCount, names each clone "Level{i}"
		// for FindLevelButtons, and copies the position of the matching LVL{i} marker. The label
		// shows i+1.
		m_GUI = GameObject.Find("GUIMap");
		m_Dialog = m_GUI.transform.Find("MAP").gameObject;

		GameObject reference = m_Dialog.transform.Find("Content/LevelButtonReference").gameObject;
		for (int i=0; i<Constants.m_LevelCount; i++)
		{
			Button lvlButton = GameObject.Instantiate(reference).GetComponent<Button>();
			lvlButton.gameObject.SetActive(true);
			lvlButton.transform.SetParent(m_Dialog.transform.Find("Content"), false);
			lvlButton.name = "Level" + i;
			lvlButton.GetComponent<RectTransform>().anchoredPosition = m_Dialog.transform.Find("Content/LevelButtons/LVL" + i).GetComponent<RectTransform>().anchoredPosition;
			lvlButton.transform.Find("Text").GetComponent<Text>().text = (i+1).ToString();
		}
	}

	public void FindLevelButtons()
	{
		m_Dialog = m_GUI.transform.Find("MAP").gameObject;

		GameObject reference = m_Dialog.transform.Find("Content/LevelButtonReference").gameObject;
		Transform holder = m_Dialog.transform.Find("Content");
		for (int i=0; i<Get<Prefabs>().m_Levels.Length; i++)
		{
			// The local copy gives each listener its own index rather than the final value of i.
			int levelIndex = i;
			Button lvlButton = holder.Find("Level"+i).GetComponent<Button>();
			// Clearing the listeners first keeps repeated calls from stacking PlayLevel handlers.
			lvlButton.onClick.RemoveAllListeners();
			lvlButton.onClick.AddListener(()=>
			{
				PlayLevel(levelIndex);
			});
			m_Buttons.Add(lvlButton.transform);
			ApplyLevelVisual(i);
		}
	}

	public void SetupTutorialHelpFinger(bool enable)
	{
		m_Dialog.transform.Find("Content/Level0/TutorialFinger").gameObject.SetActive(enable);
	}

	void FindUIElements()
	{
		m_MapObject = m_Dialog.transform.Find("Content").GetComponent<RectTransform>();
		m_BackgroundParalax = m_Dialog.transform.Find("Clouds").GetComponent<RectTransform>();
		m_ForegroundParalax = m_Dialog.transform.Find("ForegroundClouds").GetComponent<RectTransform>();
		m_Pin = m_Dialog.transform.Find("Content/Pin").GetComponent<RectTransform>();
		// Moves the pin to the last child of Content so it draws above the level buttons.
		m_Pin.SetAsLastSibling();

		Button pinButton = m_Pin.GetComponent<Button>();
		pinButton.onClick.RemoveAllListeners();
		pinButton.onClick.AddListener(()=>
		{
			m_MovingToMap = true;
		});
	}

	//---------------------------------------------------------------------------------------------------
	// show locks and stars of the level button
	void ApplyLevelVisual(int i)
	{
		int count = Get<Levels>().GetStartCount(i);
		bool locked = Get<Levels>().IsLevelLocked(i); 
		// The next index is clamped, so the last level compares with itself. Rays then mark only
		// an unlocked level whose successor is locked.
		bool nextLocked = Get<Levels>().IsLevelLocked(Mathf.Clamp(i+1, 0, Get<Prefabs>().m_Levels.Length - 1));

		m_Buttons[i].Find("StarOFF1").gameObject.SetActive(!locked);
		m_Buttons[i].Find("StarOFF2").gameObject.SetActive(!locked);
		m_Buttons[i].Find("StarOFF3").gameObject.SetActive(!locked);
		m_Buttons[i].Find("Locked").gameObject.SetActive(locked);
		m_Buttons[i].Find("UnLocked").gameObject.SetActive(!locked);

		// Example: a count of 2 lights the first two StarON objects and leaves the third off.
		m_Buttons[i].Find("StarOFF1/StarON").gameObject.SetActive(count > 0);
		m_Buttons[i].Find("StarOFF2/StarON").gameObject.SetActive(count > 1);
		m_Buttons[i].Find("StarOFF3/StarON").gameObject.SetActive(count > 2);

		m_Buttons[i].Find("Rays").gameObject.SetActive( !locked && nextLocked);
	}

	//---------------------------------------------------------------------------------------------------
	// apply level parameters parameters
	void LevelLoading(GenerationItemsSO level, int levelIndex, GenerationBase generator)  // can be used in multiplayer. its ok.
	{
		// Multiplayer uses the exact time scale setter, while every other generator uses
		// SetTimeScale.
		if (generator is MultiplayerGeneration)
			generator.SetExactTimeScale(level.m_Speed);  // dont want to mess with calculating tap time elsewhere
		else
			generator.SetTimeScale(level.m_Speed);

		generator.SetDifficulty(level.m_Difficulty);
		generator.SetLevel(level);
		generator.SetLevelIndex(levelIndex);

		generator.Generate();

		ShowDialog(false);    // hide map

		// The debug platform tracker is reinitialized and rewound to index 0 after each
		// generation.
		DebugCurrentPlatform.m_Instance.Init();
		DebugCurrentPlatform.m_Instance.index = 0;
	}

	// start play by pressing button
	void PlayLevel(int level)
	{
		if (m_EnabledClicks)
		{
			// Holding LeftAlt bypasses the lock check.
			if (!Get<Levels>().IsLevelLocked(level) || Input.GetKey(KeyCode.LeftAlt))
			{
				Get<Sounds>().PlaySound(SoundClips.ButtonClick);

				// Without lives, the lives dialog opens and closes the others, and clicks stay
				// enabled.
				if (Get<DialogLives>().CanPlay())
				{
					Get<Defaults>().m_CurrentNavigationTutorialMode = Defaults.NavigationOrder.Nothing;

					m_EnabledClicks = false;
					MovePinToLevel(level);
					Get<GUIFader>().SetFadeToBlack();
					Get<GUIFader>().SetFadeEndDelegate(()=>
					{
						m_App.ShowInterstitialAndLoadLevel(level);
					});
				}
				else
				{
					Get<DialogLives>().ShowDialog(true, closeOthers:true);
				}
			}
		}
	}

}
