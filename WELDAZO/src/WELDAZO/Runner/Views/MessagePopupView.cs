/*
 * Popup that shows a localised header and message. SetLocalizationIds stores the two keys and
 * writes the localised strings into the labels. Submitting hides the popup through the injected UI
 * manager. When the show animation finishes, the popup moves to the GUI_Topmost layer.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.InputDetector;
using WELDAZO.Unity.SwipeDetector.Details;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MessagePopupView : FocusableUiView
    {
		[SerializeField] private UILabel _headerLabel;
        [SerializeField] private UILabel _messageLabel;

	    private string _headerId;
		private string _messageId;

        [Inject]
        public IRootUIViewManager UIManager { private get; set; }
		
		protected override IEnumerable<UIWidgetContainer> Buttons { get { return GetComponentsInChildren<UIButton>(); } }

		public override void OnSubmit()
		{
			base.OnSubmit();
			// The base submit logic runs first, and the popup is hidden after it.
			UIManager.HidePopup(this);
		}

		protected override void OnShowFinished()
		{
			base.OnShowFinished();
			// NGUITools.SetLayer also sets the layer on all child objects.
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("GUI_Topmost"));
		}


		protected override void EnableButtonsActions(bool enable)
		{
		}

		public void SetLocalizationIds(string headerId, string messageId)
		{
			_headerId = headerId;
			_messageId = messageId;
			LocalizeText();
		}

		private void LocalizeText()
		{
			SetValues(Localization.Get(_headerId), Localization.Get(_messageId));
		}

		private void SetValues(string header, string message)
		{
			// Either label may be left unassigned in the inspector; its text is then dropped.
			if(_headerLabel != null)
				_headerLabel.text = header;
			if(_messageLabel != null)
				_messageLabel.text = message;
		}
	}
}
