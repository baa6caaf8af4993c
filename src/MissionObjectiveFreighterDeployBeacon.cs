/*
 * Has a freighter deploy a hyperspace gate beacon once it reaches its destination. OnEnable
 * registers once with the shared defend-freighter objective, and Update queues the deploy
 * instruction on the first frame the freighter has arrived. The beacon's success or failure event
 * then settles the result. Success signals the defend objective, reveals the instruction's target
 * waypoint and destroys the beacon. Failure marks this objective failed without signalling.
 */
using UnityEngine;

public class MissionObjectiveFreighterDeployBeacon : MissionObjectiveBase
{
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        // A settled result is checked before the freighter, so after success the objective stays
        // Complete even if the freighter is gone.
        if (m_isDone)
        {
			if (!m_failedToDeploy)
			{
                return ObjectiveManager.MissionObjectiveState.Complete;
            }
			return ObjectiveManager.MissionObjectiveState.Failed;
        }
        if (m_freighter != null)
        {
            return ObjectiveManager.MissionObjectiveState.InProgress;
        }
        return ObjectiveManager.MissionObjectiveState.Failed;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
		if (m_cachedText == null)
		{
            m_cachedText = LanguageCatalogue.Instance.GetNamedText("mission_objective_freighter_wait_for_deploy").GetProcessed();
        }
        return m_cachedText;
    }

    public override AreaData GetAssociatedArea()
    {
        return m_freighter.GetObjectTracker().GetCurrentAreaData();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

    private void Start()
    {
        // The waypoint stays hidden until the gate deploys successfully.
        m_deployGateInstruction.GetTargetWaypoint().SetActive(false);
        m_freighter.GetDeployableBeacon().OnDeployGateSuccess += delegate ()
        {
            // Whichever event fires first settles the outcome. The guard ignores later events, so
            // the defend objective is signalled at most once.
            if (!m_isDone)
            {
                m_isDone = true;
                m_defendFreighterObjective.SignalFreighterObjectiveComplete();
                m_deployGateInstruction.GetTargetWaypoint().SetActive(true);
                Destroy(m_freighter.GetDeployableBeacon().gameObject);
            }
        };
        m_freighter.GetDeployableBeacon().OnDeployGateFailure += delegate ()
        {
            if (!m_isDone)
            {
                m_isDone = true;
                // Failure sends no completion signal, so the defend objective's count stays above
                // zero after a failed deployment.
                m_failedToDeploy = true;
            }
        };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registers only on the first enable, since only one success ever signals. A disable and
        // re-enable does not add another count.
        if (!m_hasRegisteredFreighterObjective)
        {
            m_hasRegisteredFreighterObjective = true;
            m_defendFreighterObjective.SignalRegisterFreighterObjective();
        }
    }

    private void Update()
    {
        // Deployment is triggered by arrival alone, whether or not the player is in that area. The
        // flag makes the instruction queue only once.
        if (m_freighter.HasArrived() && !m_didFinalizeAtDestination)
		{
            m_didFinalizeAtDestination = true;
            m_freighter.GetInstructionRunner().QueueAction(m_deployGateInstruction, false);
        }
    }

    [SerializeField]
	private AreaData m_targetArea;
    [SerializeField]
    private NonPlayerShipFreighterBehaviour m_freighter;
    [SerializeField]
    private FreighterInstructionDeployHyperspaceGate m_deployGateInstruction;
    [SerializeField]
    private MissionObjectiveDefendFreighter m_defendFreighterObjective;

	private bool m_isDone;
	private bool m_failedToDeploy;
    private bool m_didFinalizeAtDestination;
    private bool m_hasRegisteredFreighterObjective;
    private float m_timeSinceNotInArea;
    private ProcessedLanguageData.ProcessedString m_cachedText;
}
