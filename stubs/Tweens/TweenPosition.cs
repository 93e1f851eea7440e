// Stand-in for the UI tween component TweenPosition: tweens the world position.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t)
	{
		transform.position = Vector3.Lerp(from, to, t);
	}
}
