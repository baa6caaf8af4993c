/*
 * Watches a set of objectives through their raw state and fires its event once when they have
 * settled. Update is driven both by Unity each frame and by
 * ObjectiveManager.UpdateObjectiveEvents, which Awake subscribes and OnDestroy removes. Calls from
 * that event reach it even while the component is disabled. With m_repeatOnEnable, each re-enable
 * clears the fired flag, so the check can fire again.
 */
using UnityEngine;

public class MissionEventObjectivesFinished : MissionEvent
{
    [SerializeField]
    private MissionObjectiveBase[] m_missionObjectivesToMonitor;

    [SerializeField]
    private bool m_completeOnly;

    [SerializeField]
    private bool m_repeatOnEnable;

    private bool m_hasActivated;

    private void OnEnable()
    {
        if (m_repeatOnEnable)
        {
            // OnEnable runs after Awake and on every later re-enable, so a fired instance rearms
            // only when this setting is on.
            m_hasActivated = false;
        }
    }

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
        if (!m_hasActivated)
        {
            bool shouldComplete = true;
            bool hasStarted = true;
            // Waits until no monitored objective is InProgress. With m_completeOnly every one
            // must be Complete; otherwise any started state, Failed included, fires. An empty
            // array fires at once.
            foreach (MissionObjectiveBase missionObjective in m_missionObjectivesToMonitor)
            {
                // Raw state skips MissionObjectiveBase's abort and destruction overrides, so an
                // aborted mission does not by itself make objectives count as finished here.
                ObjectiveManager.MissionObjectiveState state = missionObjective.GetCurrentObjectiveStateRaw();

                if (state == ObjectiveManager.MissionObjectiveState.InProgress)
                {
                    hasStarted = false;
                }

                if (state != ObjectiveManager.MissionObjectiveState.Complete)
                {
                    shouldComplete = false;
                }
            }

            if (hasStarted){
                // Equivalent to !m_completeOnly || shouldComplete; e.g. with one Complete and one
                // Failed objective, it fires only when m_completeOnly is off.
                if ((m_completeOnly && shouldComplete) || !m_completeOnly)
                {
                    m_hasActivated = true;
                    TriggerEvent();
                }
            }
        }
    }
}
