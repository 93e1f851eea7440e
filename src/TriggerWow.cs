/*
 * Pop-up praise that works only when enabled with enabledFromPrefab set, and fires once when the
 * player enters, outside the tutorial, past level index 1 and at least a second after the last one
 * on any instance. MakeSoundAndText moves the canvas to the player and waits two physics steps for
 * its colliders. It destroys itself if the text would touch a platform; otherwise it shows a
 * random word with its sound. It removes itself once the player stops running, or after about
 * three seconds.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu (fileName = "TriggerWow.cs", menuName = "Scripts/Triggers/TriggerWow.cs")]
public class TriggerWow : CollectableBase
{    	
	public Vector3 m_CanvasTextOffset1 = new Vector3(-1, 2, 12);
	public float m_CanvasTextPopupDelay1 = 0.8f;
	private Text m_MessageText;

	[HideInInspector]
	public bool enabledFromPrefab = false;
	bool m_AlreadyShown = false;

	/// <summary>
	/// Static, so the one-second gap is shared by every instance.
	/// </summary>
	static DateTime m_TimeLastWowDone;

	public void OnEnable()
	{
		// Unflagged instances deactivate themselves as soon as they are enabled.
		if (!enabledFromPrefab)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{
			gameObject.SetActive(true);
		}


		base.Init();                       

		// Setup canvas
		m_MessageText = transform.GetChild(0).GetChild(0).GetComponent<Text>();
		m_MessageText.gameObject.SetActive (false);

		m_AlreadyShown = false;
	}

	protected override void ActionEnter(GameObject player)
	{
		// Any rejected entry destroys the trigger instead of waiting for another one.
		if (player.tag != "Player" || LevelTutorial.IsTutorialEnabled(-1) || m_AlreadyShown || App.m_Instance.Get<LevelGeneration>().GetLevelIndex() <= 1 || DateTime.Now.Subtract(m_TimeLastWowDone).TotalSeconds < 1.0)
		{
			Destroy(gameObject);
			return;
		}	

		m_TimeLastWowDone = DateTime.Now;
		m_AlreadyShown = true;
		StartCoroutine (MakeSoundAndText (player));
	}

	IEnumerator MakeSoundAndText (GameObject player) 
	{
		yield return new WaitForSeconds (0.01f);
		// Integer Range(0, 4) returns 0 to 3, one value for each case below.
		int randomWord = UnityEngine.Random.Range (0, 4);
		string word = string.Empty;
		SoundClips clipName = SoundClips.Fantastic;

		switch (randomWord)
		{
		case 0:
			word = "Fantastic!";
			clipName = SoundClips.Fantastic;
			break;
		case 1:
			word = "Well\nDone!";
			clipName = SoundClips.WellDone;
			break;
		case 2:
			word = "Nice!";
			clipName = SoundClips.Nice;
			break;
		case 3:
			word = "Wow!";
			clipName = SoundClips.Wow;
			break;
		}            

		transform.GetChild(0).transform.position = player.transform.position;
		transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D += m_CanvasTextOffset1;

        // Gives HelperColliders time to collect overlaps at the new position.
        yield return new WaitForSeconds (Time.fixedDeltaTime * 2f);

        int k = 0;
        var canvasColliders = transform.GetChild(0).GetComponent<HelperColliders>().m_Colliders;
        if (canvasColliders.Any(t => t.tag == "Platform"))
        {
            Destroy(gameObject);
            yield break;
        }

        for( k = 0; k < canvasColliders.Count; k++)
        {
            // Also rejects untagged colliders whose parent is a platform.
            if (canvasColliders[k].tag == "Untagged" && canvasColliders[k].parent && canvasColliders[k].parent.tag == "Platform")
            {
                Destroy(gameObject);
                yield break;
            }
        }

		m_MessageText.text = word;
		App.m_Instance.Get<Sounds>().PlaySound(clipName, 0.1f);

        m_MessageText.gameObject.SetActive(true);

		m_MessageText.GetComponent<TweenScale>().Reset();
		m_MessageText.GetComponent<TweenScale>().Play(true);

        // Polls every 0.3 s at most ten times (3 s), leaving early once the player stops running.
        for (k = 0; k < 10; k++)
		{
			yield return new WaitForSeconds(0.3f);

			if (!player.GetComponent<CustomCharacterMotor>().m_CharacterNowRunning)
			{
				break;
			}
		}			

        Destroy(gameObject);
	}

}
