// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// TweenPosition: moves the local position (or the world position) from `from` to `to`.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 value = Vector3.Lerp(from, to, factor);
		if (worldSpace) transform.position = value;
		else transform.localPosition = value;
	}
}
