// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIPlayTween: plays, as one, the tweens of tweenTarget (and of its children with includeChildren)
// whose tweenGroup matches, and runs onFinished when all of them have finished. tweenGroupName,
// PlayForward, PlayReverse, Stop, IsPlaying and SetCurrentValueToStart/End are the game's own
// additions to its NGUI.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	/// <summary>
	/// The object whose tweens are played; this object when not set.
	/// </summary>
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public string tweenGroupName = "";
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public bool resetIfDisabled = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private int mActive = 0;
	private Direction mLastDirection = Direction.Forward;

	private GameObject target { get { return tweenTarget != null ? tweenTarget : gameObject; } }

	/// <summary>
	/// The tweens of this group, inactive objects' included.
	/// </summary>
	private List<UITweener> Tweens()
	{
		UITweener[] all = includeChildren ? target.GetComponentsInChildren<UITweener>(true) : target.GetComponents<UITweener>();
		var tweens = new List<UITweener>();
		foreach (var tw in all)
			if (tw.tweenGroup == tweenGroup) tweens.Add(tw);
		return tweens;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>
	/// Plays the group forward or back (playDirection Reverse swaps the two, Toggle turns each
	/// tween round). A target that is not active is first activated with EnableThenPlay, played
	/// as it is with IgnoreDisabledState, and left alone otherwise. With no tween in the group,
	/// all of them have finished at once.
	/// </summary>
	public void Play(bool forward)
	{
		GameObject go = target;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay == EnableCondition.EnableThenPlay) go.SetActive(true);
			else if (ifDisabledOnPlay != EnableCondition.IgnoreDisabledState) return;
		}
		if (playDirection == Direction.Reverse) forward = !forward;
		mLastDirection = forward ? Direction.Forward : Direction.Reverse;

		List<UITweener> tweens = Tweens();
		mActive = tweens.Count;
		if (mActive == 0)
		{
			Finish();
			return;
		}
		foreach (var tw in tweens)
		{
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
			if (playDirection == Direction.Toggle)
			{
				tw.Toggle();
				continue;
			}
			if (resetOnPlay || resetIfDisabled && !tw.enabled)
			{
				tw.Play(forward);
				tw.ResetToBeginning();
			}
			tw.Play(forward);
		}
	}

	private void OnTweenFinished()
	{
		if (mActive > 0 && --mActive == 0) Finish();
	}

	private void Finish()
	{
		if ((int)disableWhenFinished != 0 && (int)disableWhenFinished == (int)mLastDirection) target.SetActive(false);
		EventDelegate.Execute(onFinished);
	}

	/// <summary>
	/// True while any tween of the group runs.
	/// </summary>
	public bool IsPlaying()
	{
		foreach (var tw in Tweens())
			if (tw.playing) return true;
		return false;
	}

	/// <summary>
	/// Stops the group where it is, or back at its start with `reset`; onFinished does not run.
	/// </summary>
	public void Stop(bool reset)
	{
		mActive = 0;
		foreach (var tw in Tweens())
		{
			EventDelegate.Remove(tw.onFinished, OnTweenFinished);
			tw.enabled = false;
			if (reset) tw.SetCurrentValueToStart();
		}
	}

	public void SetCurrentValueToStart()
	{
		foreach (var tw in Tweens()) tw.SetCurrentValueToStart();
	}

	public void SetCurrentValueToEnd()
	{
		foreach (var tw in Tweens()) tw.SetCurrentValueToEnd();
	}
}
