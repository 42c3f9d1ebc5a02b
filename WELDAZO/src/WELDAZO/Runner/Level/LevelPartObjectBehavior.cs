using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    public enum GroupType
    {
        Pickups,
        Obstacles,
        Environment
    }

    /// <summary>
    /// The root of one group of a placement pass (pickups, obstacles or environment). Its box
    /// collider spans the renderers below it, and Distance is the far z of that span, so the part
    /// is dropped once the player is past it.
    /// </summary>
    public class LevelPartObjectBehavior : MonoBehaviour
    {
        public GroupType GroupType;

        public float Distance { get; private set; }

        public void UpdateCollider()
        {
            var renderers = GetComponentsInChildren<Renderer>();
            var bounds = new UnityEngine.Bounds(transform.position, Vector3.zero);
            foreach (var r in renderers)
            {
                bounds.Encapsulate(r.bounds);
            }

            var box = GetComponent<BoxCollider>();
            if (box == null)
            {
                box = gameObject.AddComponent<BoxCollider>();
            }
            box.center = bounds.center - transform.position;
            box.size = bounds.size;
            Distance = bounds.max.z;
        }
    }

    public static class LevelPartObjectBehaviorExtensions
    {
        /// <summary>
        /// Puts the group under a new level-part root (a copy of rootPrefab when given) and adds it
        /// to the parts list.
        /// </summary>
        public static LevelPartObjectBehavior AddSurfaceForLevelPart(this GameObject group, GameObject rootPrefab, GroupType groupType, List<LevelPartObjectBehavior> parts)
        {
            var root = rootPrefab != null ? Object.Instantiate(rootPrefab) : new GameObject();
            root.name = group.name;
            root.transform.parent = group.transform.parent;
            group.transform.parent = root.transform;

            var part = root.GetComponent<LevelPartObjectBehavior>();
            if (part == null)
            {
                part = root.AddComponent<LevelPartObjectBehavior>();
            }
            part.GroupType = groupType;
            parts.Add(part);
            return part;
        }
    }
}
