/*
 * Drives three scripted objectives for carrying a tractor-beam object to a target area and
 * releasing it there: reach an area, pick up the object, and release it. Start creates all three
 * but registers only the reach objective. After that, Update registers, retargets and retitles
 * them each frame according to where the object is. While the object is aboard, the reach
 * objective points at the target area, and the release objective appears only once the player is
 * there. Once the object is off the ship in the target area, the release objective completes and
 * updates stop.
 */
using UnityEngine;

public class MissionObjectiveReleaseObjectInArea : MonoBehaviour
{
    [SerializeField] private AreaData m_targetArea;
    [SerializeField] private TractorBeamGrabbableObject m_object;
    [SerializeField] [NamedText] private string m_objectName;

    /// <summary>
    /// Cache key for the reach title; the text is rebuilt only when the area that the title names
    /// changes.
    /// </summary>
    private AreaData m_reachObjectiveCachedTitleArea;
    private ProcessedLanguageData.ProcessedString m_reachObjectiveCachedTitle;

    /// <summary>
    /// Latch: once set, Update does nothing more and all three objectives keep their last state.
    /// </summary>
    private bool m_releasedObjectInTargetArea;

    private MissionObjectiveCustomScripted m_reachAreaObjective;
    private MissionObjectiveCustomScripted m_pickUpObjectObjective;
    private MissionObjectiveCustomScripted m_releaseObjectObjective;

    private void Start()
    {
        // At Start the object's location already decides which area the reach title names.
        m_reachAreaObjective = new MissionObjectiveCustomScripted(GetReachObjectiveTitle(), m_targetArea);
        m_pickUpObjectObjective = new MissionObjectiveCustomScripted(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tractor_beam_object_retrieve_x")
            .GetProcessed(m_object.GetObjectName()), m_targetArea);
        m_releaseObjectObjective = new MissionObjectiveCustomScripted(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_release_item")
            .GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectName).GetProcessed()), m_targetArea);
        
        // Only the reach objective starts registered; Update decides about the other two from the
        // first frame on.
        m_reachAreaObjective.SetObjectiveRegistered(true);
    }

    private void Update()
    {
        if (!m_releasedObjectInTargetArea)
        {
            // Object aboard: the goal is the target area and the pick-up objective is hidden.
            if (m_object.IsOnBoardShip())
            {
                bool areasMatched = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == m_targetArea;

                m_pickUpObjectObjective.SetObjectiveRegistered(false);
                m_reachAreaObjective.SetTargetArea(m_targetArea);
                m_reachAreaObjective.SetObjectiveRegistered(true);
                m_reachAreaObjective.SetTitle(GetReachObjectiveTitle());
                // The reach objective shows complete while the player is in the target area.
                m_reachAreaObjective.SetObjectiveState(areasMatched ? ObjectiveManager.MissionObjectiveState.Complete : ObjectiveManager.MissionObjectiveState.InProgress);
                
                // The release step is shown only once the player is in the target area.
                m_releaseObjectObjective.SetObjectiveRegistered(areasMatched);
            }
            else
            {
                // Off the ship and in the target area counts as released. If the object starts
                // there off the ship, the first Update already completes the release objective.
                if (m_object.GetCurrentArea() == m_targetArea)
                {
                    m_releasedObjectInTargetArea = true;
                    m_releaseObjectObjective.SetObjectiveState(ObjectiveManager.MissionObjectiveState.Complete);
                }
                else
                {
                    // When the player reaches the object's area, the reach objective is hidden and
                    // the pick-up objective is shown in its place.
                    bool objectIsInCurrentArea = m_object.GetCurrentArea() ==
                                                 JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();

                    m_reachAreaObjective.SetTargetArea(m_object.GetCurrentArea());
                    m_reachAreaObjective.SetObjectiveRegistered(!objectIsInCurrentArea);
                    m_reachAreaObjective.SetObjectiveState(ObjectiveManager.MissionObjectiveState.InProgress);
                    m_reachAreaObjective.SetTitle(GetReachObjectiveTitle());
                    
                    m_pickUpObjectObjective.SetObjectiveRegistered(objectIsInCurrentArea);
                }
            }
        }
    }

    private ProcessedLanguageData.ProcessedString GetReachObjectiveTitle()
    {
        AreaData titleArea = m_targetArea;
        // Same rule as Update: when the object is off the ship outside the target area, the title
        // names the object's area, and otherwise the target area.
        if (!m_object.IsOnBoardShip() && m_object.GetCurrentArea() != m_targetArea)
        {
            titleArea = m_object.GetCurrentArea();
        }

        // The cached area starts null, so the first call always builds the text.
        if (titleArea != m_reachObjectiveCachedTitleArea)
        {
            m_reachObjectiveCachedTitleArea = titleArea;

            m_reachObjectiveCachedTitle = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_reach_area")
                .GetProcessed(m_reachObjectiveCachedTitleArea.GetFullNameFormattedInline());
        }

        return m_reachObjectiveCachedTitle;
    }
}
