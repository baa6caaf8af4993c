/*
 * Repair objective whose repairable object is found at runtime, through the waypoint for
 * m_targetArea in the current area information. Start runs as a coroutine. It waits frame by frame
 * for the area information, then for the object's location, and only then builds the text. The
 * state and area methods read m_toRepair, which is set only once the first wait ends. GetText
 * returns null until the second wait ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionObjectiveRepairHyperspaceWaypoint : MissionObjectiveBase
{
    [SerializeField] private AreaData m_targetArea;
    [SerializeField] [NamedText] private string m_objectiveText;

    private ExternalRepairableObject m_toRepair;
    private ProcessedLanguageData.ProcessedString m_objectiveTextString;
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
        
        // No part left to repair, or the next part is the tractor beam's blocking item: guide the
        // player to the object. Otherwise guide them to the area where that part currently is.
        ExternalRepairableObjectModuleInteractive part = m_toRepair.GetNextPartToRepair();
        if (part == null || tractorBeam.GetBlockingItem() == part.GetTractorGrabbable())
        {
            return m_toRepair.GetLocation();
        }
        else
        {
            return part.GetTractorGrabbable().GetCurrentArea();
        }
    }

    private IEnumerator Start()
    {
        while (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation() == null)
        {
            yield return null;
        }

        // The waypoint lookup happens only once area information exists.
        m_toRepair = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().FindWaypoint(m_targetArea).GetRepairableObject();
        
        while (m_toRepair.GetLocation() == null)
        {
            yield return null;
        }

        // The text's single argument is the repairable object's name.
        m_objectiveTextString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectiveText).GetProcessed(m_toRepair.GetObjectName());
    }
    
    public override bool IsCompletionRequired()
    {
        return true;
    }
}
