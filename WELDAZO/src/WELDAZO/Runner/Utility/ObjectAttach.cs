/*
 * Moves this object in LateUpdate to follow a target transform on the axes chosen by the attach
 * flags, plus a fixed displacement; an axis that is not attached gets only the displacement.
 * Without interpolation it copies the target position whenever that position changes. With
 * interpolation it takes either the average of the last few target positions, kept in a ring
 * buffer, or the midpoint of two targets. Per axis, the calc flags choose between that computed
 * value and the raw target value.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Utility
{
	public class ObjectAttach : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _displacement;

		[SerializeField]
		private bool _attachX;

		[SerializeField]
		private bool _attachY;

		[SerializeField]
		private bool _attachZ;

		[SerializeField]
		private bool _interpolate;

		[SerializeField]
		private bool _byPrevPositions = true;

		[SerializeField]
		private int _positionCount = 6;

		[SerializeField]
		private bool _calcX;

		[SerializeField]
		private bool _calcY;

		[SerializeField]
		private bool _calcZ;
		
		[SerializeField]
		private Transform _target;
		
		[SerializeField]
		private Transform _target2;

		[SerializeField]
		private bool _betweenTargets = true;

		private Vector3 _prevTargetPosition;

		private int _prevPositionIndex;

		private List<Vector3> _targetPositions;

		private void Start()
		{
			// Falls back to the parent transform, so the object needs either a target or a parent.
			if (_target == null)
			{
				_target = transform.parent;
			}

			SetNotInterpolatedPosition(_target.position);

			if (!_interpolate)
			{
				return;
			}
			if (_byPrevPositions)
			{
				// Prefilled with the start position so the averaging loop always has
				// _positionCount entries to read and the first averages equal the start position.
				_targetPositions = new List<Vector3>(_positionCount);
				for (var i = 0; i < _positionCount; i++)
				{
					_targetPositions.Add(_target.position);
				}
			}
		}

		private void LateUpdate()
		{
			if (_target == null)
			{
				return;
			}
			var targetPos = _target.position;

			if (!_interpolate)
			{
				if (_prevTargetPosition == targetPos)
				{
					return;
				}
				_prevTargetPosition = targetPos;

				SetNotInterpolatedPosition(targetPos);
			}
			else if(_byPrevPositions)
			{
				// The slot at _prevPositionIndex is overwritten each frame and the index wraps at
				// _positionCount, so with 6 slots the average covers the last 6 frames.
				if (_targetPositions.Count <= _prevPositionIndex)
				{
					_targetPositions.Add(_target.position);
				}
				else
				{
					_targetPositions[_prevPositionIndex] = _target.position;
				}

				var sum = Vector3.zero;
				for (var i = 0; i < _positionCount; i++)
				{
					sum += _targetPositions[i];
				}
				sum /= _positionCount;
				transform.position = new Vector3
				(
					(_attachX ? (_calcX ? sum.x : targetPos.x) : 0f) + _displacement.x,
					(_attachY ? (_calcY ? sum.y : targetPos.y) : 0f) + _displacement.y,
					(_attachZ ? (_calcZ ? sum.z : targetPos.z) : 0f) + _displacement.z
				);
				_prevPositionIndex++;
				if (_prevPositionIndex >= _positionCount)
				{
					_prevPositionIndex = 0;
				}

			}
			else if(_betweenTargets)
			{
				var targetPos2 = _target2.position;
				var interpolatedPos = (targetPos + targetPos2)/2;

				transform.position = new Vector3
					(
						(_attachX ? (_calcX ? interpolatedPos.x : targetPos.x) : 0f) + _displacement.x,
						(_attachY ? (_calcY ? interpolatedPos.y : targetPos.y) : 0f) + _displacement.y,
						(_attachZ ? (_calcZ ? interpolatedPos.z : targetPos.z) : 0f) + _displacement.z
					);
			}
		}

		private void SetNotInterpolatedPosition(Vector3 pos)
		{

			transform.position = new Vector3
			(
				(_attachX ? (pos.x) : 0f) + _displacement.x,
				(_attachY ? (pos.y) : 0f) + _displacement.y,
				(_attachZ ? (pos.z) : 0f) + _displacement.z
			);
		}
	}
}
