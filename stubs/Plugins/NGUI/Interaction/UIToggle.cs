// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIToggle: a check box or, with a group number above 0, a radio button: turning one of a group
// on turns the others off. A click flips it; onChange runs on every change with `current` set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	private static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>
	/// The toggle whose onChange is running.
	/// </summary>
	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mIsActive = true;
	private bool mStarted = false;

	/// <summary>
	/// Before Start this sets startsActive. A radio button that is on cannot be turned off this
	/// way (unless optionCanBeNone): another one of its group must be turned on.
	/// </summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	private void OnEnable()
	{
		list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}

	private void Start()
	{
		if (mStarted) return;
		// Starting from the opposite state makes Set announce the starting state.
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	private void OnClick()
	{
		if (enabled) value = !value;
	}

	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			foreach (var other in list.ToArray())
				if (other != this && other.group == group) other.Set(false, notify);
		}
		mIsActive = state;

		if (notify && current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
