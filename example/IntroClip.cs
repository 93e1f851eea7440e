// Stand-in for the intro's camera animation clip (an engine asset, not shipped): the clip that the
// "Continue" trigger starts ends with an animation event calling AppIntroController.FinishIntro.
using UnityEngine;

public class IntroClip : MonoBehaviour
{
	public AppIntroController m_Controller;
	public float m_Length = 8f;
	private bool m_Playing;

	/// <summary>Started by the Play button together with OnContinueClick; a clip plays once.</summary>
	public void Play()
	{
		if (m_Playing)
			return;
		m_Playing = true;
		Invoke("End", m_Length);
	}

	private void End()
	{
		m_Controller.FinishIntro(0);
	}
}
