// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UILabel: a text widget; the text is kept. SetText is the game's own addition to its NGUI.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>
	/// Shows any value as text (numbers the way ToString writes them; null as empty).
	/// </summary>
	public void SetText(object value)
	{
		text = value != null ? value.ToString() : "";
	}
}
