/*
 * Serializable camera settings; PositionMotionTime holds four timings, and its W component is the
 * field-of-view one.
 */
using UnityEngine;


namespace WELDAZO.Runner.Views.Params
{
	[System.Serializable]
	public class CameraParams
	{
		public float Distance;
		public float Angle;
		public float Offset;
		public float LaneOffset;
		public float FieldOfView;

		[Tooltip("W - это FOV")]
		public Vector4 PositionMotionTime = new Vector4 (0.11f, 0.2f, 0.2f, 0.4f);
	}
}
