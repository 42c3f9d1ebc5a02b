// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIBasicSprite: the base of sprites and textures; the fill amount is kept.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
