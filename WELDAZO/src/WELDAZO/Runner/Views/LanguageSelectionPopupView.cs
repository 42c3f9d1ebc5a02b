/*
 * Popup that marks the toggle whose object name matches the current language, raises
 * SwitchLanguage with a fixed language name from each button handler, and hides itself on close.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class LanguageSelectionPopupView : MonoBehaviour
	{
		[SerializeField]
		private UIToggle[] _buttons;

		public event Action<string> SwitchLanguage;

		public void SetLang(string lang)
		{
			UIToggle[] buttons = _buttons;
			foreach (UIToggle uIToggle in buttons)
			{
				// Only exact name matches are set on; every other toggle is set off.
				uIToggle.Set(uIToggle.name == lang);
			}
		}

		public void OnRussian()
		{
			SwitchLanguage.Dispatch("Russian");
		}

		public void OnEnglish()
		{
			SwitchLanguage.Dispatch("English");
		}

		public void OnChinese()
		{
			SwitchLanguage.Dispatch("Chinese");
		}

		public void OnClose()
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
