// Stand-in for the UI tween component TweenScale: tweens the local scale.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>Gets or adds the tween on go and plays it from the start.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 from, Vector3 to, float delay, Method method)
	{
		TweenScale tween = Prepare<TweenScale>(go, duration, delay);
		tween.from = from;
		tween.to = to;
		tween.method = method;
		return tween;
	}

	protected override void Sample(float t)
	{
		transform.localScale = Vector3.Lerp(from, to, t);
	}
}
