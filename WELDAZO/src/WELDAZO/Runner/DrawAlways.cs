using System;
using UnityEngine;

namespace WELDAZO.Runner
{
	/// <summary>
	/// Can be used to make a mesh always rendered (even if it is not on the screen)
	/// child class chose when deep copy of mesh or use shared
	/// </summary>
	[RequireComponent(typeof(MeshFilter))]
	public class DrawAlways : MonoBehaviour
	{
		private Bounds bounds;
		[SerializeField]
		private Color color;

		protected MeshFilter MeshFilter { get; private set; }

		void Awake()
		{
			MeshFilter = gameObject.GetComponent<MeshFilter>();
			if (color.a == 0f)
			{
				color = new Color(UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
			}
			if (MeshFilter == null)
			{
			}
		}

		void Update()
		{
			var cameraTm = Camera.main.transform;
			var halfDistance = (Camera.main.farClipPlane - Camera.main.nearClipPlane) / 2f;
			
			var halfPos = cameraTm.position + cameraTm.forward * halfDistance;
			var size = 500;

			var center = transform.InverseTransformPoint(halfPos);

			// The bounds are centered halfway along the view and 500 units on each side; the
			// center is in the mesh's local space, relative to this transform, so the mesh is
			// never culled.
			bounds = new Bounds(center, Vector3.one * (size));
			Debug.DrawRay(MeshFilter.transform.TransformPoint(bounds.center), Vector3.up, color);

			ApplyBoundsToMesh(bounds);
		}

		protected virtual void ApplyBoundsToMesh(Bounds bounds)
		{
			// Reading mesh gives this object its own copy, leaving other users of the shared mesh
			// untouched.
			MeshFilter.mesh.bounds = bounds;
		}
	}
}
