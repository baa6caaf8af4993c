/*
 * Shows the arrival banner for a newly entered area and, when needed, a warning line under it. The
 * main banner shows the area's two-line name for seven seconds. The warning is chosen from the
 * area's spawning hierarchy first and the area's own flag second. It runs on a separate coroutine,
 * so it appears one second in and hides five seconds later, inside the banner's window.
 */
using System.Collections;
using UnityEngine;

public class AreaArriveInfoDisplay : MonoBehaviour
{
    [SerializeField]
    private TextSetter m_mainText;
    [SerializeField]
    private TextSetter m_warningText;
    [SerializeField]
    private GameObject m_mainHierarchy;
    [SerializeField]
    private GameObject m_warningHierarchy;

    public void ShowForNewArea(AreaData ad)
    {
        m_mainText.SetText(ad.GetFullNameFormattedTwoLine());

        StartCoroutine(ShowAndHide());

        // The true argument is passed through to AreaManager; the result is searched for
        // difficulty information, including inactive children.
        Transform theHier = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(ad, true);

        bool shouldShow = false;
        ProcessedLanguageData.ProcessedString wonString = null;

        // Enemy difficulty information takes precedence, so an area's own warning text is used
        // only when the hierarchy has none.
        if (theHier.GetComponentInChildren<MissionAreaDifficultyInformation>(true) != null)
        {
            shouldShow = true;
            wonString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("area_display_warning_enemies").GetProcessed();
        }
        else if (ad.ShowWarningOnEnter())
        {
            shouldShow = true;
            wonString = ad.GetWarningText();
        }

        if (shouldShow)
        {
            // The chosen text becomes the single argument of the shared "area_display_warning"
            // template.
            m_warningText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("area_display_warning").GetProcessed(new[] { wonString }));
            StartCoroutine(ShowAndHideWarning());
        }
    }

    private IEnumerator ShowAndHideWarning()
    {
        yield return new WaitForSeconds(1.0f);
        m_warningHierarchy.CustomActivate(true);
        yield return new WaitForSeconds(5.0f);
        m_warningHierarchy.CustomActivate(false);
    }

    private IEnumerator ShowAndHide()
    {
        m_mainHierarchy.CustomActivate(true);
        yield return new WaitForSeconds(7f);
        m_mainHierarchy.CustomActivate(false);
    }
}
