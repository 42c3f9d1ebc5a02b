/*
 * Hosts a RulesAndPrizesView inside a focusable UI view. Init adopts a supplied view as a child
 * and destroys any view hosted before it. When the show transition finishes, the hosted view is
 * told to lay itself out. Cancelling raises ViewCancelled before the inherited cancel logic runs.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class RulesAndPrizesContainerView : FocusableUiView
    {
        private RulesAndPrizesView _view;

        public event Action ViewCancelled;

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            // Passing true includes inactive buttons, so buttons that are hidden at the time are
            // still handed to the base view.
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
            // not implemented
        }

        public override void OnCancel()
        {
            ViewCancelled.Dispatch();
            base.OnCancel();
        }

        public void Init(RulesAndPrizesView view)
        {
            // Only one hosted view is kept at a time, so the previous one's GameObject is
            // destroyed before the new one is adopted.
            if(_view != null)
            {
                Destroy(_view.gameObject);
            }

            _view = view;
            
            // Scale and local position are reset after reparenting so the view sits at this
            // container's origin at unit scale.
            _view.transform.SetParent(transform);
            _view.transform.localScale = Vector3.one;
            _view.transform.localPosition = Vector3.zero;
        }

        protected override void OnShowFinished()
        {
            base.OnShowFinished();
            // Init must have supplied a view before the show finishes, because _view is used here
            // without a check.
            _view.OnShow();
        }
    }
}
