/*
 * Extension methods that convert between grid positions and world space, and that query level
 * data. A grid cell is 0.2 world units per lane along x and 0.3 per distance step along z, with
 * distance 0 at z 0. Arrays of object instances can be searched and filtered by ID, position,
 * category or shape bounds. ID 0 counts as invalid, and LevelConstants.InvalidObjectInstance is
 * returned when a lookup finds nothing. The segment template helpers concatenate and sort its
 * object arrays and find lane limits at a given distance from its lane segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    public static class LevelDataExtensions
    {
        public static Vector3 ToWorldPosition(this Position pos)
        {
            // Distance 0 is assumed to be z offset 0, although cells are not square
            return new Vector3(pos.Lane*0.2f, 0, pos.Distance*0.3f);
        }

        /// <summary>
        /// Floors each axis, so any point inside a cell maps to that cell. For example, x 0.39
        /// gives 0.39/0.2 = 1.95, which becomes lane 1, and x -0.05 gives -0.25, which becomes lane
        /// -1.
        /// </summary>
        public static Position ToLevelPosition(this Vector3 pos)
        {
            return new Position(Mathf.FloorToInt(pos.x/0.2f),
                Mathf.FloorToInt(pos.z/0.3f));
        }

        /// <summary>
        /// Rounds to the nearest grid point instead of flooring, so x 0.39 gives lane 2. This
        /// recovers positions that were produced by ToWorldPosition.
        /// </summary>
        public static Position ToSnappedLevelPosition(this Vector3 pos)
        {
            return new Position(Mathf.RoundToInt(pos.x/0.2f),
                Mathf.RoundToInt(pos.z/0.3f));
        }

        /// <summary>
        /// Min is inclusive and Max is exclusive on both axes, so MinX 0 and MaxX 2 cover lanes 0
        /// and 1 only.
        /// </summary>
        public static bool Contains(this Bounds bounds, Position point)
        {
            return point.Lane >= bounds.MinX && point.Lane < bounds.MaxX
                && point.Distance >= bounds.MinZ && point.Distance < bounds.MaxZ;
        }

        /// <summary>
        /// A shaped object tests the point, made relative to the object's own position, against its
        /// shape bounds. An object without a shape occupies only its own cell.
        /// </summary>
        public static bool Contains(this ObjectInstance objectInstance, Position point)
        {
            if (objectInstance.Desc.Shape != null)
            {
                return Contains(objectInstance.Desc.Shape.Bounds, point - objectInstance.Position);
            }
            return objectInstance.Position == point;
        }

        /// <summary>
        /// After subtracting the segment offset, the point must lie in distances 0 to Length-1 and
        /// in the five lanes from -2 to 2 inclusive.
        /// </summary>
        public static bool Contains(this Segment segment, Position point)
        {
            var p = (point - segment.Offset);
            return
                p.Distance >= 0 && p.Distance < segment.Length
                && p.Lane >= -2 && p.Lane <= 2;
        }


        /// <summary>
        /// Zero is the only ID treated as invalid; the same rule is used by IsValid, FindByID and
        /// FindIndexByID.
        /// </summary>
        public static bool IsValidID(this int id)
        {
            return id != 0;
        }

        public static bool IsValid(this ObjectInstance objectInstance)
        {
            return objectInstance.ID != 0;
        }

        /// <summary>
        /// Returns the first instance whose ID matches. ID 0 returns the invalid instance without
        /// scanning, so an instance stored with ID 0 is never found.
        /// </summary>
        public static ObjectInstance FindByID(this ObjectInstance[] objectInstances, int id)
        {
            if (id == 0)
            {
                return LevelConstants.InvalidObjectInstance;
            }

            var index = Array.FindIndex(objectInstances, x => x.ID == id);
            return index != -1 ? objectInstances[index] : LevelConstants.InvalidObjectInstance;
        }

        /// <summary>
        /// Same lookup as FindByID, but it reports -1 for ID 0 or when nothing matches.
        /// </summary>
        public static int FindIndexByID(this ObjectInstance[] objectInstances, int id)
        {
            return id == 0
                ? -1
                : Array.FindIndex(objectInstances, x => x.ID == id);
        }

        /// <summary>
        /// Matches on exact Position only, ignoring shapes and IDs, and returns the first hit or
        /// the invalid instance.
        /// </summary>
        public static ObjectInstance FindAtPosition(this ObjectInstance[] objectInstances, Position position)
        {
            var index = Array.FindIndex(objectInstances, x => x.Position == position);
            return index != -1 ? objectInstances[index] : LevelConstants.InvalidObjectInstance;
        }

        /// <summary>
        /// Every filter returns a new array in the original order, which may be empty.
        /// </summary>
        public static ObjectInstance[] Filter(this ObjectInstance[] objectInstances, Predicate<ObjectInstance> match)
        {
            return Array.FindAll(objectInstances, x => match(x));
        }

        public static ObjectInstance[] FilterByCategory(this ObjectInstance[] objectInstances,
            ObjectCategory category)
        {
            return Filter(objectInstances, x => x.Desc.Category == category);
        }

        public static ObjectInstance[] FilterByCategory(this ObjectInstance[] objectInstances,
            params ObjectCategory[] categories)
        {
            // For each instance, the category list is searched linearly.
            return Filter(objectInstances, x => categories.Contains(x.Desc.Category));
        }

        public static ObjectInstance[] FilterByPosition(this ObjectInstance[] objectInstances, Position position)
        {
            return Filter(objectInstances, x => x.Position == position);
        }

        /// <summary>
        /// Uses the shape-aware Contains, so an object matches when any cell of its bounds covers
        /// the point.
        /// </summary>
        public static ObjectInstance[] FilterIntersecting(this ObjectInstance[] objectInstances, Position point)
        {
            return Filter(objectInstances, x => Contains(x, point));
        }

        /// <summary>
        /// Returns the largest far edge over all instances. An empty array returns 0 because Max
        /// throws on an empty sequence.
        /// </summary>
        public static int FindMaxZ(this ObjectInstance[] objectInstances)
        {
            return objectInstances.Length > 0 ? objectInstances.Select(x => x.GetMaxZ()).Max() : 0;
        }

        /// <summary>
        /// Gives the far z edge in cell units. For Details, the largest local prefab z is converted
        /// from world units with /0.3 and rounded, so position 10 with local z 0.9 gives 10+3=13.
        /// For shaped objects the edge is position plus bounds MaxZ. Any other object extends one
        /// cell past its position.
        /// </summary>
        public static int GetMaxZ(this ObjectInstance objectInstance)
        {
            var maxZ = objectInstance.Position.Distance;
            if (objectInstance.Desc.Category == ObjectCategory.Details)
            {
                var detailsData = objectInstance.Data as DetailsObjectInstanceData;
                var maxLocalZ = detailsData.PrefabInstances.Select(x => x.Position.z).Max();
                maxZ += Mathf.RoundToInt(maxLocalZ/0.3f);
            }
            else if (objectInstance.Desc.Shape != null)
            {
                maxZ += objectInstance.Desc.Shape.Bounds.MaxZ;
            }
            else
            {
                maxZ++;
            }
            return maxZ;
        }

        public static bool IsCheckPointTrigger(this ObjectInstance objectInstance)
        {
            // A checkpoint trigger is recognised only by a substring of its description's name.
            return objectInstance.Desc.Name.Contains("ContestCheckPoint");
        }

        /// <summary>
        /// Concatenation order is Environment, Details, Props, Triggers, Coins, Pickups. The
        /// sequence is lazy, so it reflects the arrays at the time it is enumerated.
        /// </summary>
        public static IEnumerable<ObjectInstance> CombineObjectInstances(this SegmentTemplate segmentTemplate)
        {
            return
                segmentTemplate.Environment.Concat(
                    segmentTemplate.Details)
                    .Concat(segmentTemplate.Props)
                    .Concat(segmentTemplate.Triggers)
                    .Concat(segmentTemplate.Coins)
                    .Concat(segmentTemplate.Pickups);
        }

        public static IEnumerable<ObjectInstance> CombineObjectInstancesExceptCoins(
            this SegmentTemplate segmentTemplate)
        {
            return
                segmentTemplate.Environment.Concat(
                    segmentTemplate.Details)
                    .Concat(segmentTemplate.Props)
                    .Concat(segmentTemplate.Triggers)
                    .Concat(segmentTemplate.Pickups);
        }

        /// <summary>
        /// Orders by distance, then lane, then description name, which gives a deterministic order
        /// for objects sharing a cell.
        /// </summary>
        public static IEnumerable<ObjectInstance> SortObjectInstances(this IEnumerable<ObjectInstance> objectInstances)
        {
            return
                objectInstances.OrderBy(x => x.Position.Distance)
                    .ThenBy(x => x.Position.Lane)
                    .ThenBy(x => x.Desc.Name);
        }

        /// <summary>
        /// Returns -1 when the template has no exit lanes.
        /// </summary>
        public static int FindMinExitLane(this SegmentTemplate segmentTemplate)
        {
            var exitLanes = segmentTemplate.Lanes.ExitLanes;
            return exitLanes.Any() ? exitLanes.Min() : -1;
        }

        /// <summary>
        /// Lazily yields each lane segment whose distance range includes the given distance, with
        /// both ends inclusive.
        /// </summary>
        public static IEnumerable<Lanes.LaneSegment> FindLaneSegmentsAt(this Lanes lanes, int distance)
        {
            foreach (var segment in lanes.LaneSegments)
            {
                if (distance >= segment.StartPosition.Distance
                    && distance <= segment.EndPosition.Distance)
                {
                    yield return segment;
                }
            }
        }

        /// <summary>
        /// Finds the smallest start lane among segments covering the distance, or -1 if none cover
        /// it. hasInfo makes the first match always replace the -1 default.
        /// </summary>
        public static int FindMinLaneAt(this SegmentTemplate segmentTemplate, int distance)
        {
            var laneSegments = segmentTemplate.Lanes.LaneSegments;
            var minLane = -1;

            var hasInfo = 0;
            var cnt = laneSegments.Length;
            for (var i = 0; i < cnt; ++i)
            {
                var segment = laneSegments[i];
                if (distance >= segment.StartPosition.Distance
                    && distance <= segment.EndPosition.Distance)
                {
                    if (hasInfo == 0
                        || segment.StartPosition.Lane < minLane)
                    {
                        minLane = segment.StartPosition.Lane;
                    }
                    ++hasInfo;
                }
            }
            return minLane;
        }

        /// <summary>
        /// Finds the largest start lane among covering segments, or 1 if none cover it. Because the
        /// first match always replaces the default, a single covering segment at lane 0 returns 0,
        /// not 1.
        /// </summary>
        public static int FindMaxLaneAt(this SegmentTemplate segmentTemplate, int distance)
        {
            var laneSegments = segmentTemplate.Lanes.LaneSegments;
            var maxLane = 1;
            var hasInfo = 0;
            var cnt = laneSegments.Length;
            for (var i = 0; i < cnt; ++i)
            {
                var segment = laneSegments[i];
                if (distance >= segment.StartPosition.Distance
                    && distance <= segment.EndPosition.Distance)
                {
                    if (hasInfo == 0
                        || segment.StartPosition.Lane > maxLane)
                    {
                        maxLane = segment.StartPosition.Lane;
                    }
                    ++hasInfo;
                }
            }
            return maxLane;
        }
    }
}
