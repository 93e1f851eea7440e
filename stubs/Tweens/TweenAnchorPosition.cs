// Stand-in for the UI tween component TweenAnchorPosition: tweens RectTransform.anchoredPosition3D.
using UnityEngine;

public class TweenAnchorPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t)
	{
		RectTransform rect = transform as RectTransform;
		if (rect != null)
			rect.anchoredPosition3D = Vector3.Lerp(from, to, t);
	}
}
