/*
 * Holds just three summary fields of a save (statistics, credits and completed missions), because
 * opt-in serialization ignores every other property. GetInfoText combines successful missions,
 * credits and save time into one localized line and caches it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[JsonObject(MemberSerialization.OptIn)]
public class SaveDataPreview : GenericDataSaveable {
    [JsonProperty]
    private GameplayStatistics m_stats = new GameplayStatistics();
    [JsonProperty]
    private int m_creditsCurrency = 0;
    [JsonProperty]
    private List<string> m_completedMissions = new List<string>();

    /// <summary>
    /// Not a JSON property, so it is never saved; once built it is not refreshed for the life of
    /// this object.
    /// </summary>
    private ProcessedLanguageData.ProcessedString m_infoText = null;

    public override void SetUpNew() {

    }

    public override void Upgrade(int fromVersion, int toVersion) {
        
    }

    /// <summary>
    /// True only once the identifier "C04_M01" is in the completed list.
    /// </summary>
    public bool IsGameComplete() {
        return m_completedMissions.Contains("C04_M01");
    }

    public ProcessedLanguageData.ProcessedString GetInfoText() {
        if (m_infoText == null) {
            var missionsSuccessfulValue = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();
            missionsSuccessfulValue.SetValue(m_stats.GetMissionsSuccessful().Get());
            // The N0 format groups thousands and shows no decimals, e.g. 1234567 becomes 1,234,567
            // under an English culture.
            var creditsCurrencyValue = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0:N0}", true);
            creditsCurrencyValue.SetValue(m_creditsCurrency);
            // Save time uses the general "G" date-time pattern of the current language's culture.
            m_infoText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("system_save_data_info").GetProcessed(new ProcessedLanguageData.ProcessedString[] { missionsSuccessfulValue.GetProcessed(), creditsCurrencyValue.GetProcessed(), new ProcessedLanguageData.ProcessedString(GetSaveTime().ToString("G", LanguageCatalogue.GetCurrentCultureInfo())) });
        }
        return m_infoText;
    }
}
