// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// TweenHeight: changes the height of the widget on its object from `from` to `to`.
using UnityEngine;

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		var widget = GetComponent<UIWidget>();
		if (widget != null) widget.height = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
	}
}
