/*
 * Pooled obstacle that turns its serialized colliders and its child ObstacleNeighborDetector on
 * and off as the pool activates and deactivates it. OnInitialize finds the detector and records
 * each collider's local position. OnDeactivate disables the colliders and puts them back at those
 * positions. OnActivate turns everything back on through SetCollidersActive.
 */
using System;

using WELDAZO.Generic.Monads;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    [DisallowMultipleComponent]
    public class ObstacleObject : BehaviourForBatching
    {
        private ObstacleNeighborDetector _subBehavior;
        [SerializeField]
        private Collider[] _colliders;
        /// <summary>
        /// Local positions taken in OnInitialize, in the same order as _colliders, and restored by
        /// OnDeactivate.
        /// </summary>
        private Vector3[] _colliderInitialPos;

        public ObstacleType ObstacleType;

        public int Length { get; set; }

        public bool Enabled { get; private set; }
        
        public Collider[] GetObjColliders()
        {
            return _colliders;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _subBehavior = GetComponentInChildren<ObstacleNeighborDetector>();

            // Without serialized colliders the position array is never created, and OnDeactivate
            // returns before using it.
            if (_colliders == null)
            {
                return;
            }

            _colliderInitialPos = new Vector3[_colliders.Length];
            for (int i = 0; i < _colliders.Length; i++)
            {
                _colliderInitialPos[i] = _colliders[i].transform.localPosition;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            SetCollidersActive(true);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if (_colliders == null)
                return;

            // The detector is optional, so the Unity object check skips it when none was found.
            if (_subBehavior)
                _subBehavior.enabled = false;

            for (int i = 0; i < _colliders.Length; i++)
            {
                var col = _colliders[i];
                col.enabled = false;
                col.transform.localPosition = _colliderInitialPos[i];
            }
        }

        public void SetCollidersActive(bool enable)
        {
            if (_subBehavior)
                _subBehavior.enabled = enable;

            if (_colliders != null)
            {
                foreach (var col in _colliders)
                {
                    col.enabled = enable;
                }
            }

            // Enabled holds the last value passed here, including the one from OnActivate.
            Enabled = enable;
        }

        /// <summary>
        /// True when the collider is one of this obstacle's serialized colliders.
        /// </summary>
        public bool Contains(Collider collider)
        {
            return Array.IndexOf(_colliders, collider) > -1;
        }
    }
}
