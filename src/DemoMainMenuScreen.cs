/*
 * Demo main menu. Awake wires the play, quit and language buttons. The first enable builds the
 * menu environment from the save. Play starts a fresh game in slot 0 on the first mission of the
 * first campaign selection, then loads the configured scene.
 */
using UnityEngine;
using JalreFen;

public class DemoMainMenuScreen : MonoBehaviour
{
    [SerializeField]
    private UISelectable m_playDemoButton;
    [SerializeField]
    private UISelectable m_quitButton;
    [SerializeField]
    private string m_sceneToLoad;
    [SerializeField]
    private MainMenuSetUpEnvironment m_mainMenuSetUp;

    [SerializeField]
    private UISelectable m_changeLanguageButton;
    [SerializeField]
    private UIScreen m_changeLanguageScreen;

    private bool m_isEnvironmentSet = false;

    private void Awake()
    {
        m_playDemoButton.OnClick += StartNewGame;
        m_quitButton.OnClick += QuitGame;
        m_changeLanguageButton.OnClick += () =>
        {
            Singleton<UIScreenManager>.Instance.ShowScreen(m_changeLanguageScreen);
        };
    }

    private void OnEnable()
    {
        // The flag keeps later re-enables from running SetFromSave again. SetFromSave reposts
        // music events and swaps the hologram texture each time it runs.
        if(!m_isEnvironmentSet)
        {
            m_mainMenuSetUp.SetFromSave();
            m_isEnvironmentSet = true;
        }
    }

    private void QuitGame()
    {
        Application.Quit();
    }

    private void StartNewGame()
    {
        // Do not load any saves in the demo
        Singleton<SaveTypeAccess>.Instance.GetCampaignData().SetCurrentSlot(0);
        // The slot is set to 0 first, so the new standard save is created for slot 0 and not for
        // whichever slot was current before.
        Singleton<CurrentGameState>.Instance.CreateNewSaveGameStandard();

        // Index 0 is used for both the mission selection and its mission data. The chosen mission
        // comes from the game mode the new save left current.
        CampaignMissionData c = Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetMissionSelection()[0];
        Singleton<CurrentGameState>.Instance.SetCurrentMissionData(c, c.GetMissionData(0), 0);

        // Go into the Battle Station
        Singleton<GameSceneLoader>.Instance.LoadToScene(m_sceneToLoad);
    }
}
