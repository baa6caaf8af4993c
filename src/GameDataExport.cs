/*
 * Builds a comma-separated report of campaign rewards and unlock costs and writes it to the log
 * once, at Start. It first loads the processed language data into the catalogue and selects
 * English so localized names can be read. It then appends five sections: non-dynamic missions,
 * champions, crew gear, crew gear presets and ship upgrades. Each section has a title line, a
 * header row and one row per item.
 */
using UnityEngine;
using JalreFen;
using UnityEngine.Events;
using System.Text;

public class GameDataExport : MonoBehaviour
{
    [SerializeField]
    private LanguageCatalogue m_catalogue;
    [SerializeField]
    private ProcessedLanguageData m_processedLangData;
    [SerializeField]
    private LanguageSelection m_languageSelections;
    [SerializeField]
    private CampaignUnlockVisualizerDetails m_campaignUnlockDetails;

    public void Start()
    {
        // The language token is fixed, so the report is always built in this one language.
        string langCode = "en";

        LanguageSelection.SupportedLanguage SelectedLanguage = null;
        // The loop does not stop on a match, so the last matching entry wins. If none matches,
        // SelectedLanguage stays null and is passed on as is.
        foreach (LanguageSelection.SupportedLanguage item in m_languageSelections.GetAllLanguages())
        {
            if (item.m_languageToken == langCode)
            {
                SelectedLanguage = item;
            }
        }

        // The language data is added before SetLanguage, so it is already in the catalogue when
        // the language is chosen and the names below are read.
        m_catalogue.AddLanguageData(m_processedLangData);
        m_catalogue.SetLanguage(langCode, SelectedLanguage);

        StringBuilder str = new StringBuilder();

        // Missions.
        str.AppendLine("Campaign Missions (Excluding Dynamic Missions)");
        str.AppendLine("Mission Name,Reward Credits,Reward Research");
        foreach (CampaignMissionData item in m_campaignUnlockDetails.m_campaignData.GetAllMissionData())
        {
            if (!item.IsDynamic())
            {
                // Each mission row passes index 0 for the title and credit reward, and 0, 0 for
                // the research reward.
                str.AppendLine(item.GetMissionTitle(0).GetString() + "," + item.GetRewardsCredits(0) + "," + item.GetRewardsResearch(0, 0));
            }
        }

        // Champs.
        str.AppendLine();
        str.AppendLine("Champions");
        str.AppendLine("Name,Reward Credits,Reward Research");
        foreach (PhasmidChampionData item in m_campaignUnlockDetails.m_campaignData.GetAllChampions())
        {
            // Champion names are read through the LanguageCatalogue singleton instead of the
            // m_catalogue field.
            str.AppendLine(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetName()).GetProcessed().GetString() + "," + item.GetRewardCredits() + "," + item.GetRewardResearch());
        }

        // Crew upgrades.
        ProcessedLanguageDataHelpers.ProcessedLanguageInt helper = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
        str.AppendLine();
        str.AppendLine("Crew Gear");
        str.AppendLine("Name,Credits Cost,Research Required");
        foreach (CrewEquipmentCatalogueItem item in m_campaignUnlockDetails.m_crewGearUpgradeItems)
        {
            helper.SetValue(item.GetMarkIndex());
            str.AppendLine(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetNamedTextTitle()).GetProcessed(new ProcessedLanguageData.ProcessedString[]
                        {
                            helper.GetProcessed()
                        }).GetString() + "," + item.GetPrice() + "," + item.GetResearchUnlock());
        }

        // Presets.
        str.AppendLine();
        str.AppendLine("Crew Gear Presets");
        str.AppendLine("Name,Credits Cost,Research Required");
        foreach (CrewEquipmentCataloguePreset item in m_campaignUnlockDetails.m_crewGearPresets)
        {
            // The preset price restarts at 0 for each preset and sums its items. A preset holding
            // items priced 100 and 250 is listed at 350.
            int price = 0;
            foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair vari in item.GetAllPresetItems())
            {
                price += vari.m_item.GetPrice();
            }
            str.AppendLine(item.GetNameTitle().GetString() + "," + price + "," + item.GetResearchUnlock());
        }

        // Ship upgrades.
        str.AppendLine();
        str.AppendLine("Ship Upgrades");
        str.AppendLine("Name,Credits Cost,Research Required");
        // Ship upgrades fill the research column from GetResearchUnlockThreshold, not
        // GetResearchUnlock.
        foreach (ShipUpgradeEquippableCatalogueItem item in m_campaignUnlockDetails.m_shipUpgradeItems)
        {
            helper.SetValue(item.GetMarkIndex());
            str.AppendLine(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetNamedTextTitle()).GetProcessed(new ProcessedLanguageData.ProcessedString[]
                        {
                            helper.GetProcessed()
                        }).GetString() + "," + item.GetPrice() + "," + item.GetResearchUnlockThreshold());
        }

        // The whole report goes out as a single log entry.
        Debug.Log(str.ToString());
    }

}
