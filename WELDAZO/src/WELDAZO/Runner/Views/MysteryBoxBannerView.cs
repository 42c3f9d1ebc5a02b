/*
 * Full-screen modal banner listing unlockable characters. It moves to the GUI_Topmost layer once
 * shown, and cancel or close asks ViewManager to hide it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MysteryBoxBannerView : FocusableUiView
    {
        [SerializeField]
        private CharData[] _chars;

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

        /// <summary>
        /// Fills the _chars slots in order, one slot per tuple. First is a localization key for the
        /// name, and the first run of digits in Second becomes the number, so "pack12" gives "12".
        /// More tuples than slots throws IndexOutOfRangeException; with fewer, the extra slots keep
        /// their old text.
        /// </summary>
        public void SetData(IEnumerable<Tuple<string, string>> unlockableChars)
        {
            int pos = 0;
            foreach (Tuple<string, string> @char in unlockableChars)
            {
                CharData charData = _chars[pos++];

                charData.Name.SetText(Localization.Get(@char.First));
                charData.Number.SetText(Regex.Match(@char.Second, @"\d+"));
            }
        }

        public void OnClose()
        {
            ViewManager.HideModal<MysteryBoxBannerView>();
        }

        [System.Serializable]
        private class CharData
        {
            public UILabel Name;
            public UILabel Number;
        }
    }
}
