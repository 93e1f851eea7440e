/*
 * Shows the end-of-race results for up to four racers. Each racer goes into a row chosen by
 * finishing place, with a cloned character card, a name and an mm:ss time, and the dialog then
 * sends the player onward. Init must run first: it collects the row Text components, the label and
 * colors of the Next button, and the four inactive card templates whose parents are the slot
 * containers. ShowDialog destroys the previous clones on every call and rebuilds them from the
 * race data when opening. CheckMusic then swaps finish music for menu music after a little over
 * four seconds unless the dialog is hidden. Next either opens the surprise box dialog or shrinks
 * the cards and fades to the menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogFinishMultiplayer : DialogComponentBase 
{
	/// <summary>
	/// Character clones indexed by finishing place minus one; each is destroyed before its slot is
	/// refilled and whenever the dialog is shown or hidden again.
	/// </summary>
	private GameObject[] 	_characters = new GameObject[4];
	/// <summary>
	/// Inactive templates found by FindCards; each one's parent is a slot container (Player1 to
	/// Player4), so they serve both as clone sources and as slot anchors.
	/// </summary>
	private GameObject 		_aliceCard;
	private GameObject 		_madCard;
	private GameObject 		_queenCard;
	private GameObject 		_catCard;
	
	/// <summary>
	/// Row texts indexed by slot, the same index as _characters.
	/// </summary>
	private Text[] 			_names = new Text[4];
	private Text[] 			_score = new Text[4];
	private Text[] 			_places = new Text[4];
	/// <summary>
	/// Both colors come from the scene in FindButtons: the player color from the third name row,
	/// the enemy color from the first.
	/// </summary>
	private Color			_enemyColor;
	private Color			_playerColor;
	
	private Text			_nextText;
	/// <summary>
	/// Next label as authored in the scene, restored when surprise boxes were collected; otherwise
	/// the label reads Next.
	/// </summary>
	private string			_defaultNextText;

	/// <summary>
	/// Keeps CheckMusic polling; cleared when the dialog is hidden or once menu music starts.
	/// </summary>
	private bool			_allowMusicCheck;

	public override void Init()
	{
		FindDialog("FinishMultiplayer", "DIALOGS/");
		
		FindButtons();
		FindCards();
	}

	public override void ShowDialog(bool value)
	{
		// Runs on both show and hide, so clones never outlive one showing and all rows start
		// hidden; only rows of players present are turned back on below.
		for(int i = 0; i < _characters.Length; ++i)
		{
			if(_characters[i] != null)
			{
				Object.Destroy(_characters[i]);
				_characters[i] = null;
			}
			
			_names[i].gameObject.SetActive(false);
			_score[i].gameObject.SetActive(false);
			_places[i].gameObject.SetActive(false);
		}
				
		if(value)
		{
			_allowMusicCheck = true;

			// The label is picked from the same collected box count that Next later branches on.
			Get<Sounds>().PlayMusic(MusicClips.FinishMusic);
			if(Get<DialogSurprizeBox>().GetCollectedBoxCount() == 0)
				_nextText.text = "Next";
			else
				_nextText.text = _defaultNextText;
			
			DialogMultiplayer multiplayer = Get<DialogMultiplayer>();
			Prefabs prefabs = Get<Prefabs>();
			for(int i = 0; i < prefabs.GetMaxPlayers(); ++i)
			{
				GameObject player = prefabs.GetPlayer(i);
				if(player != null)
				{
					// Rows follow finishing place, not player index: a player at place 3 goes to
					// slot 2, whatever i is.
					int place = prefabs.GetPlace(player);
					int ind = place - 1;
					
					// Only the local player hears a place sound; the second argument grows by 0.5
					// per place, from 1.3 for first to 2.8 for fourth.
					if(player == prefabs.GetMainPlayer())
					{
						switch(place)
						{
						case 1:
							Get<Sounds>().PlaySound(SoundClips.FirstFinish, 1.3f);
							break;
						case 2:
							Get<Sounds>().PlaySound(SoundClips.SecondFinish, 1.8f);
							break;
						case 3:
							Get<Sounds>().PlaySound(SoundClips.ThirdFinish, 2.3f);
							break;
						case 4:
							Get<Sounds>().PlaySound(SoundClips.FourthFinish, 2.8f);
							break;
						}
					}
					
					SetCharacter(ind, multiplayer.GetPlayerCharacter(i), multiplayer.GetPlayerSkin(i));
					
					_names[ind].gameObject.SetActive(true);
					_score[ind].gameObject.SetActive(true);
					_places[ind].gameObject.SetActive(true);
					
					_names[ind].text = multiplayer.GetPlayerName(i);
					
					// The time is looked up by place, truncated to whole seconds and zero-padded:
					// 75.9 gives 75, so 1 minute 15 seconds, shown as 01:15; from 100 minutes on
					// the minutes show three digits.
					int allSeconds = (int)prefabs.GetTime(place);
					int minutes = allSeconds / 60;
					int seconds = allSeconds % 60;
					
					_score[ind].text = (minutes < 10 ? "0" : string.Empty) + minutes.ToString() + ":" + (seconds < 10 ? "0" : string.Empty) + 
										seconds.ToString();
					
					Color color = player == prefabs.GetMainPlayer() ? _playerColor : _enemyColor;

					_names[ind].color = color;
					_score[ind].color = color;
					_places[ind].color = color;

					// The clone made by SetCharacter carries its own Name text, which gets the
					// same name and color as the row.
					Text name = FindDeepTransform.FindDeep(_characters[ind].transform, "Name").GetComponent<Text>();
					name.text = multiplayer.GetPlayerName(i);
					name.color = color;
				}
			}
			
			// Started only when opening; hiding clears _allowMusicCheck, which ends the loop
			// without switching music.
			StartCoroutine(CheckMusic());
		}
		else
			_allowMusicCheck = false;

		base.ShowDialog(value);
	}
	
	/// <summary>
	/// Polls every 0.1 seconds and adds 0.1 per step, so menu music starts once the sum passes 4.0,
	/// around the 41st step, unless the flag is cleared first.
	/// </summary>
	IEnumerator CheckMusic()
	{
		float wait = 0f;
		
		while(_allowMusicCheck)
		{
			yield return new WaitForSeconds(0.1f);
			
			wait += 0.1f;
			
			if(wait > 4.0f)
			{
				_allowMusicCheck = false;
				
				Get<Sounds>().PlayMusic(MusicClips.MenuMusic);
			}
		}
	}

	public void	Next()
	{
		// With boxes collected, the box dialog takes over and is told to close to the menu;
		// otherwise the cards are animated away before the menu loads.
		if(Get<DialogSurprizeBox>().GetCollectedBoxCount() > 0)
		{
			ShowDialog(false);
			Get<DialogSurprizeBox>().ShowDialog(true);
			Get<DialogSurprizeBox>().SetToCloseToMenu();
		}
		else
			StartCoroutine(_noPrizeSequence());
	}
	
	private void FindButtons()
	{
		// Listeners are cleared first so running Init again does not add a second Next handler.
		Button btn = m_Dialog.transform.Find("Next").GetComponent<Button>();
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(delegate{Next();});
		btn.gameObject.SetActive(true);

		_names[0]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Player1").GetComponent<Text>();
		_names[1]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Player2").GetComponent<Text>();
		_names[2]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Player3").GetComponent<Text>();
		_names[3]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Player4").GetComponent<Text>();
		
		_score[0]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Score1").GetComponent<Text>();
		_score[1]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Score2").GetComponent<Text>();
		_score[2]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Score3").GetComponent<Text>();
		_score[3]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Score4").GetComponent<Text>();
		
		_places[0]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Place1").GetComponent<Text>();
		_places[1]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Place2").GetComponent<Text>();
		_places[2]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Place3").GetComponent<Text>();
		_places[3]	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Image/Place4").GetComponent<Text>();

		_nextText	= GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Next/Text").GetComponent<Text>();
		_defaultNextText = _nextText.text;

		_playerColor	= _names[2].color;
		_enemyColor		= _names[0].color;
	}
	
	/// <summary>
	/// Delays are measured from slot 0's container tween, read through _characters[0], so slot 0
	/// must hold a character. The coroutine waits for the latest shrink to end, then fades to black
	/// and, when the fade ends, hides the dialog, loads the menu and fades back in.
	/// </summary>
	IEnumerator _noPrizeSequence()
	{
		float wait = 0f;
		float minus = _characters[0].transform.parent.GetComponent<TweenScale>().delay;
		
		for(int i = 0; i < _characters.Length; ++i)
		{
			GameObject ch = _characters[i];
			if(ch != null)
			{
				TweenScale scale = null;
				// Containers shrink in the reverse of their intro order: slot i uses the tween
				// timing of slot 3 - i, and each shrink takes 75% of that tween's duration. The
				// partner's container is read from its template, as SetCharacter places it, so an
				// empty partner slot does not matter.
				switch(i)
				{
				case 0:
					scale = _catCard.transform.parent.GetComponent<TweenScale>();
					break;
				case 1:
					scale = _queenCard.transform.parent.GetComponent<TweenScale>();
					break;
				case 2:
					scale = _aliceCard.transform.parent.GetComponent<TweenScale>();
					break;
				case 3:
					scale = _madCard.transform.parent.GetComponent<TweenScale>();
					break;
				}
				
				// With a base delay of 0.2 and a partner tween of delay 0.8 and duration 0.4, the
				// shrink starts after 0.6 and takes 0.3, ending at 0.9, which becomes wait if it
				// is the latest end.
				float delay = scale.delay - minus;
				float duration = scale.duration * 0.75f;
				float end = duration + delay;
				
				if(end > wait)
					wait = end;
				
				// The whole slot container shrinks, not just the clone.
				StartCoroutine(_scaleDown(ch.transform.parent.gameObject, delay, duration));
			}
		}
		
		yield return new WaitForSeconds(wait);
		
		GUIFader fader = Get<GUIFader>();
		fader.SetFadeToBlack();
		fader.SetFadeEndDelegate(delegate{
											ShowDialog(false);
											m_App.LoadMenu();
											Get<GUIFader>().SetFadeToAlpha();
										});
	}
	
	/// <summary>
	/// Waits, then drives obj toward a near-zero scale at speed 1 / duration (0.3 gives about 3.33)
	/// and removes the helper component when it reports its end.
	/// </summary>
	IEnumerator _scaleDown(GameObject obj, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		
		ScaleTowardsVector stv = obj.AddComponent<ScaleTowardsVector>();
		stv.SetTarget(new Vector3(0.0001f, 0.0001f, 0.0001f));
		stv.SetSpeed(1.0f / duration);
		stv.SetEndDelegate(delegate{Destroy(stv);});
	}
	
	/// <summary>
	/// Only when the fade to black ends is an interstitial attempted; the menu loads through its
	/// callback.
	/// </summary>
	public void	ExitToMenu()
	{
		Get<Sounds>().PlaySound(SoundClips.ButtonClose);
		GUIFader fader = Get<GUIFader>();
		fader.SetFadeToBlack();
		fader.SetFadeEndDelegate(delegate{
											PSDKWrapper.TryShowInterstitialAndLoadLevel(delegate
																						{
																							m_App.LoadMenu();
																						});
							});
	}
	
	/// <summary>
	/// Clones the template matching type into slot index; an unrecognized type returns before
	/// anything is created, leaving the slot empty since the old clone is already gone.
	/// </summary>
	private void	SetCharacter(int index, string type, int skin)
	{
		if(_characters[index] != null)
		{
			Object.Destroy(_characters[index]);
			_characters[index] = null;
		}
		
		GameObject character = null;
		Vector3 position = new Vector3(0, 0, 0);
		Vector3 scale = new Vector3(1, 1, 1);
		Quaternion rotation = Quaternion.identity;
		
		switch(type)
		{
		case "Character_Alice":
		{
			scale = _aliceCard.transform.localScale;
			rotation = _aliceCard.transform.localRotation;
			character = Object.Instantiate(_aliceCard);
		}break;
		case "Character_MadHatter":
		{
			scale = _madCard.transform.localScale;
			rotation = _madCard.transform.localRotation;
			character = Object.Instantiate(_madCard);
		}break;
		case "Character_Queen":
		{
			scale = _queenCard.transform.localScale;
			rotation = _queenCard.transform.localRotation;
			character = Object.Instantiate(_queenCard);
		}break;
		case "Character_Cat":
		{
			scale = _catCard.transform.localScale;
			rotation = _catCard.transform.localRotation;
			character = Object.Instantiate(_catCard);
		}break;
		default:
			return;
		}
		
		Get<Prefabs>().SetSkin(character, type, skin);
		
		Transform parent = null;
		// The slot alone decides the container, whichever character was cloned: slot 0 always goes
		// under Player1.
		switch(index)
		{
		case 0:
			parent = _madCard.transform;
			break;
		case 1:
			parent = _aliceCard.transform;
			break;
		case 2:
			parent = _queenCard.transform;
			break;
		case 3:
			parent = _catCard.transform;
			break;
		}
		
		// Reparenting comes first so that rotation and scale copy the template's local values
		// relative to the new container; position is a zero offset, putting the clone at the
		// container's origin.
		character.transform.parent = parent.parent;
		character.transform.position = parent.parent.transform.position + position;
		character.transform.localRotation = rotation;
		character.transform.localScale = scale;
		// Clones of the inactive templates start inactive, so this is what makes the card appear.
		character.SetActive(true);
		
		_characters[index] = character;
	}
	
	private void	FindCards()
	{
		// The templates' parents are the containers for slots 0 to 3 in the order Player1 to
		// Player4, matching the slot switch in SetCharacter.
		_madCard = GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Player1/Model (1)");
		_aliceCard = GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Player2/Model");
		_queenCard = GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Player3/Model (2)");
		_catCard = GameObject.Find("GUI/DIALOGS/FinishMultiplayer/Player4/Model (3)");	
		
		_aliceCard.SetActive(false);
		_madCard.SetActive(false);
		_queenCard.SetActive(false);
		_catCard.SetActive(false);
	}
}
