/*
 * Declares a trail mesh builder that holds a buffer of TwoPointsTrailPoint entries, with colours
 * and widths for the start and end of the trail and a lifetime per point, and writes the trail
 * into a Unity Mesh.
 */
using UnityEngine;

namespace WELDAZO.FX
{
    public interface ITwoPointsTrailMeshBuilder
    {
        Color StartingColor
        {
            get;
            set;
        }

        Color EndingColor
        {
            get;
            set;
        }

        float PointLifetime
        {
            get;
            set;
        }

        /// <summary>
        /// Calculated number of points in the buffer
        /// </summary>
        float PointCount
        {
            get;
        }

        float StartingWidth
        {
            get;
            set;
        }

        float EndingWidth
        {
            get;
            set;
        }

        /// <summary>
        /// The mesh is passed by ref, so an implementation may replace the caller's Mesh reference
        /// as well as fill it.
        /// </summary>
        void BuildMesh(ref Mesh mesh);
        void AddPoint(TwoPointsTrailPoint point);
        void UpdateLastPoint(Vector3 basePosition, Vector3 tipPosition);
        void CullExpiredPoints();
        float GetLastAngle();
    }
}
