// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UISprite: a widget showing a sprite of an atlas by name; the name is kept. SetSprite is the
// game's own addition to its NGUI.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] private string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public void SetSprite(string sprite)
	{
		spriteName = sprite;
	}

	/// <summary>
	/// Would size the widget to the sprite's pixels; there are no atlas pixels here.
	/// </summary>
	public void MakePixelPerfect() { }
}
