// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// SpringPanel: in NGUI it springs a panel to a place; the stand-in moves panels at once and keeps
// only the delegate type its callers name.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}
