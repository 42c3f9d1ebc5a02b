// Part of the Unity engine stand-in: the physics the game rests on, worked on the colliders' world bounds
// (axis-aligned boxes; enabled colliders on active scene objects):
//  - trigger messages, after each fixed step's FixedUpdate as Unity's physics step: OnTriggerEnter/Stay/Exit(Collider)
//    between two overlapping colliders of which one at least is a trigger and one at least moves (has a Rigidbody
//    or is a CharacterController), sent to each collider's object and to its Rigidbody's object (disabled scripts
//    too). A collider that is disabled, deactivated or destroyed leaves its contacts without OnTriggerExit, as in Unity;
//  - raycasts against the boxes;
//  - CharacterController.Move: sideways along x then z, stopped at the faces of solid (non-trigger) colliders or
//    stepping onto an edge no higher than stepOffset, then up or down, stopped on a top (Below: grounded) or
//    under a bottom. The controller's own hierarchy is not in its way.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        private const float Eps = 1e-4f;

        private struct Pair : IEquatable<Pair>
        {
            public Collider A;
            public Collider B;

            public Pair(Collider a, Collider b)
            {
                bool swap = a.GetInstanceID() > b.GetInstanceID();
                A = swap ? b : a;
                B = swap ? a : b;
            }

            public bool Equals(Pair o) { return ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B); }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return A.GetInstanceID() * 397 ^ B.GetInstanceID(); }
        }

        private static HashSet<Pair> s_Contacts = new HashSet<Pair>();

        internal static void Reset()
        {
            s_Contacts.Clear();
        }

        private static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (Object o in Engine.FindObjects(typeof(Collider)))
                if (((Collider)o).enabled) list.Add((Collider)o);
            return list;
        }

        private static bool InWorld(Collider c) { return c.IsAlive && c.enabled && c.gameObject.ActiveInScene; }

        // ---- triggers ----

        internal static void Step()
        {
            List<Collider> all = Colliders();
            if (all.Count < 2 && s_Contacts.Count == 0) return;
            int n = all.Count;
            var boxes = new Bounds[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = all[i].bounds;
                bodies[i] = all[i].attachedRigidbody;
            }
            var now = new HashSet<Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    bool aMoves = bodies[i] != null || a is CharacterController;
                    bool bMoves = bodies[j] != null || b is CharacterController;
                    if (!aMoves && !bMoves) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (boxes[i].Intersects(boxes[j])) now.Add(new Pair(a, b));
                }
            HashSet<Pair> before = s_Contacts;
            s_Contacts = now;
            foreach (Pair p in before)
                if (!now.Contains(p) && InWorld(p.A) && InWorld(p.B)) Send(p, "OnTriggerExit");
            foreach (Pair p in now)
                Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        private static void Send(Pair p, string message)
        {
            Send(p.A, message, p.B);
            Send(p.B, message, p.A);
        }

        private static void Send(Collider self, string message, Collider other)
        {
            if (!self.IsAlive || !other.IsAlive) return;
            GameObject go = self.gameObject;
            Messages.SendToObject(go, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) Messages.SendToObject(body.gameObject, message, other);
        }

        // ---- raycasts ----

        internal static RaycastHit[] Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    if (Math.Abs(d[k]) < 1e-8f)
                    {
                        miss = origin[k] < lo[k] || origin[k] > hi[k];
                        continue;
                    }
                    float t1 = (lo[k] - origin[k]) / d[k], t2 = (hi[k] - origin[k]) / d[k];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                // A ray starting inside the box does not meet it.
                if (miss || near < -Eps || near > maxDistance) continue;
                float dist = Math.Max(near, 0f);
                hits.Add(new RaycastHit { point = origin + d * dist, distance = dist, collider = c });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // ---- the character controller ----

        internal static CollisionFlags Move(CharacterController cc, Vector3 motion)
        {
            Transform t = cc.transform;
            var solids = new List<Bounds>();
            foreach (Collider c in Colliders())
                if (!c.isTrigger && c != cc && !c.transform.IsChildOf(t)) solids.Add(c.bounds);
            Bounds box = cc.bounds;
            var flags = CollisionFlags.None;
            var off = Vector3.zero;
            foreach (int axis in new[] { 0, 2 })
            {
                float m = motion[axis];
                if (m == 0f) continue;
                foreach (Bounds s in solids)
                {
                    Bounds at = Shifted(box, off);
                    int o1 = axis == 0 ? 2 : 0;
                    if (!Overlaps(at, s, 1) || !Overlaps(at, s, o1)) continue;
                    float gap = m > 0f ? s.min[axis] - at.max[axis] : s.max[axis] - at.min[axis];
                    bool ahead = m > 0f ? gap >= -Eps && gap < m : gap <= Eps && gap > m;
                    if (!ahead) continue;
                    float climb = s.max.y - at.min.y;
                    if (climb <= cc.stepOffset)
                    {
                        off.y += climb;
                        continue;
                    }
                    m = m > 0f ? Math.Max(gap, 0f) : Math.Min(gap, 0f);
                    flags |= CollisionFlags.Sides;
                }
                off[axis] += m;
            }
            float my = motion.y;
            Bounds from = Shifted(box, off);
            foreach (Bounds s in solids)
            {
                if (!Overlaps(from, s, 0) || !Overlaps(from, s, 2)) continue;
                if (my <= 0f)
                {
                    float gap = s.max.y - from.min.y;
                    if (gap > Eps || gap < my) continue;
                    my = Math.Min(gap, 0f);
                    flags |= CollisionFlags.Below;
                }
                else
                {
                    float gap = s.min.y - from.max.y;
                    if (gap < -Eps || gap > my) continue;
                    my = Math.Max(gap, 0f);
                    flags |= CollisionFlags.Above;
                }
            }
            off.y += my;
            t.position += off;
            return flags;
        }

        private static Bounds Shifted(Bounds b, Vector3 by) { return new Bounds(b.center + by, b.size); }

        private static bool Overlaps(Bounds a, Bounds b, int axis) { return a.min[axis] < b.max[axis] - Eps && a.max[axis] > b.min[axis] + Eps; }
    }
}
