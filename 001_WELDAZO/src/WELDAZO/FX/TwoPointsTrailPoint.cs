using UnityEngine;

namespace WELDAZO.FX
{
    /// <summary>
    /// One sample of a two-point trail: the base and tip positions of the trail's edge, and when
    /// the sample was taken (for PointLifetime).
    /// </summary>
    public class TwoPointsTrailPoint
    {
        public Vector3 BasePosition;

        public Vector3 TipPosition;

        public float TimeCreated;
    }
}
