/*
 * Full-screen modal banner that holds no data of its own. Once shown, it moves itself and its
 * children to the GUI_Topmost layer. Cancel runs the base handling and then asks ViewManager to
 * hide it as a modal. EnableButtonsActions is empty, so this view never toggles its buttons.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MiniMysteryBoxBannerView : FocusableUiView
    {
        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(); }
        }

        protected override void OnShowFinished()
        {
            base.OnShowFinished();

            NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("GUI_Topmost"));
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        [Inject]
        public IRootUIViewManager ViewManager
        {
        	get; set;
        }

        public override void OnCancel()
        {
            base.OnCancel();

            OnClose();
        }

        public void OnClose()
        {
            ViewManager.HideModal<MiniMysteryBoxBannerView>();
        }

    }
}
