/*
 * Fires its event once, when the monitored objective's raw state is Failed. Update runs both as
 * Unity's frame callback and through ObjectiveManager.UpdateObjectiveEvents, subscribed in Awake
 * and removed in OnDestroy. Calls from the event arrive even while the component is disabled.
 */
using UnityEngine;

public class MissionEventObjectiveFailed : MissionEvent
{
    [SerializeField]
    private MissionObjectiveBase m_objective;

    private bool m_hasActivated;

    private void Awake()
    {
        JalreFen.Singleton<ObjectiveManager>.Instance.UpdateObjectiveEvents += Update;
    }

    private void OnDestroy()
    {
        JalreFen.Singleton<ObjectiveManager>.Instance.UpdateObjectiveEvents -= Update;
    }

    private void Update()
    {
        if(!m_hasActivated){

            // Reads the raw state, so the abort and destroyed-objective overrides in
            // GetCurrentObjectiveState do not trigger this.
            if (m_objective.GetCurrentObjectiveStateRaw() == ObjectiveManager.MissionObjectiveState.Failed)
            {
                m_hasActivated = true;
                TriggerEvent();
            }
        }
    }
}
