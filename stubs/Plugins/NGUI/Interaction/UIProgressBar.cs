// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIProgressBar: a value from 0 to 1, shown as the fill of its foreground sprite when it has one.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;

	[SerializeField] private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			var sprite = foregroundWidget as UIBasicSprite;
			if (sprite != null) sprite.fillAmount = mValue;
		}
	}
}
