// Stand-in for the UI tween component TweenTextColor: tweens the colour of the object's Graphic
// (Text or Image).
using UnityEngine;
using UnityEngine.UI;

public class TweenTextColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float t)
	{
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
			graphic.color = Color.Lerp(from, to, t);
	}
}
