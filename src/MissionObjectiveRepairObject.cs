/*
 * Objective complete once a serialized repairable object is fully repaired. Start builds its text
 * from the object's name and location. GetAssociatedArea guides the player to the next loose part,
 * or to the object itself once no part remains or the next part is held by the tractor beam.
 */
using UnityEngine;

public class MissionObjectiveRepairObject : MissionObjectiveBase
{
    [SerializeField] private ExternalRepairableObject m_toRepair;
    
    [SerializeField] [NamedText] private string m_objectiveText;

    private ProcessedLanguageData.ProcessedString m_objectiveTextString;
    /// <summary>
    /// Never reports Failed; only the repair state is checked, on each call.
    /// </summary>
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_toRepair.IsFullyRepaired())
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
        return m_objectiveTextString;
    }

    public override AreaData GetAssociatedArea()
    {
        TractorBeam tractorBeam = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam();
        
        ExternalRepairableObjectModuleInteractive part = m_toRepair.GetNextPartToRepair();
        // With no next part, or with the next part as the tractor beam's blocking item, the
        // object's own location is returned.
        if (part == null || tractorBeam.GetBlockingItem() == part.GetTractorGrabbable())
        {
            return m_toRepair.GetLocation();
        }
        else
        {
            return part.GetTractorGrabbable().GetCurrentArea();
        }
    }

    private void Start()
    {
        // GetText returns null until Start has run. The location is read only once here, so the
        // text keeps naming the area the object was in at Start.
        m_objectiveTextString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectiveText).GetProcessed(m_toRepair.GetObjectName(),
            m_toRepair.GetLocation().GetFullNameFormattedInline());
    }
    
    public override bool IsCompletionRequired()
    {
        return true;
    }
}
