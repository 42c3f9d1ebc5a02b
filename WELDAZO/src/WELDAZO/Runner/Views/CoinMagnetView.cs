/*
 * Trigger-based magnet that gathers coins entering its box collider and drags them toward itself
 * each physics step. SwitchGloves turns the component and collider on or off and picks the
 * collider size and pull speed for normal or super-jump mode. A coin leaves the list when its
 * component is disabled or the pool deactivates it. In super-jump mode it also leaves when it is
 * behind the magnet or off its lane.
 */
namespace WELDAZO.Runner.Views
{
    using System;
    using System.Collections.Generic;
    using Level;
    using Unity;
    using Unity.ObjectPool;
    using UnityEngine;

    public class CoinMagnetView : MonoBehaviour
    {
        private BoxCollider _collider;

        [SerializeField]
        private float _pullSpeedMultiplier;

        [SerializeField]
        private float _superJumpPullSpeedMultiplier;

        [SerializeField]
        private Vector3 _defaultMagnetCollider = new Vector3(1.5f, 1.5f, 1.5f);

        [SerializeField]
        private Vector3 _oneLaneMagnetCollider = new Vector3(0.5f, 1.5f, 0.5f);

        private bool _superJump;

        private List<CoinBehaviour> _pulledCoins = new List<CoinBehaviour>();

        private void Awake()
        {
            _collider = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// The one-lane size applies only in super jump, and the default cube applies otherwise.
        /// Disabling the component also stops FixedUpdate, so no coins are dragged.
        /// </summary>
        public void SwitchGloves(bool isOn, bool superJump = false)
        {
            enabled = isOn;
            _collider.enabled = isOn;
            _collider.size = superJump ? _oneLaneMagnetCollider : _defaultMagnetCollider;
            _superJump = superJump;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Coin"))
            {
                var coin = other.GetComponent<CoinBehaviour>();
                // Subscribing to the pool's Deactivated event lets OnCoinDeactivated drop the coin
                // when it goes back to the pool.
                coin.PoolObject.Deactivated += OnCoinDeactivated;
                _pulledCoins.Add(coin);
            }
        }

        private void FixedUpdate()
        {
            // The index advances only when a coin is kept, so a removal doesn't skip the next
            // element. Afterwards coinsCount equals the number of coins left.
            var coinsCount = 0;
            while (coinsCount < _pulledCoins.Count)
            {
                if (!_pulledCoins[coinsCount].enabled)
                {
                    _pulledCoins.RemoveAt(coinsCount);
                }
                else
                {
                    coinsCount++;
                }
            }

            if (coinsCount <= 0)
            {
                return;
            }

            for (var i = 0; i < _pulledCoins.Count; i++)
            {
                var coinPosition = _pulledCoins[i].transform.position;
                var xOnHigh = Math.Abs(coinPosition.x - transform.position.x) > 0.1f;
                if (_superJump)
                {
                    // With the magnet at x 0, a coin at x 0.15 is more than 0.1 off and is dropped
                    // instead of dragged, as is any coin with a smaller z than the magnet.
                    if (coinPosition.z < transform.position.z || xOnHigh)
                    {
                        _pulledCoins.RemoveAt(i);
                        continue;
                    }
                }
                
                _pulledCoins[i].Drag(transform, _superJump ? _superJumpPullSpeedMultiplier : _pullSpeedMultiplier);
            }
        }

        private Lane GetCoinsLane(Transform coinTransform)
        {
            // Lanes are split at ±0.1 on world x: -0.2 gives Left, 0.05 gives Center and 0.3 gives
            // Right.
            if (coinTransform.position.x < -0.1f)
            {
                return Lane.Left;
            }

            if (coinTransform.position.x > 0.1f)
            {
                return Lane.Right;
            }

            return Lane.Center;
        }

        private void OnCoinDeactivated(PoolObject poolObject)
        {
            // Unsubscribing means a coin reused from the pool stops calling back into this magnet
            // until it enters the trigger again.
            poolObject.Deactivated -= OnCoinDeactivated;
            _pulledCoins.Remove(poolObject.Instance.GetComponent<CoinBehaviour>());
        }
    }
}
