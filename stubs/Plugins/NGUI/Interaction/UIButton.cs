// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIButton: a click (NGUI's OnClick message) runs onClick while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool mIsEnabled = true;

	/// <summary>
	/// A disabled button shows the disabled colour, turns its collider off and ignores clicks.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			var col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
