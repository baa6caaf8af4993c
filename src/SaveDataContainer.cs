/*
 * Manages the main campaign save file for each slot. The current slot index is put into a filename
 * format to choose the file that Load, New and Save act on, so SetCurrentSlot must come first to
 * target another slot. Loading falls back to a ".backup" copy when the main file is reported
 * corrupt, and saving first refreshes the ship and crew photo.
 */
using JalreFen.Persistence;
using UnityEngine;

public class SaveDataContainer : GenericSaveDataContainer<SaveData> {
    [SerializeField]
    private string m_saveDataFilenameFormat = "SpaceCrew_Main_{0}.dat";
    [SerializeField]
    private int m_numSlots = 0;
    private int m_currentSlotIndex = 0;
    void Awake() {

    }
    public override int GetDevelopmentMinimumVersion() {
        return 8927;
    }
    public int GetNumSlots() {
        return m_numSlots;
    }

    private string GetFilename() {
        return string.Format(m_saveDataFilenameFormat, ((int)m_currentSlotIndex).ToString());
    }
    public int GetCurrentSlot() {
        return m_currentSlotIndex;
    }

    public void SetCurrentSlot(int s) {
        m_currentSlotIndex = s;
    }

    /// <summary>
    /// Checks a slot's file by index without changing the current slot.
    /// </summary>
    public bool IsSlotOccupied(int index) {
        return JalreFen.FileSystem.Exists(string.Format(m_saveDataFilenameFormat, ((int)index).ToString()));
    }

    /// <summary>
    /// Only a FileCorrupt result tries the backup; any other result, success or error, is returned
    /// without touching it.
    /// </summary>
    public override GenericSaveDataContainer<SaveData>.LoadError Load() {
        LoadError e = Load(GetFilename());
        if (e == LoadError.FileCorrupt) {
            e = Load(GetFilename() + ".backup");
        }
        return e;
    }

    public override GenericSaveDataContainer<SaveData>.SaveError New() {
        return CreateNew(GetFilename());
    }

    public override GenericSaveDataContainer<SaveData>.SaveError Save() {
        JalreFen.Singleton<PhotoBoothManager>.Instance.UpdateShipAndCrewPhoto();
        return Save(GetFilename(), false);
    }
    /// <summary>
    /// Writes the same file as Save but passes true as the second argument, skips the photo refresh
    /// and discards the result.
    /// </summary>
    public void SaveDebug() {
        Save(GetFilename(), true);
    }

}
