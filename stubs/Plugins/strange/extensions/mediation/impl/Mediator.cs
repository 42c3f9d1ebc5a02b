// Part of the StrangeIoC stand-in: the mediator base, a component added beside its view.
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class Mediator : MonoBehaviour
    {
        /// Called once the mediator has been injected and given its view.
        public virtual void OnRegister()
        {
        }

        /// Called when its view is destroyed.
        public virtual void OnRemove()
        {
        }
    }
}
