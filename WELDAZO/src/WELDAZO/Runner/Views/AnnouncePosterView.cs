using System.Collections.Generic;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Full-screen poster announcing an event. Its buttons submit (go to the event) or cancel.
    /// </summary>
    public class AnnouncePosterView : FocusableUiView
    {
        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }
    }
}
