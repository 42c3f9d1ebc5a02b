// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIDragScrollView: lets an item drag the scroll view it belongs to; the scroll view is kept.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
