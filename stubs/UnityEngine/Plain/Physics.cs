// Part of the Unity engine stand-in: physics (colliders, rigidbodies, raycasts). Collider.bounds is the world box
// around the collider's shape (position, rotation, lossy scale). Core/PhysicsWorld.cs works on those boxes: trigger
// messages, raycasts, CharacterController.Move against solid colliders. Rigidbodies do not simulate (no forces).
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The world box around a local box (center, half size) under a matrix.
        internal static Bounds Box(Matrix4x4 m, Vector3 center, Vector3 extents)
        {
            var e = new Vector3(
                Math.Abs(m.m00) * extents.x + Math.Abs(m.m01) * extents.y + Math.Abs(m.m02) * extents.z,
                Math.Abs(m.m10) * extents.x + Math.Abs(m.m11) * extents.y + Math.Abs(m.m12) * extents.z,
                Math.Abs(m.m20) * extents.x + Math.Abs(m.m21) * extents.y + Math.Abs(m.m22) * extents.z);
            return new Bounds(m.MultiplyPoint3x4(center), e * 2f);
        }

        // A capsule along a local axis (0 x, 1 y, 2 z): the radius scales with the larger of the other two axes' scale.
        internal static Bounds Capsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            int d = direction < 0 || direction > 2 ? 1 : direction;
            float r = radius * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            float half = Math.Max(height * s[d] * 0.5f - r, 0f);
            var axis = new Vector3();
            axis[d] = 1f;
            axis = t.rotation * axis * half;
            var e = new Vector3(Math.Abs(axis.x) + r, Math.Abs(axis.y) + r, Math.Abs(axis.z) + r);
            return new Bounds(t.TransformPoint(center), e * 2f);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Box(transform.localToWorldMatrix, center, size * 0.5f); }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds() { return Capsule(transform, center, radius, height, direction); }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null) return base.WorldBounds();
            Bounds b = sharedMesh.bounds;
            return Box(transform.localToWorldMatrix, b.center, b.extents);
        }
    }

    public sealed class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Bounds WorldBounds() { return Capsule(transform, center, radius, height, 1); }

        // Moves by the motion, stopped by solid colliders (see PhysicsWorld.Move); disabled, it does not move.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            collisionFlags = PhysicsWorld.Move(this, motion);
            isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
            return collisionFlags;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public sealed class Physics
    {
        // Raycasts meet the colliders' world boxes (triggers too, as queriesHitTriggers is on by default); a collider
        // that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
        {
            return PhysicsWorld.Raycast(origin, direction, maxDistance, layermask);
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; other names get user layers from 8 up, in the order first asked for,
        // as the project's tag settings would define them.
        private static readonly string[] s_Names = new string[32];
        private static int s_NextUser = 8;

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                if (s_NextUser >= 32) return -1;
                s_Names[s_NextUser] = layerName;
                return s_NextUser++;
            }
        }
    }
}
