// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UICamera: NGUI's event camera. Enabled ones are listed in `list`, with the keys that submit and
// cancel.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;

	private void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}
}
