/*
 * Keeps a GameObject following another at a fixed offset in the target's local space. Constrain
 * attaches or reuses the component and records that offset, and a null target removes the
 * component instead. Each LateUpdate re-places the object, and if the target is gone or inactive
 * it raises TargetNulledOrDisabled, or deactivates itself when no handler is attached.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

public class ConstrainToObject : MonoBehaviour 
{
	public event Action<GameObject> TargetNulledOrDisabled;

	public GameObject TargetObject;
	public Vector3 LocalOffset;

	public static ConstrainToObject Constrain(GameObject obj, GameObject to) {
		if (obj == null) return null;

		var constrain = obj.GetComponent<ConstrainToObject>();

		if (to == null) {
			if (constrain != null) DestroyImmediate(constrain);

			return null;
		}

		if (constrain == null) {
			constrain = obj.AddComponent<ConstrainToObject>();
		}

		constrain.TargetObject = to;
		// The offset is stored in the target's local space, so the follower keeps its relative
		// place as the target moves, turns or scales.
		constrain.LocalOffset = to.transform.InverseTransformPoint(obj.transform.position);

		return constrain;
	}
	
	// Update is called once per frame
	public void LateUpdate () 
	{
		if (TargetObject != null && TargetObject.activeSelf) {
			this.transform.position = TargetObject.transform.TransformPoint(LocalOffset);
			return;
		}

		if (TargetNulledOrDisabled != null) {
			TargetNulledOrDisabled.Dispatch(gameObject);
			return;
		}

		this.gameObject.SetActive(false);
	}
}
