/*
 * Objective complete once a serializable scannable object reports that it has been scanned. Its
 * area follows the scannable's locator on each call. The m_isOptional flag decides the optional
 * category, whether completion is required, and the StopsReturnToBaseObjective result. An
 * optional-objective completion can be handed out after the scan when
 * m_doOptionalObjectiveComplete is set.
 */
using UnityEngine;

public class MissionObjectiveScanObject : MissionObjectiveBase
{
    [SerializeField] private ScannableObject m_scannable;
    [SerializeField] private bool m_isOptional;
    [SerializeField] [NamedText] private string m_namedText;
    [SerializeField] private bool m_doOptionalObjectiveComplete;
    [SerializeField] private ObjectiveManager.OptionalObjectiveCompletion m_optionalCompletion;
    
    private ProcessedLanguageData.ProcessedString m_cachedString;

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_scannable.IsScanned())
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }

        return ObjectiveManager.MissionObjectiveState.InProgress;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
        // The text is built on the first call and reused afterwards.
        if (m_cachedString == null)
        {
            m_cachedString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_namedText).GetProcessed();;
        }

        return m_cachedString;
    }

    public override AreaData GetAssociatedArea()
    {
        // Read through the locator on every call, so the area follows the object if it moves.
        return m_scannable.GetLocator().GetCurrentAreaData();
    }

    public override bool IsCompletionRequired()
    {
        return !m_isOptional;
    }

    /// <summary>
    /// True for required scans and false for optional ones.
    /// </summary>
    public override bool StopsReturnToBaseObjective()
    {
        return !m_isOptional;
    }
    
    public override bool CategoriseAsOptional()
    {
        return m_isOptional;
    }

    public override ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        // Depends only on the flag and the scan; isLandedAtBase is not consulted here.
        if (m_doOptionalObjectiveComplete && GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return m_optionalCompletion;
        }

        return null;
    }
}
