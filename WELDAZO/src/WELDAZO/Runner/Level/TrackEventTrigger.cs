/*
 * Stores a track event's type, length and lane, then stretches the object's box collider along z
 * by 0.3 per length unit.
 */
using UnityEngine;
using WELDAZO.Runner.Commands.Enums;

namespace WELDAZO.Runner.Level
{
    public class TrackEventTrigger : MonoBehaviour
    {
		public TrackEventType EventType;
		public int Length;
		public int Lane = 0;

        public void InitEventTrigger(TrackEventType trackEventType, int length, int lane)
        {
			EventType = trackEventType;
            Length = length;
            Lane = lane;
            
            // A zero length leaves the collider's size and center as they were.
            if (length == 0)
            {
                return;
            }

            BoxCollider collider = this.GetComponent<BoxCollider>();
            Vector3 size = collider.size;
            size.z = 0.3f * this.Length;
            collider.size = size;

            Vector3 center = collider.center;
            // Length 4 gives size 1.2 and center 0.45, spanning -0.15 to 1.05, so the first unit
            // stays centered on the origin.
            center.z = (size.z - 0.3f) / 2f;
            collider.center = center;    
        }
    }
}
