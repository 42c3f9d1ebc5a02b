// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// SpringPosition: while enabled, pulls the local position towards `target` and turns itself off
// once it arrives.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool ignoreTimeScale = true;

	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 pos = transform.localPosition;
		// Closes the same share of the remaining distance each second, whatever the frame rate.
		pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * delta));
		if ((pos - target).sqrMagnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}
}
