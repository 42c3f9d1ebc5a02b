// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UITable: stacks its children top to bottom, each as tall as the widgets inside it, with their
// left edges lined up; onCustomSort, when set, decides the order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public Comparison<Transform> onCustomSort;

	private bool mReposition = false;

	/// <summary>
	/// Set to lay the children out on the next frame.
	/// </summary>
	public bool repositionNow
	{
		set { if (value) mReposition = true; }
	}

	private void Start()
	{
		Reposition();
	}

	private void LateUpdate()
	{
		if (mReposition) Reposition();
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public void Reposition()
	{
		mReposition = false;
		float y = 0f;
		foreach (Transform child in GetChildList())
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child, child);
			Vector3 scale = child.localScale;
			Vector3 pos = child.localPosition;
			pos.x = padding.x - b.min.x * scale.x;
			pos.y = -y - padding.y - b.max.y * scale.y;
			child.localPosition = pos;
			y += b.size.y * scale.y + padding.y * 2f;
		}
	}
}
