using UnityEngine;

namespace WELDAZO.Unity.ObjectPool
{
    /// <summary>
    /// A component told by its pool when its object is made (OnInitialize, once), taken out
    /// (OnActivate) and put back (OnDeactivate). While the object is in the pool the component is
    /// disabled, so it gets no Update, and its enabled flag tells whether the object is in use.
    /// </summary>
    public abstract class PoolBehaviour : MonoBehaviour
    {
        public PoolObject PoolObject { get; internal set; }

        internal void Initialize()
        {
            OnInitialize();
        }

        internal void Activate()
        {
            enabled = true;
            OnActivate();
        }

        internal void Deactivate()
        {
            enabled = false;
            OnDeactivate();
        }

        protected abstract void OnInitialize();

        protected abstract void OnActivate();

        protected abstract void OnDeactivate();
    }
}
