/*
 * Makes a popup that moves itself onto the GUI_Topmost layer before it shows and closes itself
 * through the injected root UI manager.
 */
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class LoadingPopupView : BaseUIView
	{
	    [Inject]
	    public IRootUIViewManager UiManager { private get; set; }

        public void Close()
		{
			UiManager.HidePopup(this);
		}

		public override void Show()
		{
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("GUI_Topmost"));
			
			base.Show();
		}
	}
}
