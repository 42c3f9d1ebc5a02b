/*
 * A base mediator that forwards the view's Canceled and Submitted events to virtual hooks that
 * subclasses override. Subclasses must call these base methods to keep the wiring.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class FocusableUiViewMediator<TView> : Mediator where TView : FocusableUiView
    {
        [Inject]
        public TView View { protected get; set; }

        public override void OnRegister()
        {
            View.Canceled += OnViewCanceled;
            View.Submitted += OnViewSubmited;
        }

        public override void OnRemove()
        {
            // Unity's object test is false for a destroyed view, so unsubscribing is skipped in
            // that case.
            if (View)
            {
                View.Canceled -= OnViewCanceled;
                View.Submitted -= OnViewSubmited;
            }
        }

        protected virtual void OnViewCanceled()
        {
        }

        protected virtual void OnViewSubmited()
        {
        }
    }
}
