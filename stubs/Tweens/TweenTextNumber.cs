// Stand-in for the UI tween component TweenTextNumber: counts the object's Text from one number to
// another, written as a whole number.
using UnityEngine;
using UnityEngine.UI;

public class TweenTextNumber : UITweener
{
	public float from;
	public float to;

	protected override void Sample(float t)
	{
		Text text = GetComponent<Text>();
		if (text != null)
			text.text = Mathf.RoundToInt(Mathf.Lerp(from, to, t)).ToString();
	}
}
