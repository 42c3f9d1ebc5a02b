/*
 * Keeps its GameObject active only while at least one of its neighbour detectors is on. It checks
 * again whenever a detector raises Detected and each time it is enabled.
 */
using System;
using System.Linq;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class ObstacleStubColliderBehaviour : PoolBehaviour
	{
		[SerializeField]
		private ObstacleNeighborDetector[] _detectors;

		private void Awake()
		{
            Array.ForEach(_detectors, d => d.Detected += OnDetectorDetected);
		}

		private void OnDestroy()
		{
			Array.ForEach(_detectors, d => d.Detected -= OnDetectorDetected);
		}

		private void OnEnable()
		{
            // Checks at once on enable with no source; if no detector is on, the object
            // deactivates itself right away.
            OnDetectorDetected(null);
		}

		private void OnDetectorDetected(ObstacleNeighborDetector source)
		{
            gameObject.SetActive(_detectors.Any(d => d.IsOn));
		}

		protected override void OnInitialize()
		{ }

		protected override void OnActivate()
		{ }

		protected override void OnDeactivate()
		{ }
	}
}
