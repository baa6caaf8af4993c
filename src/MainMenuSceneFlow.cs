using UnityEngine;
using WingroveAudio;
using JalreFen;

/// <summary>
/// Chooses the first screen of the menu scene.
/// </summary>
public class MainMenuSceneFlow : Singleton<MainMenuSceneFlow>
{
    [SerializeField]
    private UIScreen m_mainMenuScreen;

    [SerializeField]
    private UIScreen m_holdingScreen;

    [SerializeField]
    private UIScreen m_demoEndSlate;

    [SerializeField]
    private MainMenuSetUpEnvironment m_mainMenuSetUp;

    [SerializeField]
    private UIScreen m_mainMenuDemo;

    // Use this for initialization
    private void Start ()
    {
        // This check comes first, so the end slate takes priority over the menu. Calling it also
        // clears the flag.
        if (Singleton<GameStartup>.Instance.ShouldGoToEndStateClearFlag())
        {
            Singleton<UIScreenManager>.Instance.ShowScreen(m_demoEndSlate);
        }
        else
        {
            // Check to see if the file system is ready and the save data is loaded
            // and skip the holding screen if it is
            if (FileSystem.IsReady() &&
                Singleton<SaveTypeAccess>.Instance.GetSystemData().IsLoaded())
            {
                // When data is already loaded, such as on a return to the menu, the holding
                // screen's load is skipped. So the environment must be set up here.
                m_mainMenuSetUp.SetFromSave();

                Singleton<UIScreenManager>.Instance.ShowScreen(m_mainMenuScreen);
            }
            else
            {
                Singleton<UIScreenManager>.Instance.ShowScreen(m_holdingScreen);
            }
        }
    }

    private void OnDisable()
    {
        // Tells the audio system that the scene is ending whenever this object is disabled,
        // including on scene unload.
        WingroveRoot.Instance.PostEvent("SCENE_EXIT");
    }
}
