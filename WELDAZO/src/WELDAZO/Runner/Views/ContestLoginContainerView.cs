/*
 * Hosts a ContestLoginView inside a focusable container. Init destroys any view it already hosts,
 * parents the new one under this transform at unit scale and zero offset, and collects that view's
 * three login buttons as the focusable Buttons set.
 */
namespace WELDAZO.Runner.Views
{
    using System.Collections.Generic;

    using WELDAZO.Runner.UI.NGUI;

    using UnityEngine;

    public class ContestLoginContainerView : FocusableUiView
    {
        private ContestLoginView _view;
        private UIWidgetContainer[] _buttons;

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                return this._buttons;
            }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void Init(ContestLoginView view)
        {
            if (this._view != null)
            {
                Object.Destroy(this._view.gameObject);
            }

            this._view = view;

            this._view.transform.SetParent(this.transform);
            this._view.transform.localScale = Vector3.one;
            this._view.transform.localPosition = Vector3.zero;

            // Buttons stays null until Init has run; the order here is the Facebook, GC and GP
            // buttons.
            this._buttons = new UIWidgetContainer[] { this._view.FacebookButton, this._view.GCButton, this._view.GPButton };
        }
    }
}
