/*
 * Runs a word-collecting game: each Reset draws a word from Defaults and writes its letters into
 * seven HUD slots. Letter pickups in the world are registered through AddTrigger or
 * AddTriggerEndless, and one flying pickup is registered through AddLastTrigger. Every registered
 * pickup is labelled with the next missing letter, and the flying pickup holds the word's last
 * letter. When a pickup is taken, RemoveTrigger relabels the remaining pickups nearest-first,
 * while CollectLetter records the letter and lights its HUD slot. ForceFlying and IsFullCollected
 * report progress by comparing the collected list with the word.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LetterCollecting : MainComponent
{
	/// <summary>
	/// HUD slots found by FindUILetters; slot i shows letter i of the current word.
	/// </summary>
	public GameObject[] 				m_UILetters			= null;
	/// <summary>
	/// Registered world pickups, which RemoveTrigger reorders nearest-first; entries may be pooled
	/// objects whose parent is named ObjectPool.
	/// </summary>
	public List<CollectableLetter>		m_MapLetters		= new List<CollectableLetter>();
	/// <summary>
	/// Letters in pickup order; the count is also the index of the next word letter to hand out.
	/// </summary>
	public List<char>					m_CollectedLetters	= new List<char>();
	/// <summary>
	/// Flying pickup carrying the last letter; while it is null, AddTrigger keeps new pickups
	/// hidden.
	/// </summary>
	public CollectablesFlying			m_LastLetter		= null;
	/// <summary>
	/// Used by the next GenerateRandomWord and reset to -1 there.
	/// </summary>
	private int m_CustomLevelId = -1;

	public string m_CollectingWord = string.Empty;

	public override void Init()
	{
		base.Init ();
		FindUILetters ();
	}

	public override void Reset()
	{
		GenerateRandomWord ();

		m_CollectedLetters.Clear ();
		m_MapLetters.Clear ();
		m_LastLetter = null;
		DeactivateLetters ();

		if (!Get<Levels> ().IsPlayingEndless ()) 
		{
			InitializeLetters ();
		}
	}

	public override void LevelLoaded()
	{

	}

	/// <summary>
	/// Hides every HUD letter slot in m_UILetters.
	/// </summary>
	public void DeactivateLetters()
	{
		for (int i = 0; i < m_UILetters.Length; i++)
		{
			m_UILetters [i].SetActive(false);
		}
	}

	public void AddTriggerEndless(CollectableLetter pickup)
	{
		m_MapLetters.Add(pickup);
		int nextLetterId = m_CollectedLetters.Count;
		// Once all but the last letter are collected, the pickup is hidden; e.g. for "CAT" with
		// two letters collected, 2 >= 2.
		if (nextLetterId >= m_CollectingWord.Length - 1) 
		{
			pickup.gameObject.SetActive(false);
		}
		char[] letters = m_CollectingWord.ToCharArray();
		// Every pickup gets letters[collected count], the next missing letter, so several pickups
		// can show the same letter.
		pickup.ApplyLetter(letters[m_CollectedLetters.Count]);
		Debug.Log("CREATED NEW LETTER: " + letters[m_CollectedLetters.Count] + " " + DateTime.Now.TimeOfDay);
	}
	public void AddTrigger(CollectableLetter pickup)
	{
		// Here the limit counts registered pickups rather than collected letters: for a
		// five-letter word, the fifth and later map pickups start hidden, which leaves the last
		// letter to the flying pickup.
		if (m_MapLetters.Count >= m_CollectingWord.Length - 1) 
		{
			pickup.gameObject.SetActive(false);
		}
		m_MapLetters.Add(pickup);

		char[] letters = m_CollectingWord.ToCharArray();
		int nextLetterId = m_CollectedLetters.Count;
		m_MapLetters[m_MapLetters.Count - 1].ApplyLetter(letters[nextLetterId]);

		Debug.Log("CREATED NEW LETTER: " + letters[nextLetterId] + " " + (m_LastLetter==null?"there is no fly and deactivate letter ":"activate letter ") +DateTime.Now.TimeOfDay);

		// Without a flying pickup the new one stays hidden; outside endless mode, AddLastTrigger
		// later shows the first Length-1 of them.
		if (m_LastLetter == null) 
		{
			pickup.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Called when pickup is collected: sorts the remaining pickups by distance from the player, then
	/// relabels them in that order with the letters still missing.
	/// </summary>
	public void RemoveTrigger(CollectableLetter pickup)
	{
		// Letters are handed out starting from the first missing one; e.g. with "HOUSE" and "H"
		// collected, this starts at 1 (O).
		int nextLetterId = m_CollectedLetters.Count;
		char[] letters = m_CollectingWord.ToCharArray();

		Transform player = Get<Prefabs>().GetMainPlayer().GetComponent<CustomCharacterMotor>().transform;

		// Selection sort by distance to the player: position i takes the nearest pickup from i
		// onward and swaps places with it.
		for (int i = 0; i < m_MapLetters.Count; ++i) 
		{
			GameObject currentObject = m_MapLetters[i].gameObject;
			// Pickups already returned to the object pool, and pickup itself, keep their place in the
			// sort.
			if(m_MapLetters[i] && m_MapLetters[i] != pickup &&  m_MapLetters[i].transform.parent.name!="ObjectPool")
			{
				float minDist = Vector3.Distance(player.position, m_MapLetters[i].transform.position);
				int sortId = i;
				for(int z=i;z<m_MapLetters.Count;z++)
				{
					float distance = Vector3.Distance(player.position, m_MapLetters[z].transform.position);
					if(distance < minDist)
					{
						minDist = distance;
						sortId = z;
					}
				}
				m_MapLetters[i] = m_MapLetters[sortId];
				m_MapLetters[sortId]= currentObject.GetComponent<CollectableLetter>();
			}
			
		}

		pickup.gameObject.SetActive(false);

		for (int i = 0; i < m_MapLetters.Count; ++i) 
		{
			// Pickups back in the object pool get no letter and stay inactive.
			if(m_MapLetters[i] == pickup || m_MapLetters[i].transform.parent.name=="ObjectPool")
				continue;
			 
			// A pickup is hidden once the non-final letters are used up, or when it is farther
			// from the player than the flying pickup. E.g. for "HOUSE" starting at index 1, the
			// three nearest eligible pickups get O, U and S, and any further ones are hidden.
			if(nextLetterId >= m_CollectingWord.Length - 1 || (m_LastLetter&&Vector3.Distance(player.position, m_MapLetters[i].transform.position) > Vector3.Distance(player.position, m_LastLetter.transform.position)))
			{
				if(m_MapLetters[i] && m_MapLetters[i].gameObject)
				{
					m_MapLetters[i].gameObject.SetActive(false);
				}
				Debug.Log("Deactivate "+ m_MapLetters[i].GetLetter() + " lastCollectedLetterId: "+ nextLetterId+" "+DateTime.Now.TimeOfDay);

			}
			else
			{
				Debug.Log("Rename "+ m_MapLetters[i].GetLetter() + " to: " +letters[nextLetterId] + " parentname: "+m_MapLetters[i].transform.parent.name+" "+DateTime.Now.TimeOfDay);
				m_MapLetters[i].ApplyLetter(letters[nextLetterId]);
				m_MapLetters[i].gameObject.SetActive(true);
				Debug.Log("Distance is: " + Vector3.Distance(player.position, m_MapLetters[i].transform.position));
				nextLetterId ++;
			}
		}

		if (m_LastLetter) 
		{
			// The flying pickup shows the first letter not given to a map pickup, clamped to the
			// last index; e.g. if only O was handed out it shows U, and after S it shows E.
			if(nextLetterId >= m_CollectingWord.Length - 1)
			{
				nextLetterId = m_CollectingWord.Length - 1;
			}
			Debug.Log("m_LastLetter.ApplyLetter id: "+ nextLetterId+" "+DateTime.Now.TimeOfDay);
			m_LastLetter.ApplyLetter (letters [nextLetterId]);
		}
		else
		{
			Debug.Log("THERE IS NO m_LastLetter "+DateTime.Now.TimeOfDay);
		}

		pickup.gameObject.SetActive(false);
		// The pickup stays in the list until after relabelling, which is why both loops above skip
		// it explicitly.
		m_MapLetters.Remove(pickup);

		for (int i = 0; i < m_MapLetters.Count; i++) 
		{
			Debug.Log(m_MapLetters[i].GetLetter());
		}
	}

	public void AddLastTrigger(CollectablesFlying flyingPickup)
	{
		m_LastLetter = flyingPickup;
		char[] letters = m_CollectingWord.ToCharArray ();
		int lastLetterId = m_CollectingWord.Length-1;

		m_LastLetter.transform.GetChild (0).transform.gameObject.SetActive (false);
		m_LastLetter.ApplyLetter (letters [lastLetterId]);

		// In endless mode, when exactly the last letter is missing, InitializeLetters recycles
		// letterless map pickups, clears the list and drops m_LastLetter; otherwise the flying
		// pickup is recycled.
		if (Get<Levels> ().IsPlayingEndless ()) 
		{
			if(m_CollectedLetters.Count == m_CollectingWord.Length-1)
			{
				InitializeLetters();
			}
			else
			{
				m_LastLetter.Recycle();
			}
		}
		else 
		{
			Debug.Log("Activate all letters: " + m_MapLetters.Count + " " +DateTime.Now.TimeOfDay);
			{
				
				// Outside endless mode, this reveals the map pickups that AddTrigger kept hidden,
				// at most one per non-final letter.
				for(int i=0;i<m_CollectingWord.Length-1;++i)
				{
					if (i < m_MapLetters.Count)
						m_MapLetters [i].gameObject.SetActive (true);
				}
			}
		}
	}
	
	public void CollectLetter(char letter)
	{
		m_CollectedLetters.Add(letter);
		char[] letters = m_CollectingWord.ToCharArray();
		string collectedLetters = string.Empty;
		foreach(char l in m_CollectedLetters)
		{
			collectedLetters += l;
		}
		Debug.Log("Collected letters:  " + collectedLetters + " " + DateTime.Now.TimeOfDay);
		// Finds the first slot holding this letter whose Glow is off, so a repeated letter, such
		// as the second O of "BOOK", lights the next matching slot; slot 0 also qualifies while
		// the slot itself is inactive.
		for(int i = 0; i < letters.Length; i++)
		{
			// collect letter
			if(letters[i] == letter)
			{
				Debug.Log("FOUND: " + !m_UILetters [i].transform.FindChild ("Glow").gameObject.activeSelf + " 2nd: " + (!m_UILetters [i].activeSelf && i == 0));
				if(!m_UILetters[i].transform.FindChild("Glow").gameObject.activeSelf || (!m_UILetters[i].activeSelf && i == 0))
				{
					m_UILetters [i].SetActive (true);
					m_UILetters [i].transform.FindChild ("Glow").gameObject.SetActive (true);
					m_UILetters [i].transform.FindChild ("Text").GetComponent<Text> ().color = Color.white;
					m_UILetters [i].transform.FindChild ("Text").GetComponent<Outline> ().enabled = true;
					// A match past slot 0 ends the method here; a match at slot 0, or no match at
					// all, falls through to the loop below.
					if(i > 0)
					{
						return;
					}
					break;
				}
			}
		}

		// deactivate other letters
		for(int i = 1; i < letters.Length; i++)
		{
			// Slots 1 onward are shown dimmed at 0.6 alpha with glow and outline off, so
			// collecting the first letter reveals the rest of the word.
			m_UILetters [i].SetActive (true);
			m_UILetters [i].transform.FindChild ("Glow").gameObject.SetActive (false);
			Color colorHUD = Color.white;
			colorHUD.a = 0.6f;
			m_UILetters [i].transform.FindChild ("Text").GetComponent<Text> ().color = colorHUD;
			m_UILetters [i].transform.FindChild ("Text").GetComponent<Outline> ().enabled = false;
		}
	}

	public void SetCustomLevelIdForWord(int customLevelId)
	{
		m_CustomLevelId = customLevelId;
	}

	public void GenerateRandomWord()
	{
		m_CollectingWord = Get<Defaults>().GetRandomWord (m_CustomLevelId);
		// A custom level id applies to one draw only.
		m_CustomLevelId = -1;
		Debug.Log ("Word to collect:  " + m_CollectingWord +" "+DateTime.Now.TimeOfDay);

		char[] letters = m_CollectingWord.ToCharArray ();

		// Writes at most as many letters as there are slots.
		for (int i = 0; i < m_UILetters.Length && i < letters.Length; i++) 
		{
			// Update all letters
			m_UILetters [i].transform.Find ("Text").GetComponent<Text> ().text = letters [i] + "";
		}

		// Every slot takes slot 0's current y; only x is set for each word length.
		Vector2 pos = m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition;
		// Fixed x offsets exist for words of 3 to 7 letters; other lengths keep the slots'
		// previous positions.
		switch (m_CollectingWord.Length) 
		{
		case 3:
			pos.x = -167;
			m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -1;
			m_UILetters [1].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 168;
			m_UILetters [2].GetComponent<RectTransform> ().anchoredPosition = pos;
			break;
		case 4:
			pos.x = -250;
			m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -85;
			m_UILetters [1].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 85;
			m_UILetters [2].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 250;
			m_UILetters [3].GetComponent<RectTransform> ().anchoredPosition = pos;
			break;
		case 5:
			pos.x = -338;
			m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -173;
			m_UILetters [1].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -3;
			m_UILetters [2].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 162;
			m_UILetters [3].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 327;
			m_UILetters [4].GetComponent<RectTransform> ().anchoredPosition = pos;
			break;
		case 6:
			pos.x = -417;
			m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -252;
			m_UILetters [1].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -82;
			m_UILetters [2].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 83;
			m_UILetters [3].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 248;
			m_UILetters [4].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 393;
			m_UILetters [5].GetComponent<RectTransform> ().anchoredPosition = pos;
			break;
		case 7:
			pos.x = -513;
			m_UILetters [0].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -348;
			m_UILetters [1].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -178;
			m_UILetters [2].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = -13;
			m_UILetters [3].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 152;
			m_UILetters [4].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 297;
			m_UILetters [5].GetComponent<RectTransform> ().anchoredPosition = pos;
			pos.x = 482;
			m_UILetters [6].GetComponent<RectTransform> ().anchoredPosition = pos;
			break;
		}
	}

	public bool ForceFlying()
	{
		// True when only the last letter remains, e.g. "CAT" after two pickups.
		if (m_CollectedLetters.Count == m_CollectingWord.Length-1) 
		{
			return true;
		}
		return false;
	}

	public bool IsFullCollected()
	{
		char[] letters = m_CollectingWord.ToCharArray();
		int collectedCount = 0;
		for(int i = 0; i < letters.Length; i++)
		{
			// Each word position counts if its character appears anywhere in the collected list;
			// together with the length check, "BOOK" with B, O, O, K collected passes.
			if(m_CollectedLetters.Contains(letters[i]))
			{
				collectedCount++;
			}
		}
		return collectedCount == letters.Length && letters.Length == m_CollectedLetters.Count;
	}

	private void FindUILetters()
	{
		// Needs m_GUI set through SetGUI before Init; the slots are found at HUD/Letters/0 through
		// HUD/Letters/6.
		m_UILetters = new GameObject[7];
		for(int i = 0; i < m_UILetters.Length; i++)
		{
			m_UILetters[i] = m_GUI.transform.Find("HUD/Letters/" + i).gameObject;
		}
	}

	private void InitializeLetters()
	{
		// With a flying pickup, it gets the last letter, letterless map pickups are recycled, and
		// both the list and m_LastLetter are cleared; without one, letterless pickups are recycled
		// but the list is kept.
		if (m_LastLetter) 
		{
			char[] letters = m_CollectingWord.ToCharArray();
			m_LastLetter.ApplyLetter (letters[letters.Length-1]);
		}
		else
		{
			for(int i=0;i<m_MapLetters.Count;++i)
			{
				if(!m_MapLetters[i].HasLetter())
				{
					m_MapLetters[i].Recycle();
				}
			}
			return;
		}

		for(int i=0;i<m_MapLetters.Count;++i)
		{
			if(!m_MapLetters[i].HasLetter())
			{
				m_MapLetters[i].Recycle();
			}
		}
		m_MapLetters.Clear();
		m_LastLetter = null;
	}

	private void DeactivateDuplicatedLetters()
	{
	}

}
