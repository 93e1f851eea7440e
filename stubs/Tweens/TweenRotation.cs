// Stand-in for the UI tween component TweenRotation: tweens the local Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t)
	{
		transform.localEulerAngles = Vector3.Lerp(from, to, t);
	}
}
