using System;
using UnityEngine;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// An instance made by a pool from Original, with the PoolBehaviours on it and under it.
    /// It is active from Pop until the next Push.
    /// </summary>
    public class PoolObject
    {
        private readonly PoolBehaviour[] _behaviours;

        /// <summary>
        /// The behaviours are initialized here, once for the instance's life.
        /// </summary>
        public PoolObject(GameObject original, GameObject instance)
        {
            Original = original;
            Instance = instance;
            IsActive = true;
            _behaviours = instance.GetComponentsInChildren<PoolBehaviour>(true);
            for (var i = 0; i < _behaviours.Length; i++)
            {
                _behaviours[i].PoolObject = this;
                _behaviours[i].Initialize();
            }
        }

        /// <summary>
        /// Raised when the object goes back to its pool.
        /// </summary>
        public event Action<PoolObject> Deactivated;

        public GameObject Original { get; private set; }

        public GameObject Instance { get; private set; }

        public bool IsActive { get; private set; }

        internal void Activate()
        {
            IsActive = true;
            for (var i = 0; i < _behaviours.Length; i++)
            {
                _behaviours[i].Activate();
            }
        }

        internal void Deactivate()
        {
            IsActive = false;
            for (var i = 0; i < _behaviours.Length; i++)
            {
                _behaviours[i].Deactivate();
            }
            Deactivated.Dispatch(this);
        }
    }
}
