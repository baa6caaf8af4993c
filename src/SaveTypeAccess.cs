/*
 * Singleton that hands out the system-data container and the main campaign save container, both
 * set as serialized fields.
 */
using JalreFen;
using UnityEngine;

public class SaveTypeAccess : Singleton<SaveTypeAccess> {
    [SerializeField]
    private SystemDataContainer m_systemData;
    [SerializeField]
    private SaveDataContainer m_mainCampaign;

    public SystemDataContainer GetSystemData() {
        return m_systemData;
    }

    public SaveDataContainer GetCampaignData() {
        return m_mainCampaign;
    }
}
