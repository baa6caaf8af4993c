/*
 * An editor asset listing the languages the game may offer. Each entry gives a token, the system
 * languages that map to it, whether it is the default, and semicolon-separated build flags that
 * hide it or are required for it.
 */
using UnityEngine;

namespace JalreFen {
	[CreateAssetMenu(menuName="GarvoFen/Language Selection")]
	public class LanguageSelection : ScriptableObject {
		[System.Serializable]
		public class SupportedLanguage {
			[SerializeField] public string m_languageToken;
			[SerializeField] public SystemLanguage[] m_forLanaguages;
			[SerializeField] public bool m_isDefault;
			[SerializeField] public string m_unavailableInBuildConfigurations;
			[SerializeField] public string m_onlyAvailableIfBuildConfigurations;
			[SerializeField] public bool m_allowRomanNumerals = true;
			[SerializeField] public string m_cultureInfoString = "en-GB";
		}


		[SerializeField] private SupportedLanguage[] m_supportedLanguages;

		public SupportedLanguage[] GetAllLanguages() {
			return m_supportedLanguages;
		}
	}
}
