// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIWidget: a drawn rectangle: colour, alpha, size and pivot are kept; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private Pivot mPivot = Pivot.Center;
	[SerializeField] private int mWidth = 100;
	[SerializeField] private int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	/// <summary>
	/// The share of the size that lies left of and below the pivot: (0, 0) for bottom left,
	/// (0.5, 0.5) for the centre, (1, 1) for top right.
	/// </summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>
	/// The corners in local space: bottom left, top left, top right, bottom right.
	/// </summary>
	internal Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>
	/// Asks for a redraw; there is no renderer here.
	/// </summary>
	public void SetDirty() { }
}
