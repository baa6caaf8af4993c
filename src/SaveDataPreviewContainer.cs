/*
 * Loads save previews per slot, falling back to a ".backup" file when the main file is reported
 * corrupt. New and Save always return NothingToSave, so this container only reads.
 */
using JalreFen.Persistence;
using UnityEngine;

public class SaveDataPreviewContainer : GenericSaveDataContainer<SaveDataPreview> {
    [SerializeField]
    private string m_saveDataFilenameFormat = "SpaceCrew_Main_{0}.dat";
    private int m_currentSlotIndex = 0;

    void Awake() {

    }
    private string GetFilename() {
        return string.Format(m_saveDataFilenameFormat, ((int)m_currentSlotIndex).ToString());
    }

    public int GetCurrentSlot() {
        return m_currentSlotIndex;
    }


    public override int GetDevelopmentMinimumVersion() {
        return 7211;
    }

    public void SetCurrentSlot(int index) {
        m_currentSlotIndex = index;
    }

    public override GenericSaveDataContainer<SaveDataPreview>.LoadError Load() {
        LoadError e = Load(GetFilename());
        if (e == LoadError.FileCorrupt) {
            e = Load(GetFilename() + ".backup");
        }
        return e;
    }

    public override GenericSaveDataContainer<SaveDataPreview>.SaveError New() {
        return SaveError.NothingToSave;
    }

    public override GenericSaveDataContainer<SaveDataPreview>.SaveError Save() {
        return SaveError.NothingToSave;
    }

}
