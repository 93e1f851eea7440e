// Stand-in for the UI tween base component (UITweener): a small working replacement. Enabling it
// plays; each frame it moves its factor by (scaled or unscaled) time / duration after the delay,
// eases it and drives the target; a Once tween disables itself at the end and calls onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop }
	public delegate void OnFinished();

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	[System.NonSerialized] public OnFinished onFinished;

	private float m_Factor;          // 0 = from, 1 = to
	private bool m_Forward = true;
	private bool m_Started;          // delay armed since the last Reset
	private float m_DelayLeft;

	/// <summary>Rewinds to the start of the current direction and re-arms the delay.</summary>
	public void Reset()
	{
		m_Started = false;
		m_Factor = m_Forward ? 0f : 1f;
	}

	/// <summary>Plays forward (towards to) or backward (towards from) from where it is.</summary>
	public void Play(bool forward)
	{
		m_Forward = forward;
		enabled = true;
	}

	/// <summary>Drives the target at eased factor t (0 = from, 1 = to).</summary>
	protected abstract void Sample(float t);

	/// <summary>Gets or adds the tween on go, then starts it forward from the beginning.</summary>
	protected static T Prepare<T>(GameObject go, float duration, float delay) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.delay = delay;
		tween.m_Forward = true;
		tween.Reset();
		tween.enabled = true;
		return tween;
	}

	private void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_Started)
		{
			m_Started = true;
			m_DelayLeft = delay;
		}
		if (m_DelayLeft > 0f)
		{
			m_DelayLeft -= dt;
			if (m_DelayLeft > 0f)
				return;
			dt = -m_DelayLeft;
			m_DelayLeft = 0f;
		}
		float step = duration > 0f ? dt / duration : 1f;
		m_Factor += m_Forward ? step : -step;
		bool done = false;
		if (style == Style.Loop)
		{
			if (m_Factor > 1f || m_Factor < 0f)
				m_Factor -= Mathf.Floor(m_Factor);
		}
		else if (m_Forward ? m_Factor >= 1f : m_Factor <= 0f)
		{
			m_Factor = m_Forward ? 1f : 0f;
			done = true;
		}
		Sample(done ? m_Factor : Ease(m_Factor));
		if (!done)
			return;
		// Disabled first and the delegate copied, so the callback may clear or re-assign onFinished,
		// restart this tween, destroy it or deactivate its object.
		enabled = false;
		OnFinished callback = onFinished;
		if (callback != null)
			callback();
	}

	private float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
			case Method.EaseOut: return Mathf.Sin(0.5f * Mathf.PI * f);
			case Method.EaseInOut: return f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI);
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	private static float Bounce(float x)
	{
		if (x < 1f / 2.75f)
			return 7.5625f * x * x;
		if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
		if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
		x -= 2.625f / 2.75f;
		return 7.5625f * x * x + 0.984375f;
	}
}
