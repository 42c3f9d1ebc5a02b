using System;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A stats mark on the track: when the player passes it, Triggered reports the mark with the
    /// player's lane, whether the player was between lanes, and how far the track had been cleared
    /// over it (null when it was not).
    /// </summary>
    public class TrackStatsTrigger : MonoBehaviour
    {
        public static event Action<GameObject, Lane, bool, float?> Triggered;

        private float? _clearedTill;
        private bool _passed;

        private void OnEnable()
        {
            // Pooled marks start fresh on each use.
            _clearedTill = null;
            _passed = false;
        }

        public void OnClear(float clearedTill)
        {
            _clearedTill = clearedTill;
        }

        private void OnTriggerEnter(Collider col)
        {
            var player = col.attachedRigidbody != null ? col.attachedRigidbody.gameObject : col.gameObject;
            if (_passed || !player.CompareTag("Player"))
            {
                return;
            }
            _passed = true;

            // The same ±0.1 dead zone as GameState.CurrentLane; off a lane centre (0.2 apart) the
            // player is mid-swipe.
            var x = player.transform.position.x;
            var lane = x < -0.1f ? Lane.Left : x > 0.1f ? Lane.Right : Lane.Center;
            var isInSwipe = Mathf.Abs(x - Mathf.Round(x / 0.2f) * 0.2f) > 0.01f;
            var handler = Triggered;
            if (handler != null)
            {
                handler(gameObject, lane, isInSwipe, _clearedTill);
            }
        }
    }
}
