/*
 * Full main menu. Start hooks each button to its handler, turns off the Xbox-only objects and
 * re-lays out the grid. Each enable rescans the campaign slots and shows the load button only when
 * at least one slot is occupied. New game and load game share one slot select screen and switch
 * its mode before showing it. Change profile reloads the main menu scene, and quit exits the
 * application.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using JalreFen;

public class MainMenuMainScreen : MonoBehaviour
{
    [SerializeField]
    private UISelectable m_newGameButton;
    [SerializeField]
    private UISelectable m_loadGameButton;
    [SerializeField]
    private UISelectable m_changeLanguageButton;
    [SerializeField]
    private UIScreen m_gameSlotSelectScreen;
    [SerializeField]
    private UIScreen m_changeLanguageScreen;

    [SerializeField]
    private GameObject[] m_hideOnConsole = null;

    [SerializeField]
    private GameObject[] m_hideOnConsoleExceptSwitch = null;

    [SerializeField]
    private GameObject[] m_xboxOnly = null;

    [SerializeField]
    private UISelectable m_quitGameButton;

    [SerializeField]
    private UISelectable m_changeProfile;

    [SerializeField]
    private LayoutGrid m_layout;

    [SerializeField]
    private TextSetter m_gamerTagSet;

    [SerializeField]
    private GameObject m_gamerTagDisplay;

    private void Start()
    {
        m_newGameButton.OnClick += GoToNewGame;
        m_changeLanguageButton.OnClick += GoToChangeLanguage;
        m_quitGameButton.OnClick += QuitGame;
        m_loadGameButton.OnClick += GoToLoadGame;
        m_changeProfile.OnClick += ChangeProfile;

        foreach (GameObject g in m_xboxOnly)
        {
            g.SetActive(false);
        }

        // RepositionChildren runs after the objects are hidden, so the layout is computed from
        // their final active state.
        m_layout.RepositionChildren();
    }

    private void OnEnable()
    {
        // Check to see if we have saves here
        bool hasSaves = false;
        // The OR accumulates over every slot. With slots 0 and 2 empty and slot 1 occupied,
        // hasSaves ends true. With zero slots it stays false.
        for (int i = 0; i < Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetNumSlots(); i++)
        {
            hasSaves |= Singleton<SaveTypeAccess>.Instance.GetCampaignData().IsSlotOccupied(i);
        }

        // Only show the saves if we have something to load
        m_loadGameButton.gameObject.SetActive(hasSaves);
    }

    private void ChangeProfile()
    {
        // Move back onto the main menu
        Singleton<GameSceneLoader>.Instance.LoadToScene("MainMenu");
    }

    private void QuitGame()
    {
        Application.Quit();
    }

    private void GoToNewGame()
    {
        // The mode has to be set before ShowScreen, because SlotSelectScreen reads it in OnEnable
        // when it builds its tiles.
        m_gameSlotSelectScreen.GetComponent<SlotSelectScreen>().SetModeIsLoading(false);
        Singleton<UIScreenManager>.Instance.ShowScreen(m_gameSlotSelectScreen);
    }

    private void GoToLoadGame()
    {
        m_gameSlotSelectScreen.GetComponent<SlotSelectScreen>().SetModeIsLoading(true);
        Singleton<UIScreenManager>.Instance.ShowScreen(m_gameSlotSelectScreen);
    }

    private void GoToChangeLanguage()
    {
        Singleton<UIScreenManager>.Instance.ShowScreen(m_changeLanguageScreen);
    }

    private void Update()
    {
    }
}
