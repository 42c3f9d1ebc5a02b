/*
 * Drives the settings modal: mirrors the sound mute state into its toggle, applies toggle changes
 * to the sounds, forwards language choices, fills a short support id and opens the Facebook group
 * page. Closing or cancelling the view hides the modal through the view manager. Each view event
 * subscribed on registration is unsubscribed on removal.
 */
using strange.extensions.mediation.impl;

using UnityEngine;

using WELDAZO.Runner.Model;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.UI;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Stats;
using WELDAZO.UI;

using RalneVan;

using static RalneVan.SdkMain;

namespace WELDAZO.Runner.Mediators
{
	class SettingsMediator : FocusableUiViewMediator<SettingsView>
	{
		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }
		[Inject]
		public IRunnerSounds RunnerSounds { private get; set; }
        [Inject]
        public StatsSender StatsSender { private get; set; }
		[Inject]
		public ILanguageSelector LanguageSelector { private get; set; }

		/// <summary>
		/// Localization key whose text holds the Facebook page, possibly wrapped in square
		/// brackets.
		/// </summary>
		private const string FACEBOOK_GROUP_KEY = "SETTINGS_FACEBOOK_URL";

		public override void OnRegister()
		{
			View.SetSoundToggle(!RunnerSounds.SoundMuted);
		
			View.UIShown += ViewShown;
			View.Closing += OnClosing;
			View.SoundToggled += SoundToggled;

            View.FacebookGroupButtonPressed += OnFacebookGroupPressed;
		   	   					
			View.SwitchLanguage += OnSwitchLanguage;			

			base.OnRegister();
		}

		public override void OnRemove()
		{
			View.FacebookGroupButtonPressed -= OnFacebookGroupPressed;

			View.UIShown -= ViewShown;
			View.Closing -= OnClosing;
			View.SoundToggled -= SoundToggled;
			View.SwitchLanguage -= OnSwitchLanguage;
			
			base.OnRemove();
		}
		
		protected override void OnViewCanceled()
		{
			base.OnViewCanceled();
			ViewManager.HideModal<SettingsView>();
		}
		
		void OnSwitchLanguage(string lang)
		{
			LanguageSelector.SwitchLanguage(lang);
		}

		private void ViewShown(BaseUIView view)
		{
            // Refreshed on each show, because the mute state may change while the modal is hidden.
            View.SetSoundToggle(!RunnerSounds.SoundMuted);
			View.SupportID = GetSupportId();
		}

		/// <summary>
		/// Reads the first four bytes of the main account id as a little-endian int and prints it
		/// as eight hex digits: bytes 01 02 03 04 give "04030201". A high byte of 0x80 or more
		/// makes the int negative, but X8 still prints its eight hex digits.
		/// </summary>
		private string GetSupportId() {
			byte[] acc = Accounts.MainAccount.Id.ToByteArray();
			int value = acc[0] | (acc[1] << 8) | (acc[2] << 16) | (acc[3] << 24);
			return value.ToString("X8");
		}

		void OnClosing(BaseUIView view)
		{
			ViewManager.HideModal<SettingsView>();
		}
		
		void SoundToggled(bool isOn)
		{
			// Order matters: sounds are stopped before muting, and unmuting happens before the
			// base melody is started so it can be heard.
			if(!isOn) {
				RunnerSounds.StopAllSounds();
                RunnerSounds.SoundMuted = true;
			} else {
				RunnerSounds.SoundMuted = false;
				RunnerSounds.BaseMelody();
			}
		}

        private void OnFacebookGroupPressed()
        {
			// Without a reachable Facebook host a no-internet message is shown and nothing is
			// recorded or opened.
			if(!Reachability.IsHostReachable("https://www.facebook.com/")) {
				AlarmNoInternet();
				return;
			}

        	StatsSender.OnUserPressedButton("FacebookGroup", "Settings");
			
			// Trim strips every leading and trailing '[' or ']' character, so "[page]" becomes
			// "page".
			string page = Localization.Get(FACEBOOK_GROUP_KEY).Trim(new char[] { '[', ']' });
			SdkUtils.OpenFacebookPage(page);
        }

		private void AlarmNoInternet()
		{
			var popup = ViewManager.ShowModal<MessagePopupView>();
			popup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
		}
	}
}
