/*
 * Steers a freighter by feeding its instruction runner. Start queues an orbit, and Update queues
 * the route planner whenever the runner goes idle before arrival. After arrival, Update queues
 * another orbit only in the station's area. A hull destroy event queues the self-destroy
 * instruction. DoDifferentAreaUpdate is a second entry point that ticks the runner itself. The
 * other members expose the wired components and forward speech, cargo-hold state and destination
 * areas.
 */
using UnityEngine;

public class NonPlayerShipFreighterBehaviour : MonoBehaviour
{
	[SerializeField]
	private NonPlayerShip m_ship;

	[SerializeField]
	private InstructionRunner m_instructionRunner;

	[SerializeField]
	private DamageableFighterShipHull m_damageableHull;

	[SerializeField]
	private FreighterInstructionDestroySelfFreighter m_destroyInstruction;

	[SerializeField]
	private FreighterInstructionRoutePlanner m_routePlannerInstruction;

	[SerializeField]
	private MissionObjectLocator m_objectTracker;

	[SerializeField]
	private FriendlyShipSpeech m_topBarSpeaker;

	[SerializeField]
	private HyperspaceWaypointMovementControl m_deployableBeacon;

	[SerializeField]
	private TaggableItem m_taggableItem;

	[SerializeField]
	private float m_playerDistanceWaitThreshold = 200f;

	[SerializeField]
	private FreighterInstructionOrbitBase m_orbitInstruction;

	[SerializeField]
	private Animator m_cargoHoldAnimator;

	/// <summary>
	/// Set once by EnableManualMode and never cleared here. While true, Start, Update and
	/// DoDifferentAreaUpdate queue nothing, so the runner only does what callers queue.
	/// </summary>
	private bool m_manualMode;

	public void SetCargoHoldOpen(bool isOpen)
	{
		m_cargoHoldAnimator.SetBool("IsOpen", isOpen);
	}

	public void EnableManualMode()
	{
		m_manualMode = true;
	}

	public HyperspaceWaypointMovementControl GetDeployableBeacon()
	{
		return m_deployableBeacon;
	}

	public bool HasArrived()
	{
		// In manual mode this reports false even when the route planner has arrived, so callers
		// polling for arrival keep waiting.
		if (m_manualMode)
		{
			return false;
		}
		return m_routePlannerInstruction.HasArrived();
	}

	public InstructionRunner GetInstructionRunner()
	{
		return m_instructionRunner;
	}

	public NonPlayerShip GetShip()
	{
		return m_ship;
	}

	public TaggableItem GetTaggableItem()
	{
		return m_taggableItem;
	}

	public DamageableFighterShipHull GetHullHealth()
	{
		return m_damageableHull;
	}

	public FriendlyShipSpeech GetShipSpeaker()
	{
		return m_topBarSpeaker;
	}

	public void SubmitSpeechRequest(ProcessedLanguageData.ProcessedString speech)
	{
		m_topBarSpeaker.DoSpeech(speech, 0f, 10f);
	}

	public MissionObjectLocator GetObjectTracker()
	{
		return m_objectTracker;
	}

	public void SetAreaToNavigateTo(AreaData startArea, AreaData endArea)
	{
		m_routePlannerInstruction.SetAreaToNavigateTo(startArea, endArea);
	}

	private void Start()
	{
		// The destroy instruction comes from the hull event, so it is queued even in manual mode.
		// The orbit is queued here only if EnableManualMode did not run before Start.
		m_damageableHull.OnDestroy += DoDestroy;
		if (!m_manualMode)
		{
			m_instructionRunner.QueueAction(m_orbitInstruction, true);
		}
	}

	private void DoDestroy(DamageInformation di)
	{
		m_instructionRunner.QueueAction(m_destroyInstruction, true);
	}

	public TopBarSpeaker GetTopBarSpeaker()
	{
		return m_topBarSpeaker;
	}

	public TopBarSpeaker GetSpeaker()
	{
		return m_topBarSpeaker;
	}

	public void DoDifferentAreaUpdate()
	{
		m_instructionRunner.DoUpdate();
		// Unlike Update, this path only re-queues the route planner and never queues the orbit
		// after arrival.
		if (m_instructionRunner.IsIdle() && !m_routePlannerInstruction.HasArrived() && !m_manualMode)
		{
			m_instructionRunner.QueueAction(m_routePlannerInstruction, true);
		}
	}

	private void Update()
	{
		// Nothing is queued while an instruction is still running, so each one finishes or is
		// cancelled before the next decision.
		if (!m_instructionRunner.IsIdle() || m_manualMode)
		{
			return;
		}
		if (!m_routePlannerInstruction.HasArrived())
		{
			m_instructionRunner.QueueAction(m_routePlannerInstruction, true);
		}
		else if (m_objectTracker.GetCurrentAreaData() == JalreFen.Singleton<ContextControl>.Instance.GetAthenaStation().GetObjectTracker().GetCurrentAreaData())
		{
			m_instructionRunner.QueueAction(m_orbitInstruction, true);
		}
	}
}
