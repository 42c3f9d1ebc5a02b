/*
 * Adds a random offset to the local position, rotation and scale captured in Awake, either on
 * Start or whenever ApplyRandomTransform is called. Each range yields a vector whose axes are
 * drawn between their min and max.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Utility
{
	public class RandomizeTransform : MonoBehaviour
	{
		[SerializeField]
		private bool _applyOnStart;

		public RandomVectorRange Translate;

		public RandomVectorRange Rotate;

		public RandomVectorRange Scale;

		private Vector3 _initTranslate;
		private Vector3 _initRotate;
		private Vector3 _initScale;

		public void Start()
		{
			if (_applyOnStart)
			{
				ApplyRandomTransform();
			}
		}

		public void Awake()
		{
			_initTranslate = transform.localPosition;
			_initRotate = transform.localEulerAngles;
			_initScale = transform.localScale;
		}

		public void ApplyRandomTransform()
		{
			if (Translate.Get() != Vector3.zero)
			{
				transform.localPosition = _initTranslate + Translate.Get();
			}
			var euler = _initRotate + Rotate.Get();
			transform.localEulerAngles = euler;

			// Scale is offset additively from the initial scale, so a range of -0.1 to 0.1 on a
			// scale of 1 gives 0.9 to 1.1.
			transform.localScale = _initScale + Scale.Get();
		}

		[Serializable]
		public class RandomVectorRange
		{
			public float MinX;
			public float MaxX;

			public float MinY;
			public float MaxY;

			public float MinZ;
			public float MaxZ;

			public Vector3 Get()
			{
				return new Vector3(UnityEngine.Random.Range(MinX, MaxX),
				                   UnityEngine.Random.Range(MinY, MaxY),
				                   UnityEngine.Random.Range(MinZ, MaxZ));
			}
		}
	}

}
