/*
 * Contract for navigating NGUI views: one current view replaced by SwitchTo, popups and modals
 * shown over it, and a history for going back. Events report a changed view and modals shown or
 * hidden, and views are requested by their type.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views
{
	public interface IRootUIViewManager
	{
		event Action<IRootUIViewManager, BaseUIView> CurViewChanged;
		event Action<IRootUIViewManager, BaseUIView> ModalShowed;
		event Action<IRootUIViewManager, BaseUIView> ModalHidden;
		BaseUIView CurrentView { get; }
		BaseUIView PrevView { get; }
		void DestroyView<T>() where T : BaseUIView;
		T SwitchTo<T>(bool overDraw = false) where T : BaseUIView;
		void HideAll();
		T ShowPopup<T>() where T : BaseUIView;
		void KillPopupsOf<T>() where T : BaseUIView;
		void HidePopup(BaseUIView popup);
		void HidePopup<T>() where T : BaseUIView;
		List<BaseUIView> ActiveModals { get; }
		T ShowModal<T>() where T : BaseUIView;
		void HideModal<T>() where T : BaseUIView;
		void AddCurrentViewToHistory();
		void AddViewToHistory(BaseUIView view);
		void ClearHistory();
		/// <summary>
		/// Goes back through the history, or switches to T instead; overDraw is passed along.
		/// </summary>
		BaseUIView GoBackOrSwitchTo<T>(bool overDraw = false) where T : BaseUIView;
		BaseUIView GoBack(bool overDraw = false);
		T GetView<T>() where T : BaseUIView;
		bool IsShowing<T>() where T : BaseUIView;
	}
}
