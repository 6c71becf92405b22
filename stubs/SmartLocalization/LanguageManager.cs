// Stand-in for SmartLocalization: the language files (Resources/Languages/<code>) and the loaded language.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization {
	public class LanguageManager {
		// Host/test: the machine language's English name to report instead of the real one (null = the machine's).
		public static string SystemLanguageOverride;

		private static LanguageManager instance;

		// Language code -> (English key -> text); null when there is no file for the code.
		private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

		public static LanguageManager Instance {
			get {
				if (instance == null) {
					instance = new LanguageManager();
				}
				return instance;
			}
		}

		// Host/test: forget the loaded languages (files are read again) and the override.
		public static void ResetForTest () {
			instance = null;
			SystemLanguageOverride = null;
		}

		public string LoadedLanguage { get; private set; } = "en";

		public string GetTextValue (string key) {
			Dictionary<string, string> texts = getLanguage(LoadedLanguage);
			string text;
			if (texts != null && texts.TryGetValue(key, out text)) {
				return text;
			}
			return null;
		}

		public string GetSystemLanguageEnglishName () {
			if (SystemLanguageOverride != null) {
				return SystemLanguageOverride;
			}
			// The neutral culture ("English" for en-GB), just below the invariant culture.
			CultureInfo culture = CultureInfo.CurrentUICulture;
			while (!culture.Parent.Equals(CultureInfo.InvariantCulture)) {
				culture = culture.Parent;
			}
			return culture.EnglishName;
		}

		public bool IsLanguageSupported (string languageCode) {
			return getLanguage(languageCode) != null;
		}

		public void ChangeLanguage (string languageCode) {
			getLanguage(languageCode);
			LoadedLanguage = languageCode;
		}

		private Dictionary<string, string> getLanguage (string languageCode) {
			Dictionary<string, string> texts;
			if (!languages.TryGetValue(languageCode, out texts)) {
				TextAsset asset = Resources.Load<TextAsset>("Languages/" + languageCode);
				if (asset != null) {
					texts = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
				}
				languages[languageCode] = texts;
			}
			return texts;
		}
	}
}
