/*
 * Restarts colored-text tweens in sequence. Each EventN enables, resets and plays the
 * TweenTextColor on m_AfterEventN. Event1 also resets and disables the tween on m_AfterEvent2, and
 * Event3 does the same for m_AfterEvent1.
 */
using UnityEngine;

public class TweenEventReceiver : MonoBehaviour
{
	public GameObject m_AfterEvent1;
	public GameObject m_AfterEvent2;
	public GameObject m_AfterEvent3;

	public void Event1()
	{
		if(m_AfterEvent1)
		{
			var colorTween = m_AfterEvent1.GetComponent<TweenTextColor>();
			if(colorTween){
				colorTween.enabled = true;
				colorTween.Reset();
				colorTween.Play(true);
			}

			// This line has no null check of its own, so m_AfterEvent2 needs a TweenTextColor
			// whenever m_AfterEvent1 is set.
			m_AfterEvent2.GetComponent<TweenTextColor>().Reset();
			m_AfterEvent2.GetComponent<TweenTextColor>().enabled = false;
		}
	}

	public void Event2()
	{
		if(m_AfterEvent2)
		{
			var colorTween = m_AfterEvent2.GetComponent<TweenTextColor>();
			if(colorTween){
				colorTween.enabled = true;
				colorTween.Reset();
				colorTween.Play(true);
			}
		}
	}

	public void Event3()
	{
		if(m_AfterEvent3)
		{
			var colorTween = m_AfterEvent3.GetComponent<TweenTextColor>();
			if(colorTween){
				colorTween.enabled = true;
				colorTween.Reset();
				colorTween.Play(true);
			}
			m_AfterEvent1.GetComponent<TweenTextColor>().Reset();
			m_AfterEvent1.GetComponent<TweenTextColor>().enabled = false;
		}
	}
}
