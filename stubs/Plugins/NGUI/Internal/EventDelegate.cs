// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// EventDelegate: a callback kept in the lists NGUI components fire (onClick, onChange, onFinished); one set
// in a prefab names its target script and the method (without parameters) to call on it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;

	[NonSerialized] private Callback mCallback;

	/// <summary>
	/// A one-shot delegate is taken out of its list after it has run once.
	/// </summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public bool Execute()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			var method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
		}
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return mCallback == null;
		var cb = obj as Callback;
		if (cb != null) return mCallback == cb;
		var other = obj as EventDelegate;
		return other != null && mCallback == other.mCallback;
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : 0;
	}

	/// <summary>
	/// Runs every delegate of the list in order. Delegates may change the list while it runs:
	/// one that removes itself or others is not skipped over, one-shot delegates are removed.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>
	/// The same callback is kept once: adding it again returns the delegate already in the list.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var del in list)
			if (del != null && del.Equals(callback)) return del;
		var added = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(added);
		return added;
	}

	/// <summary>
	/// Replaces the whole list with this one callback.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(del => del != null && del.Equals(callback)) > 0;
	}
}
