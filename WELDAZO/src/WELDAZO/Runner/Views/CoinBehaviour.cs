/*
 * Pooled coin that a magnet drags toward a target. OnInitialize caches the collider and optional
 * first child. Activation resets the pull timer and turns both on, and deactivation turns them
 * off. The editor gizmo draws a vertical line, cyan when IsJumped and yellow otherwise.
 */
namespace WELDAZO.Runner.Views
{
    using System;
    using Unity.ObjectPool;
    using UnityEngine;

    public class CoinBehaviour : PoolBehaviour
    {
        private float _t;
        private Collider _collider;
        private GameObject _childObj;

        [NonSerialized]
        public GameObject[] JumpArcCoins;

        public bool IsJumped { get; set; }
        public float GizmoHeight { get; set; }

        /// <summary>
        /// Time builds up in _t, and the lerp factor is _t squared times the multiplier. Once it
        /// reaches 1, Lerp clamps and the coin lands on the target: with multiplier 4, after 0.5 s
        /// the factor is 0.25 × 4 = 1.
        /// </summary>
        public void Drag(Transform target, float pullSpeedMultiplier)
        {
            _t += Time.deltaTime;
            transform.position = Vector3.Lerp(transform.position, target.position, _t * _t * pullSpeedMultiplier);
        }

        protected override void OnInitialize()
        {
            _collider = GetComponent<Collider>();

            if (transform.childCount > 0)
            {
                _childObj = transform.GetChild(0).gameObject;
            }
        }

        protected override void OnActivate()
        {
            _t = 0f;
            _collider.enabled = true;

            if (_childObj)
            {
                _childObj.SetActive(true);
            }
        }

        protected override void OnDeactivate()
        {
            _collider.enabled = false;

            if (_childObj)
            {
                _childObj.SetActive(false);
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = IsJumped ? Color.cyan : Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + Vector3.up * 0.05f * GizmoHeight);
        }
    }
}
