/*
 * Switches a tag marker between scannable and not-scannable displays, and shows how far away the
 * target must be before it can be scanned. Distances above 1000 are shown in kilometres and the
 * rest in whole metres, inside a localized sentence.
 */
using JalreFen;
using UnityEngine;

public class ScannableTagMarker : MonoBehaviour {
    [SerializeField]
    private SetActiveWrapper m_scannableHierarchy;

    [SerializeField]
    private SetActiveWrapper m_notScannableHierarchy;

    [SerializeField]
    private TextSetter m_distanceUntilScannable;

    private bool m_initialized;
    private ProcessedLanguageDataHelpers.ProcessedLanguageFormattedFloat m_distanceDisplayKM;
    private ProcessedLanguageDataHelpers.ProcessedLanguageFormattedInt m_distanceDisplayM;
    private ProcessedLanguageData.PreProcessedString m_distanceScannable;

    public void SetScannable(bool isScannable) {
        m_scannableHierarchy.SetActiveFast(isScannable);
        m_notScannableHierarchy.SetActiveFast(!isScannable);
    }

    public void SetDistanceScannable(float dist) {
        // The formatters and the sentence text are built on first use and then reused for every
        // later call.
        if (!m_initialized) {
            m_initialized = true;
            var formatM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_m");
            var formatKM = Singleton<LanguageCatalogue>.Instance.GetNamedText("tagmarker_distance_format_km");
            m_distanceDisplayKM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedFloat(1, formatKM);
            m_distanceDisplayM = new ProcessedLanguageDataHelpers.ProcessedLanguageFormattedInt("{0:N0}", formatM);
            m_distanceScannable = Singleton<LanguageCatalogue>.Instance.GetNamedText("taggable_item_distance_to_scannable");
        }

        // For example, 2500 passes 2.5 to the kilometre formatter. Exactly 1000 stays in metres
        // and shows 1,000 through the "{0:N0}" format.
        if (dist > 1000f) {
            m_distanceDisplayKM.SetValue(dist / 1000f);
            m_distanceUntilScannable.SetText(m_distanceScannable.GetProcessed(new ProcessedLanguageData.ProcessedString[] { m_distanceDisplayKM.GetProcessed() }));
        } else {
            m_distanceDisplayM.SetValue(Mathf.RoundToInt(dist));
            m_distanceUntilScannable.SetText(m_distanceScannable.GetProcessed(new ProcessedLanguageData.ProcessedString[] { m_distanceDisplayM.GetProcessed() }));
        }
    }
}
