using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    public enum MoveDirection
    {
        Forward,
        Backward
    }

    /// <summary>
    /// A lateral offset X (world units) at a Distance travelled along a moving obstacle's path.
    /// </summary>
    [Serializable]
    public struct TrajectoryPoint
    {
        public float Distance;
        public float X;
    }

    /// <summary>
    /// An obstacle that runs along the track (Forward: away from the player, Backward: toward
    /// the player) for MoveDistance units, starting at MoveSpeed and gaining MoveAccel units/s
    /// each second. It is placed at the cell where its run ends and is timed to arrive there when
    /// the player is PlaceInX cells before it. On the way it follows the trajectory's lateral
    /// offsets and the curve's height over the run (0..1). It stays hidden until the player is
    /// within FadeDistance cells (0: always shown).
    /// </summary>
    public class MovingObstacle : MonoBehaviour
    {
        [SerializeField]
        private MoveDirection _moveDirection;
        [SerializeField]
        private float _moveSpeed;
        [SerializeField]
        private float _moveDistance;
        [SerializeField]
        private int _moveAccel;
        [SerializeField]
        private List<TrajectoryPoint> _moveTrajectory = new List<TrajectoryPoint>();
        [SerializeField]
        private AnimationCurve _moveCurve;
        [SerializeField]
        private int _fadeDistance;
        [SerializeField]
        private int _placeInX;

        private Vector3 _startPosition;
        private float _endZ;
        private float _startPlayerZ;
        private float _speed;
        private float _travelled;
        private bool _moving;
        private bool _visible;

        public MoveDirection MoveDirection
        {
            get { return _moveDirection; }
        }

        public bool FinishedMoving { get; private set; }

        public void GetParameters(out MoveDirection moveDirection, out float moveSpeed, out float moveDistance, out int moveAccel,
            out List<TrajectoryPoint> moveTrajectory, out AnimationCurve moveCurve, out int fadeDistance, out int placeInX)
        {
            moveDirection = _moveDirection;
            moveSpeed = _moveSpeed;
            moveDistance = _moveDistance;
            moveAccel = _moveAccel;
            moveTrajectory = _moveTrajectory;
            moveCurve = _moveCurve;
            fadeDistance = _fadeDistance;
            placeInX = _placeInX;
        }

        public void SetParameters(MoveDirection moveDirection, float moveSpeed, float moveDistance, int moveAccel,
            List<TrajectoryPoint> moveTrajectory, AnimationCurve moveCurve, int fadeDistance, int placeInX)
        {
            _moveDirection = moveDirection;
            _moveSpeed = moveSpeed;
            _moveDistance = moveDistance;
            _moveAccel = moveAccel;
            _moveTrajectory = moveTrajectory;
            _moveCurve = moveCurve;
            _fadeDistance = fadeDistance;
            _placeInX = placeInX;
        }

        /// <summary>
        /// Called once the obstacle stands at its placed cell: moves it back to the start of its
        /// run and works out the player z at which it sets off.
        /// </summary>
        public void InitMovingObstacle(float runningSpeed, float animSpeed)
        {
            _endZ = transform.position.z;
            _startPosition = transform.position - new Vector3(0f, 0f, Sign * _moveDistance);
            _travelled = 0f;
            _speed = _moveSpeed;
            _moving = false;
            FinishedMoving = _moveDistance <= 0f || (_moveSpeed <= 0f && _moveAccel <= 0);
            MoveTo(0f);

            // For example, 3 units at speed 2 take 1.5 s; a player running at 6 covers 9 units
            // meanwhile, so it sets off when the player is 9 units plus PlaceInX cells away.
            _startPlayerZ = _endZ - _placeInX * 0.3f - runningSpeed * TravelTime();

            var animator = GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.speed = animSpeed;
            }
            SetVisible(_fadeDistance <= 0);
        }

        public void UpdateMovingObstacle(float playerPosition)
        {
            if (!_visible && _endZ - playerPosition <= _fadeDistance * 0.3f)
            {
                SetVisible(true);
            }
            if (FinishedMoving || (!_moving && playerPosition < _startPlayerZ))
            {
                return;
            }

            _moving = true;
            _speed += _moveAccel * Time.deltaTime;
            _travelled = Mathf.Min(_travelled + _speed * Time.deltaTime, _moveDistance);
            MoveTo(_travelled);
            FinishedMoving = _travelled >= _moveDistance;
        }

        private float Sign
        {
            get { return _moveDirection == MoveDirection.Forward ? 1f : -1f; }
        }

        private float TravelTime()
        {
            if (FinishedMoving)
            {
                return 0f;
            }
            if (_moveAccel == 0)
            {
                return _moveDistance / _moveSpeed;
            }
            // d = v*t + a*t*t/2, solved for t.
            return (Mathf.Sqrt(_moveSpeed * _moveSpeed + 2f * _moveAccel * _moveDistance) - _moveSpeed) / _moveAccel;
        }

        private void MoveTo(float travelled)
        {
            var x = 0f;
            for (var i = 0; i < _moveTrajectory.Count; i++)
            {
                var point = _moveTrajectory[i];
                if (point.Distance > travelled)
                {
                    x = i == 0 ? point.X : Mathf.Lerp(_moveTrajectory[i - 1].X, point.X,
                        Mathf.InverseLerp(_moveTrajectory[i - 1].Distance, point.Distance, travelled));
                    break;
                }
                x = point.X;
            }
            var y = _moveCurve != null && _moveCurve.length > 0 && _moveDistance > 0f ? _moveCurve.Evaluate(travelled / _moveDistance) : 0f;
            transform.position = _startPosition + new Vector3(x, y, Sign * travelled);
        }

        private void SetVisible(bool visible)
        {
            _visible = visible;
            foreach (var r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = visible;
            }
        }
    }
}
