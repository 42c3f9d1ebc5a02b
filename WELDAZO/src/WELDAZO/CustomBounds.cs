using UnityEngine;

namespace WELDAZO {
	public class CustomBounds : MonoBehaviour {
		public Vector3 Center;
		public Vector3 Extents;

		public Vector3 Size {
			get {
				// Extents are half-sizes, so extents (1, 2, 0.5) give size (2, 4, 1).
				return Extents * 2;
			}
		}

		public void SetAsRendererBounds() {
			// A default Bounds is a zero-size box at the world origin, so encapsulating into it
			// always keeps the origin inside the result.
			var bounds = new Bounds();

			var renderers = gameObject.GetComponentsInChildren<Renderer>();

			foreach (var renderer in renderers) {
				bounds.Encapsulate(renderer.bounds);
			}

			Center = bounds.center;
			Extents = bounds.extents;
		}

		public void OnDrawGizmos() {
			Gizmos.color = new Color32(255, 108, 10, 255);
			Gizmos.DrawWireCube(gameObject.transform.position + Center, Size);
		}

		public void Reset() {
			Center = Vector3.zero;
			Extents = Vector3.zero;
		}

		public void AddCollider() {
			var collider = gameObject.GetComponent<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
			collider.center = Center;
			collider.size = Size;
		}
	}
}
