/*
 * Opens the pause menu popup from its options and how-to-play buttons, each on its own page. The
 * how-to-play path also passes in the jump reference stored by SetCurrentHowToPlayJumpRef as the
 * start page.
 */
using UnityEngine;
using JalreFen;

public class NavigationBar : MonoBehaviour
{
    [SerializeField]
    UISelectable m_optionsButton;
    [SerializeField]
    UISelectable m_howToPlayButton;
    [SerializeField]
    TextSetter m_howToPlaySetter;
    [SerializeField]
    GameObject m_pauseMenuPopup;


    string m_currentHowToPlayJumpRef;

    public void SetCurrentHowToPlayJumpRef(string jumpRef, ProcessedLanguageData.ProcessedString screenName)
    {
        m_currentHowToPlayJumpRef = jumpRef;
        // The button label is built by filling the help text with the current screen name.
        m_howToPlaySetter.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("howtoplay_button_help").GetProcessed(screenName));
    }

    // Use this for initialization
    void Start()
    {
        m_optionsButton.OnClick += ShowOptions;
        m_howToPlayButton.OnClick += ShowHowToPlay;
    }
    
    void ShowOptions()
    {
        var popupData = new UIPopupData();
        // Runs when the popup starts, which picks the page the popup opens on.
        popupData.PopupStartCallback += delegate(UIPopUp uip)
        {
            uip.GetComponent<PauseMenuPopup>().SetPage(PauseMenuPopup.Page.Options);
        };
        JalreFen.Singleton<UIPopupManager>.Instance.DisplayPopup(m_pauseMenuPopup, popupData);
    }
    void ShowHowToPlay()
    {
        var popupData = new UIPopupData();
        popupData.PopupStartCallback += delegate (UIPopUp uip)
        {
            uip.GetComponent<PauseMenuPopup>().SetPage(PauseMenuPopup.Page.HowToPlay);
            // The field is read when the callback runs, so the most recently stored jump reference
            // is the one used.
            uip.GetComponent<PauseMenuPopup>().GetHowToPlayPage().SetStartPage(m_currentHowToPlayJumpRef);
        };
        JalreFen.Singleton<UIPopupManager>.Instance.DisplayPopup(m_pauseMenuPopup, popupData);
    }
}
