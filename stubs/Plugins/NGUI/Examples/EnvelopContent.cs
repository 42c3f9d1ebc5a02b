// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// EnvelopContent (an NGUI example script): sizes the widget on its object to wrap the widgets
// under targetRoot, plus the paddings.
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class EnvelopContent : MonoBehaviour
{
	public Transform targetRoot;
	public int padLeft = 0;
	public int padRight = 0;
	public int padBottom = 0;
	public int padTop = 0;

	private void Start()
	{
		Execute();
	}

	public void Execute()
	{
		var widget = GetComponent<UIWidget>();
		if (widget == null || targetRoot == null || transform.parent == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform.parent, targetRoot);
		float x0 = b.min.x - padLeft;
		float y0 = b.min.y - padBottom;
		float x1 = b.max.x + padRight;
		float y1 = b.max.y + padTop;
		widget.width = Mathf.RoundToInt(x1 - x0);
		widget.height = Mathf.RoundToInt(y1 - y0);
		// The pivot keeps its place on the box: e.g. a centre pivot goes to the box's middle.
		Vector2 po = widget.pivotOffset;
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Lerp(x0, x1, po.x);
		pos.y = Mathf.Lerp(y0, y1, po.y);
		transform.localPosition = pos;
	}
}
