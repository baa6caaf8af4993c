/*
 * Chooses the game's language during system loading. On Awake it registers with the SystemLoader;
 * when StartLoad runs, it filters the configured languages by build flags, picks a token and
 * passes it to the LanguageCatalogue. The token comes from the saved language file if that file
 * names a filtered language, otherwise from the device's system language, otherwise from a
 * language marked as default. The filtered list starts empty, so StartLoad must run before
 * GetFilteredLanguages or IsValid see any entries.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace JalreFen {
	public class LanguageAutoSelection : Singleton<LanguageAutoSelection>, LoadableSystem  {
		[SerializeField] private LanguageSelection m_languageSelections;
		[SerializeField] private string m_pcLanguageSelectionFile;

		private List<LanguageSelection.SupportedLanguage> m_filteredLangs = new List<LanguageSelection.SupportedLanguage>();
		private bool m_isLoaded = false;

		void Awake() {
			Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
		}

		/// <summary>
		/// A language is dropped if the build has any flag from its semicolon-separated unavailable
		/// list, or lacks any flag from its only-available list. For example, an unavailable list
		/// of "demo;console" excludes the language when either flag is set.
		/// </summary>
		void FilterLanguages() {
			m_filteredLangs.Clear();
			foreach(LanguageSelection.SupportedLanguage supp in m_languageSelections.GetAllLanguages()) {
				bool available = true;
				if(!string.IsNullOrEmpty(supp.m_unavailableInBuildConfigurations)) {
					string[] flags = supp.m_unavailableInBuildConfigurations.Split(new char[]{';'});
					foreach(string flagRequired in flags) {
						if(Singleton<VersionInfo>.Instance.ContainsFlag(flagRequired))
							available = false;
					}
				}

				if(!string.IsNullOrEmpty(supp.m_onlyAvailableIfBuildConfigurations)) {
					string[] flags = supp.m_onlyAvailableIfBuildConfigurations.Split(new char[]{';'});
					bool allFlagsRequiredAreAvailable = true;
					foreach(string requiredFlag in flags) {
						if(!Singleton<VersionInfo>.Instance.ContainsFlag(requiredFlag)) {
							allFlagsRequiredAreAvailable = false;
						}
					}
					
					if(!allFlagsRequiredAreAvailable) {
						available = false;
					}
				}

				if(available) {
					m_filteredLangs.Add(supp);
				}
			}
		}

		public List<LanguageSelection.SupportedLanguage> GetFilteredLanguages() {
			return m_filteredLangs;
		}

		/// <summary>
		/// No loop breaks early, so the last matching language wins, both for the system language
		/// and for the default. The result is null when nothing matches and either canUseDefault is
		/// false or no language is marked default.
		/// </summary>
		private string GetFromFilteredByApplicationSystemLanguage(bool canUseDefault) {
			string token = null;
			foreach(LanguageSelection.SupportedLanguage lang in m_filteredLangs) {
				foreach(SystemLanguage sysLang in lang.m_forLanaguages) {
					if(sysLang == Application.systemLanguage) {
						token = lang.m_languageToken;
					}
				}
			}

			if(canUseDefault && string.IsNullOrEmpty(token)) {
				foreach(LanguageSelection.SupportedLanguage lang in m_filteredLangs) {
					if(lang.m_isDefault) {
						token = lang.m_languageToken;
					}
				}
			}

			return token;
		}

		private string GetLanguageInternal() {
			return GetCurrentLanguageSaved();
		}

		private string GetCurrentLanguageSaved() {
			string ret = null;
			// A saved token that is not in the filtered list, such as one now excluded by build
			// flags, falls back to the system language.
			if(FileSystem.Exists(m_pcLanguageSelectionFile)) {
				string token = FileSystem.ReadAllText(m_pcLanguageSelectionFile);
				if(IsValid(token)) {
					return token;
				}
				else { 
					ret = GetFromFilteredByApplicationSystemLanguage(true);
				}
			}
			else {
				ret = GetFromFilteredByApplicationSystemLanguage(true);
			}

			return ret;
		}

		public void SaveOverridePCLanguage(string langToken) {
			FileSystem.WriteAllText(m_pcLanguageSelectionFile, langToken);
		}

		private bool IsValid(string langTok) {
			foreach(LanguageSelection.SupportedLanguage lang in m_filteredLangs) {
				if(lang.m_languageToken == langTok) {
					return true;
				}
			}

			return false;
		}

		public bool IsLoadComplete() {
			return m_isLoaded;
		}

		public void StartLoad() {
			FilterLanguages();
			string langToken = GetLanguageInternal();
			LanguageSelection.SupportedLanguage toUseLanguage = null;
			// This searches all languages, not just the filtered ones; toUseLanguage stays null if
			// the token is null or matches nothing.
			foreach(LanguageSelection.SupportedLanguage lang in m_languageSelections.GetAllLanguages()) {
				if(lang.m_languageToken == langToken) {
					toUseLanguage = lang;
				}
			}

			Singleton<LanguageCatalogue>.Instance.SetLanguage(langToken, toUseLanguage);
			m_isLoaded = true;
		}

		public void ContinueLoad() {			
		}

		public string GetName() {
			return "LANGUAGE LOCALE SELECTION";
		}

		public LoadableSystem[] GetDependencies() {
			return null;
		}
	}
}
