// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UICenterOnChild: on the object holding a scroll view's items, scrolls so that the item nearest
// the middle of the visible area sits in the middle. Moves are instant, so onFinished follows
// onCenter at once. centerBetween and CenterOnChild are the game's own additions to its NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	/// <summary>
	/// With true the middle falls between the two items nearest to it instead of on one.
	/// </summary>
	public bool centerBetween = false;

	private UIScrollView mScrollView;
	private GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	private void OnEnable()
	{
		FindScrollView();
		Recenter();
	}

	private UIScrollView FindScrollView()
	{
		if (mScrollView == null)
		{
			for (Transform t = transform; t != null && mScrollView == null; t = t.parent)
				mScrollView = t.GetComponent<UIScrollView>();
			if (mScrollView != null) mScrollView.centerOnChild = this;
		}
		return mScrollView;
	}

	/// <summary>
	/// The items in layout order: the grid's or table's list when there is one, else the active
	/// children.
	/// </summary>
	private List<Transform> Items()
	{
		var grid = GetComponent<UIGrid>();
		if (grid != null) return grid.GetChildList();
		var table = GetComponent<UITable>();
		if (table != null) return table.GetChildList();
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeInHierarchy) list.Add(child);
		}
		return list;
	}

	private Vector3 PanelCenter()
	{
		Vector3[] corners = mScrollView.panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	/// <summary>
	/// Centres on the item nearest the middle (or between the two nearest, with centerBetween).
	/// </summary>
	public void Recenter()
	{
		if (FindScrollView() == null) return;
		List<Transform> items = Items();
		if (items.Count == 0) return;
		Vector3 center = PanelCenter();
		items.Sort((a, b) => (a.position - center).sqrMagnitude.CompareTo((b.position - center).sqrMagnitude));
		if (centerBetween && items.Count > 1)
			CenterOn(items[0], (items[0].position + items[1].position) * 0.5f);
		else
			CenterOn(items[0], items[0].position);
	}

	public void CenterOn(Transform target)
	{
		if (target == null || FindScrollView() == null) return;
		CenterOn(target, target.position);
	}

	/// <summary>
	/// Centres on the item at this place in the layout order. Moves are always instant here,
	/// so `animated` changes nothing.
	/// </summary>
	public void CenterOnChild(int index, bool animated)
	{
		if (FindScrollView() == null) return;
		List<Transform> items = Items();
		if (index >= 0 && index < items.Count) CenterOn(items[index], items[index].position);
	}

	private void CenterOn(Transform target, Vector3 point)
	{
		Transform panelTrans = mScrollView.panel.cachedTransform;
		Vector3 delta = panelTrans.InverseTransformPoint(point) - panelTrans.InverseTransformPoint(PanelCenter());
		if (!mScrollView.canMoveHorizontally) delta.x = 0f;
		if (!mScrollView.canMoveVertically) delta.y = 0f;
		delta.z = 0f;
		panelTrans.localPosition -= delta;
		Vector2 co = mScrollView.panel.clipOffset;
		co.x += delta.x;
		co.y += delta.y;
		mScrollView.panel.clipOffset = co;

		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
		if (onFinished != null) onFinished();
	}
}
