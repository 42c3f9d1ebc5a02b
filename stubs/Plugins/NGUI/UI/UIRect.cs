// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIRect: the base of widgets and panels: anchors, alpha, the cached transform, the parent rect.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		/// <summary>
		/// The distance in pixels from the point the anchor is set to.
		/// </summary>
		public int absolute = 0;
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }

	/// <summary>
	/// The nearest rect above this one in the hierarchy, or null.
	/// </summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				var rect = t.GetComponent<UIRect>();
				if (rect != null) return rect;
			}
			return null;
		}
	}

	/// <summary>
	/// Anchors are laid out by NGUI's renderer, which this stand-in does not have: nothing moves.
	/// </summary>
	public void UpdateAnchors() { }
}
