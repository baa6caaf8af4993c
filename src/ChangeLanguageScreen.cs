/*
 * Builds a language picker. On first enable it creates one button per configured option in a
 * layout grid, and on every enable it highlights the button for the language the catalogue has
 * loaded. Clicking a button only previews the choice: that button is highlighted and the confirm
 * button is relabelled in the chosen language. The confirm button applies the choice, but with a
 * controller interaction stack the preview applies it at once. Applying loads the matching
 * supported language, saves it as an override and returns to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChangeLanguageScreen : MonoBehaviour
{
	/// <summary>
	/// OnEnable calls this only while m_buttonsCreated is false, so the buttons and the confirm
	/// handler are added once per component.
	/// </summary>
	private void CreateButtons()
	{
		foreach (ChangeLanguageScreen.LanguageSelectionOption ls in this.m_languageSelections)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_changeLanguageButtonPrefab);
			gameObject.transform.parent = this.m_languageLayout.transform;
			// The label is named text looked up by prefix plus token. For example, a prefix
			// "Lang_" with token "fr" looks up "Lang_fr".
			gameObject.GetComponent<TwoStateButton>().SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_namedTextPrefix + ls.m_token).GetProcessed());
			// The default mark is fixed at creation, on the option matching the language loaded at
			// that moment.
			gameObject.GetComponent<TwoStateButton>().SetIsDefault(ls.m_token == JalreFen.Singleton<LanguageCatalogue>.Instance.GetCurrentlyLoadedLanguageToken());
			// This copy gives each click delegate its own option to pass to PreviewSetLanguage.
			ChangeLanguageScreen.LanguageSelectionOption thisLs = ls;
			gameObject.GetComponent<TwoStateButton>().OnClick += delegate()
			{
				this.PreviewSetLanguage(thisLs);
			};
			ChangeLanguageScreen.ButtonPairing buttonPairing = new ChangeLanguageScreen.ButtonPairing();
			buttonPairing.m_createdButton = gameObject;
			buttonPairing.m_twoStateButton = gameObject.GetComponent<TwoStateButton>();
			buttonPairing.m_forLanguage = ls;
			this.m_createdButtons.Add(buttonPairing);
		}
		// Children are laid out once, after every button has been parented.
		this.m_languageLayout.RepositionChildren();
		this.m_buttonsCreated = true;
		this.m_confirmButton.OnClick += this.SetLanguage;
	}

	/// <summary>
	/// Applies m_currentLanguage, which OnEnable or PreviewSetLanguage must have set. The language
	/// is reloaded only when its token differs from the loaded one, but the main menu is shown
	/// either way.
	/// </summary>
	private void SetLanguage()
	{
		if (JalreFen.Singleton<LanguageCatalogue>.Instance.GetCurrentlyLoadedLanguageToken() != this.m_currentLanguage.m_token)
		{
			JalreFen.LanguageSelection.SupportedLanguage ls = null;
			// If several supported languages share the token, the last one wins. If none does, ls
			// stays null and is still passed on.
			foreach (JalreFen.LanguageSelection.SupportedLanguage supportedLanguage in this.m_languageSelection.GetAllLanguages())
			{
				if (supportedLanguage.m_languageToken == this.m_currentLanguage.m_token)
				{
					ls = supportedLanguage;
				}
			}
			JalreFen.Singleton<LanguageCatalogue>.Instance.SetLanguage(this.m_currentLanguage.m_token, ls);
			JalreFen.Singleton<JalreFen.LanguageAutoSelection>.Instance.SaveOverridePCLanguage(this.m_currentLanguage.m_token);
		}
		JalreFen.Singleton<UIScreenManager>.Instance.ShowScreen(this.m_mainMenuScreen);
	}

	/// <summary>
	/// Only the highlight, m_currentLanguage and the confirm label change here; nothing is loaded
	/// until SetLanguage runs.
	/// </summary>
	private void PreviewSetLanguage(ChangeLanguageScreen.LanguageSelectionOption ls)
	{
		for (int i = 0; i < this.m_createdButtons.Count; i++)
		{
			bool isSelected = this.m_createdButtons[i].m_forLanguage.m_token == ls.m_token;
			this.m_createdButtons[i].m_twoStateButton.SetHighlighted(isSelected);
		}
		this.m_currentLanguage = ls;
		this.m_confirmButton.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_confirmPrefix + ls.m_token).GetProcessed());
		// A controller stack has no separate confirm step, so the previewed language is applied
		// immediately.
		if (JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
		{
			this.SetLanguage();
		}
	}

	/// <summary>
	/// The highlight is recomputed on every enable because the loaded language may have changed
	/// since the screen last showed.
	/// </summary>
	private void OnEnable()
	{
		if (!this.m_buttonsCreated)
		{
			this.CreateButtons();
		}
		string currentlyLoadedLanguageToken = JalreFen.Singleton<LanguageCatalogue>.Instance.GetCurrentlyLoadedLanguageToken();
		ChangeLanguageScreen.LanguageSelectionOption languageSelectionOption = null;
		for (int i = 0; i < this.m_createdButtons.Count; i++)
		{
			bool isSelected = this.m_createdButtons[i].m_forLanguage.m_token == currentlyLoadedLanguageToken;
			this.m_createdButtons[i].m_twoStateButton.SetHighlighted(isSelected);
			if (isSelected)
			{
				languageSelectionOption = this.m_createdButtons[i].m_forLanguage;
			}
		}
		// If no button matches the loaded token, the confirm label and m_currentLanguage keep
		// their previous values.
		if (languageSelectionOption != null)
		{
			this.m_confirmButton.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_confirmPrefix + languageSelectionOption.m_token).GetProcessed());
			this.m_currentLanguage = languageSelectionOption;
		}
	}

	[SerializeField]
	private GameObject m_changeLanguageButtonPrefab;

	[SerializeField]
	private ChangeLanguageScreen.LanguageSelectionOption[] m_languageSelections;

	[SerializeField]
	private LayoutGrid m_languageLayout;

	[SerializeField]
	private StandardButton m_confirmButton;

	[SerializeField]
	private string m_namedTextPrefix;

	[SerializeField]
	private string m_confirmPrefix;

	[SerializeField]
	private UIScreen m_mainMenuScreen;

	[SerializeField]
	private UIScreen m_mainMenuScreenDemo;

	[SerializeField]
	private JalreFen.LanguageSelection m_languageSelection;

	private List<ChangeLanguageScreen.ButtonPairing> m_createdButtons = new List<ChangeLanguageScreen.ButtonPairing>();

	private bool m_buttonsCreated;

	private ChangeLanguageScreen.LanguageSelectionOption m_currentLanguage;

	/// <summary>
	/// A configured entry; m_token is both the language token and the suffix for the named-text
	/// lookups.
	/// </summary>
	[Serializable]
	public class LanguageSelectionOption
	{
		[SerializeField]
		public string m_token;

		[SerializeField]
		public bool m_hideInDemo;
	}

	/// <summary>
	/// Links a spawned button to its option so highlight passes can compare tokens.
	/// </summary>
	public class ButtonPairing
	{
		public GameObject m_createdButton;

		public TwoStateButton m_twoStateButton;

		public ChangeLanguageScreen.LanguageSelectionOption m_forLanguage;
	}
}
