/*
 * Writes the always-visible bounds to the shared mesh instead of a per-object copy.
 */
using UnityEngine;

namespace WELDAZO.Runner
{
	[RequireComponent(typeof(MeshFilter))]
	public class DrawAlwaysShared : DrawAlways
	{
		protected override void ApplyBoundsToMesh(UnityEngine.Bounds bounds)
		{
			MeshFilter.sharedMesh.bounds = bounds;
		}
	}
}
