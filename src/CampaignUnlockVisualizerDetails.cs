/*
 * Asset grouping the campaign data with ship upgrade, crew equipment and preset lists, plus
 * serialized arrays of editor file paths; it only holds data.
 */
using UnityEngine;

public class CampaignUnlockVisualizerDetails : ScriptableObject
{
    public CampaignData m_campaignData;
    public ShipUpgradeEquippableCatalogueItem[] m_shipUpgradeItems;
    public CrewEquipmentCatalogueItem[] m_crewGearUpgradeItems;
    public CrewEquipmentCataloguePreset[] m_crewGearPresets;

    [SerializeField] private string[] m_shipUpgradesEditorFilePath;
    [SerializeField] private string[] m_equipmentItemsEditorFilePath;
    [SerializeField] private string[] m_presetItemsEditorFilePath;
}
