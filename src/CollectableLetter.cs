/*
 * A letter pickup that registers with LetterCollecting on Init, in the endless or the normal list.
 * It shows its assigned character on a child TextMesh. When a player enters, it hands the letter
 * to CollectLetter while the word still needs letters, then unregisters. Only the pickup at index
 * 0 of m_MapLetters runs the FixedUpdate check. After 0.6 s of the player moving away, it
 * unregisters and disables itself. Once collected letters reach word length minus one, it is
 * recycled and deactivated.
 */
using UnityEngine;

public class CollectableLetter : CollectableBase
{
	public float m_TimeDistanceDecreasing;
	public float m_TimeDistanceIncreasing;
	public float m_DistanceToPlayer;
	/// <summary>
	/// '\0' means no letter has been assigned; HasLetter tests against it, and Init clears it so a
	/// recycled pickup starts blank.
	/// </summary>
	private char m_Letter = '\0';
	private GameObject m_Player;

	public override void Init()
	{
		base.Init();
		m_Letter = '\0';
		if(App.m_Instance.Get<Levels>().IsPlayingEndless())
		{
			App.m_Instance.Get<LetterCollecting>().AddTriggerEndless(this);
		}
		else
		{
			App.m_Instance.Get<LetterCollecting>().AddTrigger(this);
		}
		m_Player =  App.m_Instance.Get<Prefabs>().GetMainPlayer();
		this.enabled = true;
	}

	override protected void ActionEnter(GameObject player) 
	{
		// Collects only while fewer than Length-1 letters are held; for a 5-character word at most
		// 4 are collected, but the pickup still unregisters below either way.
		if(App.m_Instance.Get<LetterCollecting>().m_CollectedLetters.Count < App.m_Instance.Get<LetterCollecting>().m_CollectingWord.Length-1)
		{
			App.m_Instance.Get<LetterCollecting>().CollectLetter(m_Letter);
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.SurprizeEnter, player.transform.position, 0);
		}
		App.m_Instance.Get<LetterCollecting>().RemoveTrigger(this);
	}
	
	void FixedUpdate() 
	{
		if(App.m_Instance.Get<LetterCollecting>().m_MapLetters.IndexOf(this) != 0)
		{
			return;
		}
		if(m_Player && !m_Player.GetComponent<CustomCharacterMotor>().IsFailing() && 
		   !m_Player.GetComponent<CustomCharacterMotor>().m_IsOnRope)
		{
			float dist = Vector3.Distance(this.transform.position, m_Player.transform.position);
			if(dist > m_DistanceToPlayer)
			{
				// Each timer clears the other only after more than 0.5 s in its own direction, so
				// brief distance jitter does not wipe progress. With a 0.02 s fixed step, about 30
				// steps of rising distance reach 0.6 and trigger removal.
				m_TimeDistanceIncreasing += Time.fixedDeltaTime;
				if(m_TimeDistanceIncreasing > 0.5f)
					m_TimeDistanceDecreasing = 0.0f;
			}
			else
			{
				m_TimeDistanceDecreasing += Time.fixedDeltaTime;
				if(m_TimeDistanceDecreasing > 0.5f)
					m_TimeDistanceIncreasing = 0.0f;
			}
			// The current distance becomes the baseline for the next step, so the comparison
			// tracks frame-to-frame change, not a fixed range.
			m_DistanceToPlayer = dist;
			
			if(m_TimeDistanceIncreasing >= 0.6f && !m_Player.GetComponent<CustomCharacterMotor>().IsFailing())
			{
				Debug.Log("RemoveTrigger, caused by: "+this.transform.parent.name+" "+System.DateTime.Now.TimeOfDay);
				App.m_Instance.Get<LetterCollecting>().RemoveTrigger(this);
				this.enabled = false;
			}
			if(App.m_Instance.Get<LetterCollecting>().m_CollectedLetters.Count >= App.m_Instance.Get<LetterCollecting>().m_CollectingWord.Length - 1)
			{
				this.Recycle<CollectableLetter>();
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			// A failing or rope-hanging player resets both timers, so those states never count
			// toward removal.
			m_TimeDistanceDecreasing = 0;
			m_TimeDistanceIncreasing = 0;
		}

	}

	public void ApplyLetter(char c)
	{
		m_Letter = c;
		if(this.gameObject && this.gameObject.transform.Find("Letter"))
		{
			this.gameObject.transform.Find("Letter").GetComponent<TextMesh>().text = c.ToString();
		}
	}

	public char GetLetter()
	{
		return m_Letter;
	}

	public bool HasLetter()
	{
		return m_Letter != '\0';
	}

}
