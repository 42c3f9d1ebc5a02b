/*
 * Pooled pickup that shows its GameObject when activated and hides it when deactivated; its
 * initialization does nothing.
 */
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    [DisallowMultipleComponent]
    public class PickupBehaviour : PoolBehaviour
    {
        protected override void OnInitialize()
        {
        }

        protected override void OnActivate()
        {
            gameObject.SetActive(true);
        }

        protected override void OnDeactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
