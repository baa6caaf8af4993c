/*
 * Escorts a freighter from a start area to a target area. On enable it gives the freighter its
 * route. Each frame, Update watches for arrival while the player is also in the target area. On
 * arrival it either queues an optional docking instruction, whose completion event marks the goal
 * done, or marks it done at once. When the escort is required, it registers with a shared
 * defend-freighter objective in Start and signals it on arrival. It fails when the freighter's
 * hull health reaches zero or the freighter is missing.
 */
using UnityEngine;

public class MissionObjectiveEscortFreighter : MissionObjectiveBase
{
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		if (m_isDone)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		if (m_freighter != null)
		{
			// Only exactly zero normalised health fails the escort; any health above zero keeps it
			// in progress.
			if (m_freighter.GetHullHealth().GetHealthNormalised() == 0)
			{
				return ObjectiveManager.MissionObjectiveState.Failed;
			}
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
            // The target area's formatted name fills the text's placeholder. Because the text is
            // cached, it is fixed at the first request.
            m_cachedText = LanguageCatalogue.Instance.GetNamedText("mission_objective_escort_freighter").GetProcessed(new ProcessedLanguageData.ProcessedString[]
            {
                m_targetArea.GetFullNameFormattedInline()
            });
        }
        return m_cachedText;
    }

    public override AreaData GetAssociatedArea()
    {
        // While the freighter is away from the player's area, the objective points at the
        // freighter's current area. Once they share an area, it points at the destination.
        if (AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() != m_freighter.GetObjectTracker().GetCurrentAreaData())
		{
            return m_freighter.GetObjectTracker().GetCurrentAreaData();
        }
		return m_targetArea;
    }

    public override bool StopsReturnToBaseObjective()
    {
        return !m_isOptional;
    }

    public override bool IsCompletionRequired()
    {
        return !m_isOptional;
    }

    public override bool CategoriseAsOptional()
    {
        return m_isOptional;
    }

    public override ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        // The reward is offered whenever the player has landed at base and m_doOptionalCompletion
        // is set; neither completion nor m_isOptional is checked.
        if (isLandedAtBase && m_doOptionalCompletion)
		{
            return new ObjectiveManager.OptionalObjectiveCompletion()
            {
                m_namedText = m_optionalCompletionText,
                m_credits = m_optionalCompletionCredits,
                m_research = m_optionalCompletionResearch
            };
		}
        return null;
    }

    public override bool IsFollowUpReturnToBaseObjectiveMandatory()
    {
        return false;
    }

    public override bool IsReturnToBaseObjective()
    {
        return false;
    }

    private void Start()
    {
        if (m_dockInstructionOptional != null)
        {
            // With a dock instruction set, this event is the only thing that sets m_isDone; Update
            // only queues the instruction.
            m_dockInstructionOptional.OnDockingComplete += delegate ()
            {
                m_isDone = true;
            };
        }
        if (!m_isOptional)
        {
            // Paired with the completion signal in Update, so a required escort holds the defend
            // objective open until the freighter arrives.
            m_defendFreighterObjective.SignalRegisterFreighterObjective();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The route is issued again on every enable.
        m_freighter.SetAreaToNavigateTo(m_startArea, m_targetArea);
    }

    private void Update()
    {
        // Arrival alone is not enough: the player must also be in the target area.
        // m_didFinalizeAtDestination makes this block run only once.
        if (m_freighter.HasArrived() && !m_didFinalizeAtDestination && AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() == m_targetArea)
		{
            m_didFinalizeAtDestination = true;
            if (!m_isOptional)
            {
                m_defendFreighterObjective.SignalFreighterObjectiveComplete();
            }
            if (m_dockInstructionOptional != null)
            {
                m_freighter.GetInstructionRunner().QueueAction(m_dockInstructionOptional, true);
            }
            else
            {
                m_isDone = true;
            }
        }
    }

    [SerializeField]
	private AreaData m_startArea;
    [SerializeField]
    private AreaData m_targetArea;
    [SerializeField]
    private NonPlayerShipFreighterBehaviour m_freighter;
    [SerializeField]
    private FreighterInstructionDockWithStation m_dockInstructionOptional;
    [SerializeField]
    private bool m_isOptional;
    [SerializeField]
    private MissionObjectiveDefendFreighter m_defendFreighterObjective;
	[SerializeField]
	private bool m_doOptionalCompletion;
    [SerializeField]
    [NamedText]
    private string m_optionalCompletionText = "mission_objective_completed_freighter_escorted";
    [SerializeField]
    private int m_optionalCompletionCredits = 1000;
    [SerializeField]
    private int m_optionalCompletionResearch;

	private bool m_didFinalizeAtDestination;
	private bool m_isDone;
    private float m_timeSinceNotInArea;
    private ProcessedLanguageData.ProcessedString m_cachedText;
}
