/*
 * Holding screen that polls each frame until the file system reports ready, then loads the system
 * save and moves on to the menu. Each enable resets the state to waiting. Update starts a load
 * only from that state, and the load always moves the state away from it, so it runs once per
 * enable. Most errors are recovered by creating fresh data, keeping stats when the file is too
 * new. An old dev build file first shows a popup and continues only when it is confirmed.
 */
using UnityEngine;
using JalreFen;

public class NoUserHoldingScreen : MonoBehaviour
{
    [SerializeField]
    private UIScreen m_screenToTransferTo;

    [SerializeField]
    private UIScreen m_screenToTransferToDemo;

    [SerializeField]
    private GameObject m_buttonPressHierarchy;

    [SerializeField]
    private MainMenuSetUpEnvironment m_mainMenuSetUp;

    private enum CurrentState
    {
        WaitForSignIn,
        Loading,
        Loaded,
        Error
    }

    private CurrentState m_currentState;

    private void OnEnable()
    {
        m_currentState = CurrentState.WaitForSignIn;
    }

    private void Transfer()
    {
        // The importer loads first, then the menu environment is rebuilt from the now loaded save,
        // and only then is the target screen shown.
        Singleton<BomberCrewSaveImporterCrewSelect>.Instance.Load();
        m_mainMenuSetUp.SetFromSave();
        Singleton<UIScreenManager>.Instance.ShowScreen(m_screenToTransferTo);
    }

    private void DoLoadSequence()
    {
        // Leaving WaitForSignIn here stops Update from calling this again. An error value that no
        // branch matches leaves the state at Loading, and the screen stays put.
        m_currentState = CurrentState.Loading;

        GenericSaveDataContainer<SystemData>.LoadError error = Singleton<SaveTypeAccess>.Instance.GetSystemData().Load();

        if (error == GenericSaveDataContainer<SystemData>.LoadError.NoError)
        {
            m_currentState = CurrentState.Loaded;
            Transfer();
        }
        else if (error == GenericSaveDataContainer<SystemData>.LoadError.FileNotFound)
        {
            m_currentState = CurrentState.Loaded;
            Singleton<SaveTypeAccess>.Instance.GetSystemData().New();
            Transfer();
        }
        else if (error == GenericSaveDataContainer<SystemData>.LoadError.FileCorrupt)
        {
            // Error is overwritten by Loaded straight away, so the corrupt case ends like the
            // not-found case: fresh data, then transfer.
            m_currentState = CurrentState.Error;
            Singleton<SaveTypeAccess>.Instance.GetSystemData().New();
            m_currentState = CurrentState.Loaded;
            Transfer();
        }
        else if(error == GenericSaveDataContainer<SystemData>.LoadError.FileIsOldDevBuild)
        {
            Singleton<StandardPopupHelper>.Instance.ShowStandardPopupOKOnly(
            ProcessedLanguageData.ProcessedString.Empty,
            Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_system_dev_savegame").GetProcessed(),
            Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_general_ok").GetProcessed(),
            () =>
            {
                Singleton<SaveTypeAccess>.Instance.GetSystemData().New();
                m_currentState = CurrentState.Loaded;
                Transfer();
            });

            // This is set after the popup is shown. The callback later moves the state to Loaded
            // and transfers.
            m_currentState = CurrentState.Error;
        }
        else if(error == GenericSaveDataContainer<SystemData>.LoadError.FileIsTooNew)
        {
            // A too-new file gets fresh data that keeps the stats, and it skips the popup that a
            // dev build file gets.
            Singleton<SaveTypeAccess>.Instance.GetSystemData().NewKeepStats();
            m_currentState = CurrentState.Loaded;
            Transfer();
        }
    }

    private void DoXboxWait()
    {
    }

    private void Update()
    {
        if(m_currentState == CurrentState.WaitForSignIn && FileSystem.IsReady())
        {
            DoLoadSequence();
        }
    }
}
