// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UILocalize: shows Localization's text for `key` on the label (or sprite name) of its object,
// at Start, when enabled again, and whenever the language changes. In the game's NGUI OnLocalize
// is public and `value` can be read.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UILocalize : MonoBehaviour
{
	private static readonly List<UILocalize> mActive = new List<UILocalize>();

	public string key;

	private bool mStarted = false;

	/// <summary>
	/// The text shown: the label's text, or the sprite's name on a sprite.
	/// </summary>
	public string value
	{
		get
		{
			var widget = GetComponent<UIWidget>();
			var label = widget as UILabel;
			if (label != null) return label.text;
			var sprite = widget as UISprite;
			return sprite != null ? sprite.spriteName : "";
		}
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			var widget = GetComponent<UIWidget>();
			var label = widget as UILabel;
			var sprite = widget as UISprite;
			if (label != null) label.text = value;
			else if (sprite != null) sprite.spriteName = value;
		}
	}

	private void OnEnable()
	{
		mActive.Add(this);
		if (mStarted) OnLocalize();
	}

	private void OnDisable()
	{
		mActive.Remove(this);
	}

	private void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	/// <summary>
	/// Without a key, the label's own text is taken as the key.
	/// </summary>
	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			var label = GetComponent<UILabel>();
			if (label != null) key = label.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}

	/// <summary>
	/// Re-localizes every started UILocalize that is enabled, after a change of language or texts.
	/// </summary>
	internal static void LocalizeAll()
	{
		foreach (var loc in mActive.ToArray())
			if (loc.mStarted && loc.enabled) loc.OnLocalize();
	}
}
