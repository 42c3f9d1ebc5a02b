/*
 * A trigger box on an obstacle that records colliders of other obstacles overlapping it. It raises
 * Detected whenever IsOn switches between having and not having such neighbours, and
 * ObstacleStubColliderBehaviour listens to that event.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class ObstacleNeighborDetector : PoolBehaviour
	{
		public event Action<ObstacleNeighborDetector> Detected;

		[SerializeField]
		private ObstacleObject _owner;

		[SerializeField]
		private Collider _detector;

		private bool _isOn;

		[SerializeField]
		private List<Collider> _detectedList = new List<Collider>();

		public bool IsOn
		{
			get { return _isOn; }
			private set
			{
				// Detected fires only when the state changes, not on every enter or exit.
				if (_isOn == value)
					return;

				_isOn = value;
				Detected.Dispatch(this);
			}
		}

		private void OnEnable()
		{
			// A BoxCollider on the same GameObject is required; it is switched to trigger mode on
			// every enable.
			_detector = GetComponent<BoxCollider>();
			_owner = GetComponentInParent<ObstacleObject>();
			if (!_owner)
			{
				enabled = false;
			}

			_detector.isTrigger = true;
		}

		private void OnDisable()
		{
			// Each tracked collider is released through OnTriggerExit, so IsOn drops to false and
			// Detected fires before the object goes inactive.
			while (_detectedList.Count > 0)
				OnTriggerExit(_detectedList[0]);
		}

		private void OnTriggerEnter(Collider collider)
		{
            // Colliders of the owning obstacle and colliders already tracked are ignored.
            if (_owner.Contains(collider) || _detectedList.Contains(collider))
				return;

			var obstacle = collider.GetComponentInParent<ObstacleObject>();
			if (!obstacle)
				return;

			_detectedList.Add(collider);

			IsOn = _detectedList.Count > 0;
		}

		private void OnTriggerExit(Collider collider)
		{
			if (_detectedList.Remove(collider))
				IsOn = _detectedList.Count > 0;
		}

		protected override void OnInitialize()
		{ }

		protected override void OnActivate()
		{ }

		protected override void OnDeactivate()
		{ }
	}
}
