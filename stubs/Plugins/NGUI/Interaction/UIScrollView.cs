// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIScrollView: content under a clipped panel, scrolled by moving the panel one way and its clip
// offset the other, so the visible window stays in place while the content moves. There is no
// dragging here; scrolling is done by the calls below.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;

	/// <summary>
	/// Set by the UICenterOnChild found below this scroll view.
	/// </summary>
	public UICenterOnChild centerOnChild = null;

	public OnDragNotification onDragStarted;

	private UIPanel mPanel;
	private bool mPressed = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>
	/// The content's box in the scroll view's local space, worked out afresh on each call.
	/// </summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>
	/// True when the content is taller than the visible area.
	/// </summary>
	public bool shouldMoveVertically { get { return Mathf.RoundToInt(bounds.size.y - panel.GetViewSize().y) > 0; } }

	/// <summary>
	/// The bounds are not cached in this stand-in, so there is nothing to forget.
	/// </summary>
	public void InvalidateBounds() { }

	/// <summary>
	/// Moves the content by `offset` against the visible window.
	/// </summary>
	private void MoveRelative(Vector3 offset)
	{
		panel.cachedTransform.localPosition += offset;
		Vector2 co = panel.clipOffset;
		co.x -= offset.x;
		co.y -= offset.y;
		panel.clipOffset = co;
	}

	private void ClipArea(out Vector2 min, out Vector2 max)
	{
		Vector4 cr = panel.finalClipRegion;
		min = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		max = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
	}

	/// <summary>
	/// Brings content that has left the visible area back in (or, when larger, makes it cover the
	/// area). Moves are instant in this stand-in. Returns whether it moved.
	/// </summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector2 areaMin, areaMax;
		ClipArea(out areaMin, out areaMax);
		Vector2 offset = NGUIMath.ConstrainRect(b.min, b.max, areaMin, areaMax);
		if (!horizontal) offset.x = 0f;
		if (!vertical) offset.y = 0f;
		if (offset.sqrMagnitude <= 0.1f) return false;
		MoveRelative(offset);
		return true;
	}

	/// <summary>
	/// Scrolls back to the start: the content's left edge and top edge on those of the visible
	/// area, along the directions this view moves in.
	/// </summary>
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector2 areaMin, areaMax;
		ClipArea(out areaMin, out areaMax);
		var offset = new Vector3(canMoveHorizontally ? areaMin.x - b.min.x : 0f, canMoveVertically ? areaMax.y - b.max.y : 0f, 0f);
		if (offset.sqrMagnitude > 0f) MoveRelative(offset);
	}

	/// <summary>
	/// A press starts a drag; a release ends it and brings the content back within bounds.
	/// </summary>
	public void Press(bool pressed)
	{
		if (mPressed && !pressed) RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
		mPressed = pressed;
	}

	/// <summary>
	/// Would place the content from the scroll bars' values; no scroll bar is linked here.
	/// </summary>
	public void UpdatePosition() { }

	/// <summary>
	/// Would show the content's place on the scroll bars; no scroll bar is linked here.
	/// </summary>
	public void UpdateScrollbars() { }
}
