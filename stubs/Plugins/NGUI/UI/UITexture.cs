// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UITexture: a widget showing a whole texture; the texture is kept.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
