/*
 * Drives a settings panel. It fills the version and support labels, keeps the language label and
 * the flag objects in step with the current localization language, and turns button and toggle
 * actions into events for other code. The language popup is created from its prefab on first use
 * and then reused. Its choice is forwarded through SwitchLanguage before the label and flags
 * refresh. Closing through OnCancel raises Closed and hides the popup if one exists.
 */
using UnityEngine;
using System;
using WELDAZO.Unity;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Views
{
	internal class SettingsView : FocusableUiView
	{
		#region Events

		public event Action<BaseUIView> Closing;
		public event Action<string> SwitchLanguage;
		public event Action<BaseUIView> Closed;
		public event Action<bool> SoundToggled;
		public event Action FacebookGroupButtonPressed;

		#endregion



		#region Public members

		public string SupportID
		{
			set
			{
				_supportID.text = value;
			}
		}

		#endregion



		#region Protected members
		
		protected override System.Collections.Generic.IEnumerable<UIWidgetContainer> Buttons
		{
			get
			{
				// Only the sound toggle is handed to the base class as a button.
				yield return _soundToggle;
			}
		}

		protected override bool HasStandartCameraDisablerBehavior
		{
			get
			{
				return true;
			}
		}
		
		protected override void OnEnable()
		{
			// Refreshes the language display each time the panel is enabled, before the base
			// enabling logic runs.
			UpdateLang();
			base.OnEnable();
		}

		#endregion

		#region Public members
		
		public override void Show()
		{
			_version.SetText(WELDAZO.Unity.Build.BuildInfo.BundleVersion);
			base.Show();
		}

		public override void OnCancel()
		{
			base.OnCancel();

			Closed.Dispatch(this);
			
			if(_langSelectionPopup != null)
			{
				_langSelectionPopup.gameObject.SetActive(false);
			}
		}

		protected override	void EnableButtonsActions(bool enable)
		{
			// Works on the serialized _buttons array, which defaults to empty, not on the Buttons
			// property.
			foreach (var button in _buttons)
			{
				button.GetComponent<UIButton>().enabled = enable;
			}	
		}

		public void SetSoundToggle(bool value)
		{
			_soundToggle.value = value;
		}

		public void SoundToggleValueChanged()
		{
			SoundToggled.Dispatch(_soundToggle.value);
		}

		public void OnPrivacy()
		{
			// The privacy address is looked up by localization key, so it can differ per language.
			Application.OpenURL(Localization.Get(PRIVACY_URL_KEY));
		}

		public void OnFacebook()
		{
			FacebookGroupButtonPressed.Dispatch();
		}

		public void OnLanguage()
		{
			if (_langSelectionPopup == null)
			{
				_langSelectionPopup = GameObjectUtils.InstantiatePrefabAndGetComponent<LanguageSelectionPopupView>(_langSelectionPopupPrefab.gameObject, transform);
				_langSelectionPopup.SwitchLanguage+= OnSwitchLang;
			}

			_langSelectionPopup.gameObject.SetActive(true);
			_langSelectionPopup.SetLang(Localization.language);
		}

		#endregion



		#region Private members
		private const string PRIVACY_URL_KEY = "SETTINGS_PRIVACY_URL";
		
		[SerializeField]
		private UIToggle _soundToggle;
		[SerializeField]
		private UILabel _version;
		[SerializeField]
		private UILabel _supportID;
		[SerializeField]
		private LanguageSelectionPopupView _langSelectionPopupPrefab;
		[SerializeField]
		private UILabel _lang;
		[SerializeField]
		private GameObject[] _flags;

		private LanguageSelectionPopupView _langSelectionPopup;
		[SerializeField]
		private GameObject[] _buttons = new GameObject[0];

		private void OnSwitchLang(string lang)
		{
			// Raises the event first, so the refresh reads Localization.language after listeners
			// have had the chance to change it.
			SwitchLanguage.Dispatch(lang);
			UpdateLang();
		}

		private void UpdateLang()
		{
			_lang.SetText(Localization.language);

			foreach(var flag in _flags)
			{
				// A flag is shown only when its object name equals the language string exactly;
				// every other flag is hidden.
				flag.SetActive(flag.name == Localization.language);
			}
		}
		#endregion

	}
}
