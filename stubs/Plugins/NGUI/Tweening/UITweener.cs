// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UITweener: the base of the tweens. While enabled it moves its factor from 0 (from) to 1 (to),
// or back, over `duration` seconds after `delay`, and samples the value each frame. A bare
// UITweener (standing where a prefab would hold a real tween) keeps the time and changes nothing.
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float mFactor = 0f;
	// 1 when playing towards `to`, -1 when playing back towards `from`.
	private float mSign = 1f;
	private bool mStarted = false;
	private float mStartTime = 0f;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// True while the tween runs: a Once tween stops (and turns disabled) when it ends.
	/// </summary>
	public bool playing { get { return enabled && gameObject.activeInHierarchy; } }

	private void Update()
	{
		Step();
	}

	private void Step()
	{
		float now = ignoreTimeScale ? Time.unscaledTime : Time.time;
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			// The clock starts with the frame of the first step, whose time counts: a tween played
			// with no delay moves by that frame's time inside Play (a reversed one at its start
			// finishes there).
			mStarted = true;
			mStartTime = now - delta + delay;
		}
		if (now < mStartTime) return;
		// Only the time since the delay ended counts.
		delta = Mathf.Min(delta, now - mStartTime);

		mFactor += duration > 0f ? mSign * delta / duration : mSign;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			// Past an end the tween bounces back by the amount it overshot.
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mSign = -mSign;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mSign = -mSign;
			}
		}

		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>
	/// Applies the value at this factor (0 is `from`, 1 is `to`).
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected virtual void OnUpdate(float factor, bool isFinished) { }

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>
	/// Plays on from the current factor in the given direction; a stopped tween starts again
	/// after its delay (with none, it steps at once by the frame's time).
	/// </summary>
	public void Play(bool forward)
	{
		mSign = forward ? 1f : -1f;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
			Step();
		}
	}

	/// <summary>
	/// Turns the direction round: a tween past its start plays back, one at its start plays forward.
	/// </summary>
	internal void Toggle()
	{
		mSign = mFactor > 0f ? -1f : 1f;
		enabled = true;
	}

	/// <summary>
	/// Rewinds to where the current direction starts (from when forward, to when reversed);
	/// the delay applies again on the next play.
	/// </summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mSign < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetCurrentValueToStart()
	{
		mStarted = false;
		mFactor = 0f;
		Sample(0f, false);
	}

	public void SetCurrentValueToEnd()
	{
		mStarted = false;
		mFactor = 1f;
		Sample(1f, false);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}
}
