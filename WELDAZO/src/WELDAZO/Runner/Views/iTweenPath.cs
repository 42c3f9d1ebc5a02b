using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Editor-configured path of nodes, each with a position, rotation and duration. The get
    /// methods expose these as parallel sequences that share the same index order.
    /// </summary>
    public class iTweenPath : MonoBehaviour
    {
        public Color PathColor = Color.cyan;

        public List<Orient> nodes = new List<Orient>();

        [System.Serializable]
        public class Orient
        {
            public Vector3 Position;
            public Vector3 Rotation;
            public float Duration;
        }

        void OnDrawGizmosSelected()
        {
            if (nodes.Count > 0)
            {
                // Node positions are treated as coordinates in the parent's space, or in world
                // space when there is no parent.
                Matrix4x4 toWorldMatrix = Matrix4x4.identity;
                if (transform.parent != null)
                {
                    toWorldMatrix = transform.parent.localToWorldMatrix;
                }

                // The line is drawn only while the object is selected in the editor, and always in
                // cyan.
                iTween.DrawLine(
                    nodes
                        .Select(item => toWorldMatrix.MultiplyPoint3x4(item.Position))
                        .ToArray(),
                    Color.cyan);
            }
        }

        public IEnumerable<Vector3> GetPath()
        {
            // Returns a lazy sequence in the parent's local coordinates, untransformed, evaluated
            // against the current nodes when it is enumerated.
            return nodes.Select(item => item.Position);
        }

        public IEnumerable<Vector3> GetRotation()
        {
            return nodes.Select(item => item.Rotation);
        }

        public IEnumerable<float> GetDuration()
        {
            return nodes.Select(item => item.Duration);
        }
    }
}
