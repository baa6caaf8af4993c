/*
 * On Start, fills a TextSetter with the VersionInfo singleton's formatted version string. When no
 * VersionInfo instance exists, it uses the Missing placeholder's processed text instead.
 */
using JalreFen;
using UnityEngine;

/*
 * 
 * Shows version information in a text box on a UI canvas.
 * 
 * */

public class ShowVersionBuildInfo : MonoBehaviour
{
    [SerializeField]
    private TextSetter m_versionInfoText;

    void Start()
    {
        if (Singleton<VersionInfo>.Instance != null)
        {
            m_versionInfoText.SetText(new ProcessedLanguageData.ProcessedString(Singleton<VersionInfo>.Instance.GetVersionString(), 0));
            
        }
        else
        {
            m_versionInfoText.SetText(ProcessedLanguageData.PreProcessedString.Missing.GetProcessed());
        }
    }
}
