/*
 * Sends a character to an escape pod and then hands over to a launch instruction. The instruction
 * holds an interaction contract on one pod. Each Run first revalidates that contract, moving to
 * the nearest free pod if it has lapsed. The character then walks to the interaction start point,
 * starts the contract once in range, and pumps it on later frames. If the evacuate flag drops or
 * no pod is left, the contract is cancelled and an order may be reissued for the station recorded
 * on the contract. When the contract completes, CharacterInstructionLaunchEscapePod is queued with
 * the same pod and previous station.
 */
using UnityEngine;

public class CharacterInstructionEvacuate : CharacterInstructionBase
{
    private EscapePodStation m_escapePod;
    private InteractiveItem.InteractionContract m_contract;
    /// <summary>
    /// False until StartContract has been called for the current contract. UpdateContract resets it
    /// when it switches pods, so a new pod gets StartContract rather than PumpContract.
    /// </summary>
    private bool m_hasStartedInteraction;

    public CharacterInstructionEvacuate(CharacterAvatar ca, EscapePodStation escapePod) : base(ca)
    {
        m_escapePod = escapePod;
        // The contract is built against the pod passed in; if that pod becomes unusable,
        // UpdateContract replaces the contract on the next Run.
        m_contract = m_escapePod.CreateContract(GetAvatar(), m_escapePod.GetInteraction(GetAvatar()));
    }

    private void UpdateContract()
    {
        // Runs at the start of every Run. A null or no-longer-valid contract is cancelled if
        // present and replaced by one on the nearest free pod. If no pod qualifies, the contract
        // is left null, which Run treats as the end of the instruction.
        if(m_contract == null || !m_contract.m_forItem.IsContractStillValid(m_contract))
        {
            if(m_contract != null)
            {
                m_contract.m_forItem.CancelContract(m_contract);
            }
            m_escapePod = GetFreeEscapePod(GetAvatar());
            if(m_escapePod != null)
            {
                m_contract = m_escapePod.CreateContract(GetAvatar(), m_escapePod.GetInteraction(GetAvatar()));
                m_hasStartedInteraction = false;
            }
            else
            {
                m_contract = null;
            }
        }
    }

    /// <summary>
    /// Only pods in Normal state, with no current contracts, and offering an interaction to this
    /// avatar are considered; the closest by straight-line distance wins, and null comes back when
    /// none qualify. nearestDist starts at 0, but the nearestPod == null test lets the first
    /// eligible pod through.
    /// </summary>
    public static EscapePodStation GetFreeEscapePod(CharacterAvatar avatar)
    {
        float nearestDist = 0f;
        EscapePodStation nearestPod = null;
        var pods = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations();
        foreach (var pod in pods)
        {
            if(pod.GetState() == EscapePodStation.State.Normal && pod.GetNumCurrentContracts() == 0)
            {
                if(pod.GetInteraction(avatar) != null)
                {
                    var d = Vector3.Distance(avatar.transform.position, pod.transform.position);
                    if(nearestPod == null || d < nearestDist)
                    {
                        nearestPod = pod;
                        nearestDist = d;
                    }
                }
            }
        }
        return nearestPod;
    }

    public override bool CanCancel ()
    {
        return true;
    }

    /// <summary>
    /// The evacuate flag is cleared only if the interaction never began; after StartContract it is
    /// left as it is.
    /// </summary>
    public override void DoCancel ()
    {
        if(m_contract.m_forItem != null)
        {
            m_contract.m_forItem.CancelContract(m_contract);
        }
        if(!m_hasStartedInteraction)
        {
            GetAvatar().GetInMissionController().SetShouldEvacuate(false);
        }
    }

    private void DoWalk()
    {
        // The start position is chosen relative to where the character stands and converted to
        // nav-mesh space. The path is limited to the contract's nav-mesh area. No path is cached,
        // so one is built on every walking frame.
        var walkPath = GetAvatar().GetMovementController().GetWalkPath(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_contract.m_forItem.GetInteractionStartPosition(this.GetAvatar().transform.position).transform.position), m_contract.m_navMeshArea, null);
        GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false);
    }

    public override InstructionBaseRunResult Run ()
    {
        UpdateContract();
        // Ends when the mission controller no longer wants evacuation or when UpdateContract found
        // no pod; in both cases the flag is forced to false.
        if(!GetAvatar().GetInMissionController().GetShouldEvacuate() || m_contract == null)
        {
            GetAvatar().GetInMissionController().SetShouldEvacuate(false);
            if(m_contract != null)
            {
                m_contract.m_forItem.CancelContract(m_contract);
                if(m_contract.m_previousStation != null)
                {
                    var option = m_contract.m_previousStation.GetInteraction(GetAvatar());
                    if(option != null)
                    {
                        // The character goes back to its previous station only if that station
                        // still offers it an interaction and no other contract is held on it.
                        if(m_contract.m_previousStation.GetNumCurrentContracts() == 0)
                        {
                            var ocontract = m_contract.m_previousStation.CreateContract(GetAvatar(), option);
                            GetAvatar().GetInMissionController().GiveInteractionOrder(ocontract);
                        }
                    }
                }
            }
            return InstructionBaseRunResult.IsFinished;
        }
        var interactionPos = m_contract.m_forItem.GetInteractionStartPosition(this.GetAvatar().transform.position);
        // Walks until the character is within the interaction point's own nearness threshold, with
        // no extra margin once it is in range.
        if (Vector3.Distance(interactionPos.transform.position, this.GetAvatar().transform.position) > interactionPos.GetNearnessThreshold())
        {
            DoWalk();
            return InstructionBaseRunResult.IsStillRunning;
        }
        if (!m_hasStartedInteraction)
        {
            m_hasStartedInteraction = true;
            // StartContract can complete at once; in that case the contract is finished and the
            // launch instruction queued on the same frame, without any pump.
            var status = m_contract.m_forItem.StartContract(m_contract, interactionPos);
            if(status == InteractiveItem.ContractState.InteractionFinished)
            {
                if(m_contract.m_forItem != null)
                {
                    m_contract.m_forItem.FinishContract(m_contract, interactionPos);
                    GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionLaunchEscapePod(GetAvatar(), m_escapePod, m_contract.m_previousStation), false);
                }
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            // Frames after the start pump the contract, with the same finish-and-queue handling
            // when it reports InteractionFinished.
            var status = m_contract.m_forItem.PumpContract(m_contract, interactionPos);
            if(status == InteractiveItem.ContractState.InteractionFinished)
            {
                if(m_contract.m_forItem != null)
                {
                    m_contract.m_forItem.FinishContract(m_contract, interactionPos);
                    GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionLaunchEscapePod(GetAvatar(), m_escapePod, m_contract.m_previousStation), false);
                }
                return InstructionBaseRunResult.IsFinished;
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
