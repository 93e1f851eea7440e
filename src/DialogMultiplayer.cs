/*
 * Runs a simulated four-slot multiplayer lobby. Slot 0 is the local player, and slots 1 to 3 are
 * filled with fake opponents that get random characters, skins and names during a five-second
 * countdown; the dialog then closes itself and opens level selection. Init finds the slot widgets
 * and the hidden template models, and starts a looping HUD ribbon that scrolls the ribbon's
 * original text. ShowDialog resets the slots and starts Play, which drives SimulateAIGeneration
 * and CheckCharacter; SetCharacter then clones a template model into a slot. The public getters
 * expose the per-slot arrays, indexed 0 to 3.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogMultiplayer : DialogComponentBase
{
	/// <summary>
	/// Handle of the running ribbon loop. TryStopRoutine stops and clears it, and
	/// LoopDialogRibbonTexts replaces it on each pass.
	/// </summary>
	private UnityEngine.Coroutine m_TextsRoutine;
	/// <summary>
	/// Handle of the countdown, kept so that a new opening can stop an older countdown.
	/// </summary>
	private UnityEngine.Coroutine m_PlayRoutine;
	/// <summary>
	/// Word pool for fake opponent names. CheckCharacter joins an optional word, a word and two
	/// digits.
	/// </summary>
	private string[] _randomNames =
	{
		"John",
		"Jim",
		"Alex",
		"Peter",
		"Anna",
		"Lucy",
		"Jon",
		"Boy",
		"Girl",
		"Super",
		"Ed",
		"Andrew",
		"Diana",
		"Fred",
		"Blues",
		"Rock",
		"Jack",
		"Mich",
		"Stan",
		"Ice",
		"Cold",
		"Noah",
		"Ethan",
		"Oscar",
		"Thomas",
		"Charlie",
		"Jacob",
		"Lucas",
		"Jake",
		"Edward",
		"Max",
		"Dave",
		"David",
		"Sam",
		"Kian",
		"Maria",
		"Julia",
		"Sara",
		"Violet",
		"Red",
		"Green",
		"Blue",
		"Eliza",
	};
	/// <summary>
	/// Per-slot state sized for four slots, with index 0 as the local player. In FindUI and
	/// FindCards, slot indices map to the UI objects Character0, Character2, Character3 and
	/// Character1, in that order.
	/// </summary>
	private int[] _characterIDs = new int[4];
	private string[] _names = new string[4];
	private GameObject[] _marks = new GameObject[4];
	private GameObject[] _questions = new GameObject[4];
	/// <summary>
	/// Slot 0 is always set to true. Slots 1 to 3 become true when SimulateAIGeneration connects
	/// them.
	/// </summary>
	private bool[] _isConnected = new bool[4];
	private GameObject[] _characters = new GameObject[4];
	private Text[] _nameTexts = new Text[4];
	private UnityEngine.UI.Text m_HUDInfoSlidingText;
	private int[] _skins = new int[4];
	/// <summary>
	/// Hidden template models found once in FindCards. SetCharacter clones them, and it also uses
	/// each template's parent as the container for the slot with the matching index.
	/// </summary>
	private GameObject _aliceCard;
	private GameObject _madCard;
	private GameObject _queenCard;
	private GameObject _catCard;
	/// <summary>
	/// Local positions of the templates, read before the templates are hidden and reused to place
	/// the clones.
	/// </summary>
	private Vector3[] _offsets = new Vector3[4];
	private Text _status;
	private string[] _textsToDisplay;
	/// <summary>
	/// Set only while Play closes the dialog, so that closing does not start menu music just before
	/// level selection opens.
	/// </summary>
	private bool _dontPlayMenuMusic;
	/// <summary>
	/// Set on close. Play checks it after every wait and then stops without opening level
	/// selection.
	/// </summary>
	private bool isCanceled;

	/// <summary>
	/// FindUI must run before LoopDialogRibbonTexts, because it captures the ribbon text that the
	/// loop scrolls.
	/// </summary>
	public override void Init()
	{
		FindNavigation("Multiplayer", "HUD/");
		FindDialog("Multiplayer", "DIALOGS/");
		FindUI();
		FindCards();
		LoopDialogRibbonTexts();
		base.Init();
	}

	/// <summary>
	/// When no level is loaded, the ribbon restarts from its first text. Inside a level, it is only
	/// stopped and blanked.
	/// </summary>
	public override void Reset()
	{
		if (!App.m_Instance.m_LoadedLevel)
		{
			ResetDialogRibbonTexts();
		}
		else
		{
			TryStopRoutine();
		}
	}

	public string GetPlayerName(int index)
	{
		return _names[index];
	}

	public string GetPlayerCharacter(int index)
	{
		return Get<DialogCharacterSelection>().GetKeyByID(GetPlayerCharacterID(index));
	}

	public int GetPlayerCharacterID(int index)
	{
		return _characterIDs[index];
	}

	public int GetPlayerSkin(int index)
	{
		return _skins[index];
	}

	public bool IsConnected(int index)
	{
		return _isConnected[index];
	}

	public override void ShowDialog(bool value)
	{
		base.ShowDialog(value);
		if (value)
		{
			TabTale.Plugins.PSDK.PsdkSingleton<PSDKWrapper>.Instance.LogNonTimedEvent("MultiplayerButton", "UserLevel", (Levels.GetMaxUnlockedLevel() + 1).ToString());
			StartCoroutine(Get<HUD>().EnableMultiplayerButtonNotification(false));
			Get<Sounds>().PlayMusic(MusicClips.LobbyMusic);
			// IDs are reset to -1 first, and no Random.Range result equals -1. As a result, the
			// neighbour checks in CheckCharacter ignore slots not yet filled since this opening.
			for (int j = 0; j < 4; j++)
			{
				_characterIDs[j] = -1;
			}

			for (int i = 0; i < 4; i++)
			{
				// Fills slot 0 with the local player and marks the other slots as waiting.
				CheckCharacter(i, i == 0);
			}

			// A Play still waiting from an earlier opening would see the flag reset, so it is stopped.
			isCanceled = false;
			if (m_PlayRoutine != null)
			{
				StopCoroutine(m_PlayRoutine);
			}

			m_PlayRoutine = StartCoroutine(Play());
		}
		else
		{
			// Tells a running Play to stop at its next step.
			isCanceled = true;
			if (!_dontPlayMenuMusic)
			{
				Get<Sounds>().PlayMusic(MusicClips.MenuMusic);
			}
		}
	}

	/// <summary>
	/// Slot 0 always takes the player's chosen character, skin 0 and the name "You", whatever
	/// isConnected says. For other slots, a character and skin are picked only when the slot
	/// changes from disconnected to connected, while the name is re-rolled on every connected call.
	/// </summary>
	private void CheckCharacter(int index, bool isConnected)
	{
		if (index == 0)
		{
			_isConnected[index] = true;
			_characterIDs[index] = Get<DialogCharacterSelection>().GetCharacterID();
			_names[index] = "You";
			_nameTexts[index].text = "You";
			_skins[index] = 0;
			_marks[index].SetActive(true);
			SetCharacter(index, GetPlayerCharacter(index));
			if (_questions[index] != null)
			{
				_questions[index].SetActive(false);
			}

			return;
		}

		var wasConnected = _isConnected[index];
		_isConnected[index] = isConnected;
		if (_isConnected[index])
		{
			_marks[index].SetActive(true);
			if (!wasConnected)
			{
				var lastID = _characterIDs[index];
				_characterIDs[index] = UnityEngine.Random.Range(0, Constants.m_PlayerCount);
				// Rerolls until the ID differs from the left neighbour, from the right neighbour
				// if one exists, and from the slot's previous ID. Because && binds tighter than
				// ||, the index + 1 bound check guards the array access for slot 3.
				while (_characterIDs[index] == _characterIDs[index - 1] || index + 1 < _characterIDs.Length && _characterIDs[index] == _characterIDs[index + 1] || _characterIDs[index] == lastID)
				{
					_characterIDs[index] = UnityEngine.Random.Range(0, Constants.m_PlayerCount);
				}

				// The skin counts how many other connected slots share this character, so that
				// duplicates look different. For example, if slot 0 holds ID 2 and slot 2 then
				// draws 2, slot 2 gets skin 1.
				_skins[index] = 0;
				for (int j = 0; j < 4; j++)
				{
					if (j != index && _isConnected[j] && _characterIDs[j] == _characterIDs[index])
					{
						_skins[index]++;
					}
				}

				SetCharacter(index, GetPlayerCharacter(index));
			}

			var tags = string.Empty;
			// Range(0, 10) > 2 holds for 7 of its 10 values and adds a prefix word. Range(1, 9)
			// yields 1 to 8, so names look like "IceCold48" or "Rock15".
			if (UnityEngine.Random.Range(0, 10) > 2)
			{
				tags = _randomNames[UnityEngine.Random.Range(0, _randomNames.Length)];
			}

			_names[index] = tags + _randomNames[UnityEngine.Random.Range(0, _randomNames.Length)] + UnityEngine.Random.Range(1, 9) + UnityEngine.Random.Range(1, 9);
			_nameTexts[index].text = _names[index];
			if (_questions[index] != null)
			{
				_questions[index].SetActive(false);
			}
		}
		else
		{
			// The model is only hidden here. Because the slot then counts as newly connected,
			// SetCharacter destroys the model on the next connection.
			_marks[index].SetActive(false);
			_nameTexts[index].text = "Waiting...";
			if (_characters[index] != null)
			{
				_characters[index].SetActive(false);
			}

			if (_questions[index] != null)
			{
				_questions[index].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Replaces the slot's model with a clone of the template for the given key, copying the
	/// template's scale, rotation and stored position, and then applies the slot's skin. With an
	/// unknown key, the old model is already destroyed, so the slot is left empty.
	/// </summary>
	private void SetCharacter(int index, string type)
	{
		if (_characters[index] != null)
		{
			Destroy(_characters[index]);
			_characters[index] = null;
		}

		GameObject go = null;
		var offset = new Vector3(0f, 0f, 0f);
		var scale = new Vector3(1f, 1f, 1f);
		var rotation = UnityEngine.Quaternion.identity;
		switch (type)
		{
			case "Character_Alice":
				scale = _aliceCard.transform.localScale;
				rotation = _aliceCard.transform.localRotation;
				go = UnityEngine.Object.Instantiate(_aliceCard);
				offset = _offsets[0];
				break;
			case "Character_MadHatter":
				scale = _madCard.transform.localScale;
				rotation = _madCard.transform.localRotation;
				go = UnityEngine.Object.Instantiate(_madCard);
				offset = _offsets[1];
				break;
			case "Character_Queen":
				scale = _queenCard.transform.localScale;
				rotation = _queenCard.transform.localRotation;
				go = UnityEngine.Object.Instantiate(_queenCard);
				offset = _offsets[2];
				break;
			case "Character_Cat":
				scale = _catCard.transform.localScale;
				rotation = _catCard.transform.localRotation;
				go = UnityEngine.Object.Instantiate(_catCard);
				offset = _offsets[3];
				break;
			default:
				return;
		}

		Get<Prefabs>().SetSkin(go, type, _skins[index]);
		Transform parent = null;
		// The parent is chosen by slot index, not by character. This puts the clone in its slot's
		// container (for example, index 1 goes under Character2), matching the slot order in
		// FindUI.
		switch (index)
		{
			case 0:
				parent = _aliceCard.transform;
				break;
			case 1:
				parent = _madCard.transform;
				break;
			case 2:
				parent = _queenCard.transform;
				break;
			case 3:
				parent = _catCard.transform;
				break;
		}

		go.transform.parent = parent.parent;
		go.transform.localPosition = offset;
		go.transform.localRotation = rotation;
		go.transform.localScale = scale;
		// Clones of the inactive templates start inactive, so they have to be activated here.
		go.SetActive(true);
		_characters[index] = go;
	}

	private void FindCards()
	{
		// Uses the same slot order as FindUI. Positions are stored before the templates are
		// hidden, so that only the clones are ever visible.
		_aliceCard = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character0/Model");
		_madCard = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character2/Model");
		_queenCard = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character3/Model");
		_catCard = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character1/Model");
		_offsets[0] = _aliceCard.transform.localPosition;
		_offsets[1] = _madCard.transform.localPosition;
		_offsets[2] = _queenCard.transform.localPosition;
		_offsets[3] = _catCard.transform.localPosition;
		_aliceCard.SetActive(false);
		_madCard.SetActive(false);
		_queenCard.SetActive(false);
		_catCard.SetActive(false);
	}

	private void FindUI()
	{
		_marks[0] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character0/Mark");
		_marks[1] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character2/Mark");
		_marks[2] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character3/Mark");
		_marks[3] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character1/Mark");
		_nameTexts[0] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character0/Name/Text").GetComponent<Text>();
		_nameTexts[1] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character2/Name/Text").GetComponent<Text>();
		_nameTexts[2] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character3/Name/Text").GetComponent<Text>();
		_nameTexts[3] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character1/Name/Text").GetComponent<Text>();
		_questions[0] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character0/question (2)");
		_questions[1] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character2/question (1)");
		_questions[2] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character3/question");
		_questions[3] = GameObject.Find("GUI/DIALOGS/Multiplayer/ScrollRect/Content/Character1/question (1)");
		_status = GameObject.Find("GUI/DIALOGS/Multiplayer/Status").GetComponent<Text>();
		m_HUDInfoSlidingText = GameObject.Find("GUI/HUD/Multiplayer/DistanceTextHolder/Mask/InfoText").GetComponent<Text>();
		// Captures the ribbon's current text as its only entry. TryStopRoutine later blanks the
		// label, so this copy is what the loop keeps showing.
		_textsToDisplay = new string[]
		{
			m_HUDInfoSlidingText.text,
		};
	}

	/// <summary>
	/// On each call, every waiting slot connects with a 2 in 10 chance (Range(0, 10) &gt;= 8). Once
	/// timeLeft is under 2.5, all waiting slots connect, so the lobby is full before the countdown
	/// ends.
	/// </summary>
	private void SimulateAIGeneration(float timeLeft)
	{
		for (int i = 1; i < 4; i++)
		{
			if (!_isConnected[i])
			{
				var generation = UnityEngine.Random.Range(0, 10) >= 8;
				if (timeLeft < 2.5f)
				{
					generation = true;
				}

				if (generation)
				{
					CheckCharacter(i, true);
				}
			}
		}
	}

	/// <summary>
	/// Counts down 5 seconds in 0.25-second steps, at most 20 of them. After each wait, it
	/// simulates joins using the time left before that step is subtracted. For example, the call
	/// with 2.25 is the first one under 2.5, and it fills every remaining slot.
	/// </summary>
	private IEnumerator Play()
	{
		float timeLeft = 5f;
		float step = 0.25f;
		while (timeLeft > 0f)
		{
			// Each label covers one second: timeLeft from 4.25 to 5 shows "5 sec", and from 0.25
			// to 1 shows "1 sec".
			if (timeLeft > 4f)
			{
				_status.text = "Select map in 5 sec";
			}
			else if (timeLeft > 3f)
			{
				_status.text = "Select map in 4 sec";
			}
			else if (timeLeft > 2f)
			{
				_status.text = "Select map in 3 sec";
			}
			else if (timeLeft > 1f)
			{
				_status.text = "Select map in 2 sec";
			}
			else if (timeLeft > 0f)
			{
				_status.text = "Select map in 1 sec";
			}

			yield return new WaitForSeconds(step);
			if (isCanceled)
			{
				break;
			}

			SimulateAIGeneration(timeLeft);
			timeLeft -= step;
		}

		if (!isCanceled)
		{
			Get<Sounds>().PlaySound(SoundClips.ButtonClick);
			// Suppresses menu music for this close only, then clears the flag so that later manual
			// closes still play it.
			_dontPlayMenuMusic = true;
			ShowDialog(false);
			_dontPlayMenuMusic = false;
			Get<DialogLevelSelect>().ShowDialog(true);
		}
	}

	private void ResetDialogRibbonTexts()
	{
		TryStopRoutine();
		LoopDialogRibbonTexts();
	}

	/// <summary>
	/// When a loop is recorded, stops it, blanks the label, and disables and rewinds its tweener.
	/// When no loop is recorded, it does nothing.
	/// </summary>
	private void TryStopRoutine()
	{
		if (m_TextsRoutine != null)
		{
			if (m_TextsRoutine != null)
			{
				StopCoroutine(m_TextsRoutine);
			}

			m_TextsRoutine = null;
			m_HUDInfoSlidingText.text = string.Empty;
			m_HUDInfoSlidingText.GetComponent<TweenAnchorPosition>().enabled = false;
			m_HUDInfoSlidingText.GetComponent<TweenAnchorPosition>().Reset();
		}
	}

	private void LoopDialogRibbonTexts()
	{
		m_TextsRoutine = StartCoroutine(ShowArrayOfTexts(_textsToDisplay));
	}

	/// <summary>
	/// Scrolls each text leftward in two legs at 170 units per second, then restarts itself, so it
	/// keeps running until TryStopRoutine stops it.
	/// </summary>
	private IEnumerator ShowArrayOfTexts(string[] textsToDisplay)
	{
		Text infoText = m_HUDInfoSlidingText;
		var tweener = infoText.GetComponent<TweenAnchorPosition>();
		// A tweener added here starts disabled, so it cannot run before from, to and duration are
		// set.
		if (!tweener)
		{
			tweener = infoText.gameObject.AddComponent<TweenAnchorPosition>();
			tweener.enabled = false;
		}

		tweener.style = UITweener.Style.Once;
		Vector2 anchoredPst = infoText.GetComponent<RectTransform>().anchoredPosition;
		float shift = 170;
		for (int i = 0; i < textsToDisplay.Length; i++)
		{
			string text = textsToDisplay[i];
			infoText.text = text;
			anchoredPst.x = 1000;
			infoText.GetComponent<RectTransform>().anchoredPosition = anchoredPst;
			anchoredPst.x = shift;
			infoText.GetComponent<RectTransform>().anchoredPosition = anchoredPst;
			tweener.from = infoText.GetComponent<RectTransform>().anchoredPosition3D;
			Vector3 to = tweener.from;
			// First leg: from x = 170 to minus half the label width. For a 400-wide label that is
			// 170 to -200, or 370 units, so the duration is 370 / 170 ≈ 2.18 s.
			to.x = -infoText.GetComponent<RectTransform>().sizeDelta.x / 2;
			tweener.to = to;
			tweener.duration = Mathf.Abs(tweener.to.x - tweener.from.x) / shift;
			tweener.enabled = true;
			tweener.Reset();
			yield return new WaitForSeconds(tweener.duration);
			tweener.from = infoText.GetComponent<RectTransform>().anchoredPosition3D;
			to = tweener.from;
			// Second leg: from where the first leg ended to minus the full width minus 170. For
			// the 400-wide label that is -200 to -570, again about 2.18 s.
			to.x = -infoText.GetComponent<RectTransform>().sizeDelta.x - shift;
			tweener.to = to;
			tweener.duration = Mathf.Abs(tweener.to.x - tweener.from.x) / shift;
			tweener.enabled = true;
			tweener.Reset();
			yield return new WaitForSeconds(tweener.duration);
		}

		// Starting a new coroutine replaces m_TextsRoutine, so TryStopRoutine always targets the
		// current loop.
		LoopDialogRibbonTexts();
	}
}
