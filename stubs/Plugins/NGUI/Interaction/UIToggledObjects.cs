// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIToggledObjects: follows the UIToggle on its object: when the toggle is on, the `activate`
// objects are shown and the `deactivate` ones hidden, and the other way round when it is off.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	private void Awake()
	{
		var toggle = GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
	}

	private void Toggle()
	{
		if (!enabled || UIToggle.current == null) return;
		bool on = UIToggle.current.value;
		foreach (var go in activate)
			if (go != null) go.SetActive(on);
		foreach (var go in deactivate)
			if (go != null) go.SetActive(!on);
	}
}
