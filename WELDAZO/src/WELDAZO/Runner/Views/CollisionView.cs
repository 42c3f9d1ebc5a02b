using System;
using strange.extensions.mediation.impl;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Sits on the player's collider and reports its trigger contacts to its mediator.
    /// </summary>
    public class CollisionView : View
    {
        /// <summary>
        /// How far, per axis, the centre of a contact may lie from the player's centre and still
        /// count as straight, middle or normal.
        /// </summary>
        [SerializeField]
        private Vector3 _stubmleTolerance = new Vector3(0.05f, 0.2f, 0.02f);

        /// <summary>
        /// Every stumble is only a stumble: no warning and no red card.
        /// </summary>
        [SerializeField]
        private bool _endlessStumbles;

        public event Action<Collider> TriggerEnter;

        public event Action<Collider> TriggerStay;

        public event Action<Collider> TriggerExit;

        public Vector3 StubmleTolerance
        {
            get { return _stubmleTolerance; }
        }

        public bool EndlessStumbles
        {
            get { return _endlessStumbles; }
        }

        /// <summary>
        /// Seconds a stumble warning lasts.
        /// </summary>
        public float StumbleReleaseTime { get; private set; }

        public void Init(float stumbleReleaseTime)
        {
            StumbleReleaseTime = stumbleReleaseTime;
        }

        private void OnTriggerEnter(Collider other)
        {
            TriggerEnter.Dispatch(other);
        }

        private void OnTriggerStay(Collider other)
        {
            TriggerStay.Dispatch(other);
        }

        private void OnTriggerExit(Collider other)
        {
            TriggerExit.Dispatch(other);
        }
    }
}
