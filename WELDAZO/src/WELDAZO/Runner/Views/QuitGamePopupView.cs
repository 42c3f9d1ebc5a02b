/*
 * A quit-game popup whose focusable controls are the UIButtons under it.
 */
using System.Collections.Generic;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views
{
    public class QuitGamePopupView : FocusableUiView
    {
        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                // This overload skips inactive children, so hidden buttons are not offered for
                // focus.
                foreach (var button in GetComponentsInChildren<UIButton>())
                {
                    yield return button;
                }
            }
        }

        /// <summary>
        /// Left empty, so enabling or disabling focus changes no button actions here.
        /// </summary>
        protected override void EnableButtonsActions(bool enable)
        {
        }
    }
}
