// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIGrid: lays its children out in cells of cellWidth x cellHeight, left to right (Horizontal) or
// top to bottom (Vertical), starting a new line after maxPerLine cells when that is above 0.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;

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

	private void Update()
	{
		if (mReposition) Reposition();
	}

	/// <summary>
	/// The children in order, leaving out inactive ones when hideInactive is set.
	/// </summary>
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int place = maxPerLine > 0 ? i % maxPerLine : i;
			Vector3 pos = list[i].localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				pos.x = place * cellWidth;
				pos.y = -line * cellHeight;
			}
			else
			{
				pos.x = line * cellWidth;
				pos.y = -place * cellHeight;
			}
			list[i].localPosition = pos;
		}
	}
}
