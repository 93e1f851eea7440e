/*
 * A letter pickup for letter collecting. Init re-enables its collider and letter visuals and
 * registers it with LetterCollecting, and ApplyLetter sets the character it shows. Touching it
 * records the letter. In single player, while the set is incomplete, the pickup simply hides.
 * Otherwise it resets the collection, makes the player jump, and one second later starts flight
 * for the Fly level duration.
 */
using UnityEngine;
using System.Collections;

public class CollectablesFlying : CollectableBase 
{
	private char m_Letter = '\0';
	private float m_EffectTime = 0.0f;
	private Transform m_CloudTransform = null;

	private Vector3 m_JumpForce = new Vector3(0, 55, 0);

	public override void Init()
	{
		// Turned back on because the pickup that completes the set disables its collider and
		// children.
		GetComponent<SphereCollider>().enabled = true;
		transform.FindChild("Letter").gameObject.SetActive(true);
		transform.FindChild("LetterGlow").gameObject.SetActive(true);
		base.Init();
		m_Letter = '\0';
		App.m_Instance.Get<LetterCollecting>().AddLastTrigger(this);
	}
	
	protected override void ActionEnter(GameObject player)
	{
        Levels levels = App.m_Instance.Get<Levels>();

		App.m_Instance.Get<LetterCollecting>().CollectLetter(m_Letter);

        // In single player with letters still missing, this pickup just hides; in multiplayer, or
        // once the set is full, it takes the flight branch.
        if (!levels.isPlayingMultiplayer() && 
            !App.m_Instance.Get<LetterCollecting>().IsFullCollected())
        {
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.SurprizeEnter, player.transform.position);
            gameObject.SetActive(false);
        }
        else
        {
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.SurprizeEnter, player.transform.position);
			for (int i = 0; i < transform.childCount; ++i)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}

			App.m_Instance.Get<LetterCollecting>().Reset();
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.FlyPickUp, player.transform.position);
			App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.FlyStart, player.transform.position);
			
			string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
			// Stored in a field because the coroutine reads it one second later.
			m_EffectTime = App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Fly);
			player.GetComponent<CustomCharacterMotor>().Jump(m_JumpForce);
			StartCoroutine(SwitchCamera(player));

			GetComponent<SphereCollider>().enabled = false;
			transform.GetChild(0).gameObject.SetActive(false);
        }
	}

	IEnumerator SwitchCamera(GameObject player)
	{
		// Waits 1 second after the launch jump before flight starts, then gives a smaller upward
		// push and deactivates the letters.
		yield return new WaitForSeconds(1.0f);
		player.GetComponent<CustomCharacterMotor>().SetFlying(true, m_EffectTime);
		player.GetComponent<CustomCharacterMotor>().Jump(Vector3.up * 10);
		App.m_Instance.Get<LetterCollecting>().DeactivateLetters();
	}

	public void ApplyLetter(char c)
	{
		m_Letter = c;
		transform.FindChild("Letter").GetComponent<TextMesh>().text = m_Letter.ToString();
	}

	public bool HasLetter()
	{
		// '\0' means no letter; Init clears it and ApplyLetter sets it.
		return m_Letter != '\0';
	}
}
