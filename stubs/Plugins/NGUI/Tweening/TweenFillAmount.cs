// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// TweenFillAmount: the game's own tween (not in stock NGUI), required next to a UISprite: changes
// the fill amount of the sprite on its object from `from` to `to`.
using UnityEngine;

public class TweenFillAmount : UITweener
{
	public float from = 0f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		var sprite = GetComponent<UIBasicSprite>();
		if (sprite != null) sprite.fillAmount = Mathf.Lerp(from, to, factor);
	}
}
