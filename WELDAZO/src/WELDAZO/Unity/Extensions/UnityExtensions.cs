using UnityEngine;
using WELDAZO.Runner;

namespace WELDAZO.Unity.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The first object named name under go, at any depth (depth first, inactive ones too);
        /// null when there is none.
        /// </summary>
        public static GameObject FindChild(this GameObject go, string name)
        {
            var transform = go.transform;
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                if (child.name == name)
                {
                    return child;
                }
                var found = child.FindChild(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static bool HasComponent<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() != null;
        }
    }

    public static class TransformExtensions
    {
        public static void SetWorldX(this Transform transform, float x)
        {
            var position = transform.position;
            position.x = x;
            transform.position = position;
        }

        public static void SetWorldY(this Transform transform, float y)
        {
            var position = transform.position;
            position.y = y;
            transform.position = position;
        }

        public static void SetWorldZ(this Transform transform, float z)
        {
            var position = transform.position;
            position.z = z;
            transform.position = position;
        }

        public static void SetLocalY(this Transform transform, float y)
        {
            var position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        public static void SetLocalZ(this Transform transform, float z)
        {
            var position = transform.localPosition;
            position.z = z;
            transform.localPosition = position;
        }

        /// <summary>
        /// Moves transform under parent keeping its local position, rotation and scale.
        /// </summary>
        public static void Reparent(this Transform transform, Transform parent)
        {
            transform.SetParent(parent, false);
        }

        /// <summary>
        /// Back to its parent's origin, unrotated, at scale one.
        /// </summary>
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }

    public static class VectorExtensions
    {
        /// <summary>
        /// A copy with y replaced.
        /// </summary>
        public static Vector3 SetY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }
    }

    public static class NumberExtensions
    {
        /// <summary>
        /// Whole number with thousands grouped by separator (12345 gives "12 345").
        /// </summary>
        public static string GetStringWithSeparator(this float number, string separator = " ")
        {
            return StringDisplay.GetStringWithSeparator(number, separator);
        }
    }
}
