/*
 * One save slot tile on the slot select screen. SetUp loads only the slot's preview. It then
 * labels the tile, fills in the info text, completion marker, save time and photo, and decides
 * whether the button is usable in the current mode. A click either loads the full campaign save
 * for the slot or starts a new game there, asking before it overwrites anything not plainly empty.
 * Load failures become popups through ShowError. Either path hands control back to the parent
 * SlotSelectScreen through GoToBattleStation on success.
 */
using Rewired;
using UnityEngine;
using JalreFen;

public class SaveSlotDisplay : MonoBehaviour
{
    [SerializeField]
    private SaveDataPreviewContainer m_previewContainer;
    [SerializeField]
    [NamedText]
    private string m_saveSlotNamedText;
    [SerializeField]
    [NamedText]
    private string m_newGameNamedText;
    [NamedText]
    private string m_loadGameNamedText;
    [NamedText]
    private string m_overwriteGameNamedText;
    [SerializeField]
    private TextSetter m_textSetter;
    [SerializeField]
    private string m_savePreviewFormat;
    [SerializeField]
    private StandardButton m_selectableButton;
    [SerializeField]
    private GameObject m_selectableHierarchy;

    [SerializeField]
    [NamedText]
    private string m_overwritePopupHeader;
    [SerializeField]
    [NamedText]
    private string m_overwritePopupMessage;
    [SerializeField]
    [NamedText]
    private string m_overwritePopupYes;
    [SerializeField]
    [NamedText]
    private string m_overwritePopupNo;

    [SerializeField]
    private MeshRenderer m_meshRenderer;

    [SerializeField]
    private TextSetter m_infoText;

    [SerializeField]
    private GameObject m_occupiedHierarchy;
    [SerializeField]
    private GameObject m_emptyHierarchy;
    [SerializeField]
    private GameObject m_completedHierarchy;

    bool m_isForLoad;
    int m_forIndex;
    /// <summary>
    /// Result of the preview load in SetUp; OnSelectSaveSlot branches on it later.
    /// </summary>
    GenericSaveDataContainer<SaveDataPreview>.LoadError m_loadError;
    /// <summary>
    /// Stays at tick 0, the earliest DateTime, unless the preview loads without error, so such
    /// slots never win the most-recent check in SlotSelectScreen.
    /// </summary>
    System.DateTime m_lastSaved = new System.DateTime(0);

    SlotSelectScreen m_parentScreen;

    /// <summary>
    /// Set only for NoError and FileNotFound. Any other error keeps the value from an earlier
    /// SetUp, or false on a new tile.
    /// </summary>
    bool m_isEmpty;

    private void Awake()
    {
        m_selectableButton.OnClick += OnSelectSaveSlot;
    }

    public void SetUp(int forIndex, bool forLoad, SlotSelectScreen slotSelectScreen)
    {
        m_parentScreen = slotSelectScreen;
        m_forIndex = forIndex;
        m_isForLoad = forLoad;
        // The slot must be set before Load so the preview is read from this slot's file.
        m_previewContainer.SetCurrentSlot(forIndex);
        m_loadError = m_previewContainer.Load();
        

        // Slot numbers shown are one-based, so index 0 is displayed as 1.
        m_selectableButton.SetText
            (Singleton<LanguageCatalogue>.Instance.GetNamedText(m_saveSlotNamedText).GetProcessed
            (new ProcessedLanguageDataHelpers.ProcessedLanguageInt(forIndex + 1).GetProcessed()));

        switch (m_loadError)
        {
            case GenericSaveDataContainer<SaveDataPreview>.LoadError.NoError:
                m_infoText.SetText(m_previewContainer.GetData().GetInfoText());

                m_completedHierarchy.SetActive(m_previewContainer.GetData().IsGameComplete());

                m_lastSaved = m_previewContainer.GetData().GetSaveTime();
                m_isEmpty = false;
                break;
            case GenericSaveDataContainer<SaveDataPreview>.LoadError.FileNotFound:
                m_infoText.SetText(ProcessedLanguageData.ProcessedString.Empty);
                m_isEmpty = true;
                break;
            default:
                // Any error other than none or not found lands here and leaves the completion
                // marker and save time untouched.
                m_infoText.SetTextFromLanguageString("system_load_error");
                break;
        }

        // Not-found, corrupt and old dev build slots have nothing loadable: their button is
        // disabled in load mode and offered as a new game in new mode. Too-new files are not in
        // this list and fall through to the normal branch below.
        if (m_loadError == GenericSaveDataContainer<SaveDataPreview>.LoadError.FileNotFound ||
            m_loadError== GenericSaveDataContainer<SaveDataPreview>.LoadError.FileCorrupt ||
            m_loadError == GenericSaveDataContainer<SaveDataPreview>.LoadError.FileIsOldDevBuild)
        {
            m_selectableHierarchy.SetActive(true);

            if (forLoad)
            {
                m_selectableButton.SetInteractionEnabled(false);
            }
            else
            {
                m_selectableButton.SetInteractionEnabled(true);
                m_textSetter.SetTextFromLanguageString(m_newGameNamedText);
            }
        }
        else
        {
            // Normal Saves
            m_selectableHierarchy.SetActive(true);
            
            m_selectableButton.SetInteractionEnabled(true);

            // The photo is looked up by slot index. Assigning through .material gives this
            // renderer its own material instance.
            Texture2D tex = Singleton<PhotoBoothManager>.Instance.LoadShipAndCrewPhoto(m_forIndex);

            m_meshRenderer.material.mainTexture = tex;
        }

        // This uses m_isEmpty, so on a fresh tile a corrupt slot shows the occupied hierarchy.
        m_occupiedHierarchy.SetActive(!m_isEmpty);
        m_emptyHierarchy.SetActive(m_isEmpty);
    }

    public System.DateTime GetSaveTime()
    {
        return m_lastSaved;
    }

    public void SetDefault(bool isDefault)
    {
        m_selectableButton.SetIsDefault(isDefault);
    }

    public bool IsEmpty()
    {
        return m_isEmpty;
    }

    private void ShowError(int err)
    {
        // The int is cast to SaveData's LoadError, so callers can pass either the preview's error
        // or the full save's error. The values match because the enum is declared once inside the
        // generic class. Only corrupt, old dev build and too-new errors get a popup; other values
        // show nothing.
        switch ((GenericSaveDataContainer<SaveData>.LoadError)err)
        {
               case GenericSaveDataContainer<SaveData>.LoadError.FileCorrupt:

                Singleton<StandardPopupHelper>.Instance.ShowStandardPopupOKOnly(
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupHeader).GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_system_corrupt_basic").GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_general_ok").GetProcessed(),
                    null);
                break;

            case GenericSaveDataContainer<SaveData>.LoadError.FileIsOldDevBuild:
                Singleton<StandardPopupHelper>.Instance.ShowStandardPopup(
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupHeader).GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_system_dev_savegame").GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupYes).GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupNo).GetProcessed(),
                    () =>
                    {
                        // Choosing yes on an old dev build file starts a new standard game in this
                        // slot in place of the unreadable one.
                        Singleton<SaveTypeAccess>.Instance.GetCampaignData().SetCurrentSlot(m_forIndex);
                        Singleton<CurrentGameState>.Instance.CreateNewSaveGameStandard();

                        m_parentScreen.GoToBattleStation();
                    });
                break;

            case GenericSaveDataContainer<SaveData>.LoadError.FileIsTooNew:
                Singleton<StandardPopupHelper>.Instance.ShowStandardPopupOKOnly(
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupHeader).GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_system_newer_savegame").GetProcessed(),
                    Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_general_ok").GetProcessed(),
                    null);
                break;
        }
 
    }

    private void OnSelectSaveSlot()
    {
        // Load mode: the preview must be free of errors before the full save is read, and a
        // failure at either stage shows the matching popup.
        if (m_isForLoad)
        {
            if (m_loadError == GenericSaveDataContainer<SaveDataPreview>.LoadError.NoError)
            {
                Singleton<SaveTypeAccess>.Instance.GetCampaignData().SetCurrentSlot(m_forIndex);

                GenericSaveDataContainer<SaveData>.LoadError err = Singleton<SaveTypeAccess>.Instance.GetCampaignData().Load();
                if (err == GenericSaveDataContainer<SaveData>.LoadError.NoError)
                {
                    m_parentScreen.GoToBattleStation();
                }
                else
                {
                    ShowError((int)err);
                }
                
            }
            else
            {
                ShowError((int)m_loadError);
            }
        }
        else
        {
            // New game mode: any slot whose preview was not plainly missing, corrupt ones
            // included, asks for overwrite confirmation first.
            if (m_loadError != GenericSaveDataContainer<SaveDataPreview>.LoadError.FileNotFound)
            {
                Singleton<StandardPopupHelper>.Instance.ShowStandardPopup(
                Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupHeader).GetProcessed(),
                Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupMessage).GetProcessed(),
                Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupYes).GetProcessed(),
                Singleton<LanguageCatalogue>.Instance.GetNamedText(m_overwritePopupNo).GetProcessed(),
                () =>
                {
                    // The slot is set before CreateNewSaveGameStandard so the new game is created
                    // for this slot.
                    Singleton<SaveTypeAccess>.Instance.GetCampaignData().SetCurrentSlot(m_forIndex);
                    Singleton<CurrentGameState>.Instance.CreateNewSaveGameStandard();

                    m_parentScreen.GoToBattleStation();
                });
            }
            else
            {
                // Selecting Empty
                Singleton<SaveTypeAccess>.Instance.GetCampaignData().SetCurrentSlot(m_forIndex);
                Singleton<CurrentGameState>.Instance.CreateNewSaveGameStandard();

                m_parentScreen.GoToBattleStation();
            }
        }
    }
}
