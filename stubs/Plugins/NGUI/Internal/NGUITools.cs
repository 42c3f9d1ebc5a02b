// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// NGUITools: helpers for children, layers and activity. AddInstantiatedChild is the game's own
// addition to its NGUI.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A new empty object under `parent`, at its origin, on its layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		return AddInstantiatedChild(parent, new GameObject());
	}

	/// <summary>
	/// A copy of `prefab` under `parent`, at its origin, on its layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		return AddInstantiatedChild(parent, go);
	}

	/// <summary>
	/// Puts an object made elsewhere (e.g. taken from a pool) under `parent`, at its origin with
	/// no rotation and unit scale, on the parent's layer.
	/// </summary>
	public static GameObject AddInstantiatedChild(GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Puts the object and everything under it on this layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int RandomRange(int min, int max)
	{
		if (min >= max) return min;
		return Random.Range(min, max + 1);
	}
}
