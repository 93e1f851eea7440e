// Stand-in for the UI tween component TweenFillAmount: tweens Image.fillAmount.
using UnityEngine;
using UnityEngine.UI;

public class TweenFillAmount : UITweener
{
	public float from;
	public float to = 1f;

	/// <summary>Gets or adds the tween on go and plays it from the start.</summary>
	public static TweenFillAmount Begin(GameObject go, float duration, float from, float to, float delay)
	{
		TweenFillAmount tween = Prepare<TweenFillAmount>(go, duration, delay);
		tween.from = from;
		tween.to = to;
		return tween;
	}

	protected override void Sample(float t)
	{
		Image image = GetComponent<Image>();
		if (image != null)
			image.fillAmount = Mathf.Lerp(from, to, t);
	}
}
