// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIButtonColor: tints the widget on its object by state: the default colour when normal, the
// disabled colour when disabled.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color disabledColor = Color.grey;

	private bool mInitDone = false;
	private Color mDefaultColor = Color.white;
	private State mState = State.Normal;

	/// <summary>
	/// The colour of the normal state; until set it is the widget's own colour.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
			SetState(mState, true);
		}
	}

	private void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		var widget = GetComponent<UIWidget>();
		if (widget != null) mDefaultColor = widget.color;
	}

	/// <summary>
	/// Changes are shown at once whatever `immediate` says: there are no colour tweens here.
	/// </summary>
	public void SetState(State state, bool immediate)
	{
		Init();
		mState = state;
		var widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = state == State.Disabled ? disabledColor : mDefaultColor;
	}
}
