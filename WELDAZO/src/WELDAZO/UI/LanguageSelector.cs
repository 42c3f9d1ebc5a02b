using System;
using System.Linq;
using WELDAZO.Runner.Signals;
using UnityEngine;

namespace WELDAZO.UI
{
	/// <summary>
	/// Switches the language of NGUI's Localization and tells the game it changed. Until the player
	/// picks one, the device's language is taken if the game offers it (the languages of the
	/// language selection popup), else English.
	/// </summary>
	public class LanguageSelector : ILanguageSelector
	{
		private const string SelectedLanguageKey = "SelectedLanguage";
		private const string DefaultLanguage = "English";
		private static readonly string[] Languages = { "Russian", "English", "Chinese" };

		[Inject]
		public LanguageSwitchedSignal LanguageSwitchedSignal { private get; set; }

		[PostConstruct]
		public void PostConstruct()
		{
			if (!PlayerPrefs.HasKey(SelectedLanguageKey))
			{
				SetDeviceLanguage();
			}
		}

		/// <summary>
		/// Both Chinese scripts are the one "Chinese" of the texts.
		/// </summary>
		public void SetDeviceLanguage()
		{
			var language = Application.systemLanguage.ToString();
			if (language.StartsWith("Chinese", StringComparison.Ordinal))
			{
				language = "Chinese";
			}
			if (!Languages.Contains(language))
			{
				language = DefaultLanguage;
			}
			Localization.language = language;
			LanguageSwitchedSignal.Dispatch();
		}

		public void SwitchLanguage(string language)
		{
			Localization.language = language;
			PlayerPrefs.SetString(SelectedLanguageKey, language);
			LanguageSwitchedSignal.Dispatch();
		}
	}
}
