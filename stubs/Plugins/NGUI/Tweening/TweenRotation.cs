// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// TweenRotation: turns the local rotation from the Euler angles `from` to `to`.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
