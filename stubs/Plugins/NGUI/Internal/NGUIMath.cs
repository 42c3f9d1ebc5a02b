// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// NGUIMath: the layout sums the stand-in's scroll views, tables and envelopes share.
using UnityEngine;

internal static class NGUIMath
{
	/// <summary>
	/// The box around the corners of the active widgets under `content` (itself included), in
	/// the local space of `relativeTo`. With no widget the box is empty, at the origin.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		var b = new Bounds(Vector3.zero, Vector3.zero);
		if (content == null) return b;
		foreach (var w in content.GetComponentsInChildren<UIWidget>(false))
		{
			if (!w.enabled) continue;
			foreach (var corner in w.localCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any)
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>
	/// How far content spanning contentMin..contentMax must move so that it lies inside the area
	/// areaMin..areaMax, or, if larger than the area, covers it with no gap at either edge.
	/// </summary>
	public static Vector2 ConstrainRect(Vector2 contentMin, Vector2 contentMax, Vector2 areaMin, Vector2 areaMax)
	{
		return new Vector2(Constrain(contentMin.x, contentMax.x, areaMin.x, areaMax.x),
			Constrain(contentMin.y, contentMax.y, areaMin.y, areaMax.y));
	}

	private static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		float size = max - min;
		float lowest = areaMin;
		float highest = areaMax - size;
		if (size > areaMax - areaMin)
		{
			lowest = areaMax - size;
			highest = areaMin;
		}
		return Mathf.Clamp(min, lowest, highest) - min;
	}
}
