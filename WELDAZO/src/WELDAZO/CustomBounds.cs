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
			var renderers = gameObject.GetComponentsInChildren<Renderer>();

			// Starts from the first renderer's box, so the world origin is not taken in; with no
			// renderers the box is empty at the object's position.
			var bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds(transform.position, Vector3.zero);

			foreach (var renderer in renderers) {
				bounds.Encapsulate(renderer.bounds);
			}

			// Center is kept relative to the object's position, as the gizmo and the collider read it.
			Center = bounds.center - transform.position;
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
