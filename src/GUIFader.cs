/*
 * Fades the full-screen "FADER" image under m_GUI in or out over 1.5 seconds. Init must run before
 * any fade so that m_Image is found. SetFadeToBlack and SetFadeToAlpha set the start and target
 * alpha, and Update moves toward the target each frame. On arrival, Update fires the delegate
 * given to SetFadeEndDelegate once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFader : MainComponent
{
	public override void Init()
	{
		m_Image = m_GUI.transform.Find("FADER").GetComponent<Image>();
	}

	public void SetFadeEndDelegate(VoidDelegate del)
	{
		m_FadeAction = del;
	}

	public void SetFadeToBlack()
	{
		m_Image.color = new Color(m_Image.color.r, m_Image.color.g, m_Image.color.b, 0.0f);
		m_Alpha = 0.0f;
		m_TargetAlpha = 1.0f;
		m_Image.gameObject.SetActive(true);
	}

	public void SetFadeToAlpha()
	{
		m_Image.color = new Color(m_Image.color.r, m_Image.color.g, m_Image.color.b, 1.0f);
		m_Alpha = 1.0f;
		m_TargetAlpha = 0.0f;
		m_Image.gameObject.SetActive(true);
	}

	private void Update()
	{
		if (m_TargetAlpha != m_Alpha)
		{
			// The alpha range is 1, so a step of deltaTime / 1.5 takes 1.5 seconds. MoveTowards
			// returns the target exactly when it gets close, which makes the equality checks
			// reliable.
			m_Alpha = Mathf.MoveTowards(m_Alpha, m_TargetAlpha, Time.deltaTime / 1.5f);
			m_Image.color = new Color(m_Image.color.r, m_Image.color.g, m_Image.color.b, m_Alpha);
			if (m_TargetAlpha == m_Alpha)
			{
				// The image is switched off only after it is fully transparent.
				if (m_TargetAlpha == 0.0f)
					m_Image.gameObject.SetActive(false);
				if (m_FadeAction != null)
				{
					// The field is cleared before the call, so the callback can set a new end
					// action for a chained fade without it being wiped.
					VoidDelegate del = m_FadeAction;
					m_FadeAction = null;
					del();
				}
			}
		}
	}

	private float m_Alpha;
	private float m_TargetAlpha;

	private VoidDelegate m_FadeAction;

	private Image m_Image;
}
