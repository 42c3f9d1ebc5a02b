/*
 * Makes an obstacle's box collider a trigger while the behaviour is enabled. When it touches a
 * collider of another obstacle that its owner does not count as its own, it makes the collider
 * solid again and disables itself. The pool hooks are empty, so pooling adds nothing here.
 */
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class ObstacleCarStubColliderBehavior : PoolBehaviour
    {
        #region Unity lifecycle

        [SerializeField]
        private ObstacleObject _owner;

        [SerializeField]
        private Collider _collider;


        #endregion

        #region MonoBehaviour Events
        /// <summary>
        /// References are fetched again on each enable, replacing the serialized values. Without a
        /// parent ObstacleObject the behaviour disables itself, but the collider is still set as a
        /// trigger.
        /// </summary>
        private void OnEnable()
        {
            _collider = GetComponent<BoxCollider>();
            _owner = GetComponentInParent<ObstacleObject>();
            if (!_owner)
            {
                enabled = false;
            }
            _collider.isTrigger = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Contacts with the owner's own colliders are ignored.
            if (_owner.Contains(other))
                return;

            var otherObstacle = other.GetComponentInParent<ObstacleObject>();
            if (!otherObstacle)
                return;

            // If the component is enabled again later, OnEnable turns the collider back into a
            // trigger.
            enabled = false; //disabling behavior
            _collider.isTrigger = false; //enabling collision again.
        }
        #endregion

        #region Implementation of PoolBehaviour

        protected override void OnInitialize()
        {
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
        }

        #endregion
    }
}
