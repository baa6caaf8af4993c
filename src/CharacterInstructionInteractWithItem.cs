/*
 * Walks a character to an interactive item and works through an interaction contract with it. Each
 * Run ends at once if the item is gone or the contract is invalid or cancelled. Otherwise the
 * character walks until it is within the item's nearness threshold, then faces the item and
 * reports progress. The contract is started on the first in-range frame, pumped on later frames,
 * and finished when the item reports InteractionFinished. The progress display is cleared on
 * begin, finish, cancel, and every walking frame.
 */
using UnityEngine;

public class CharacterInstructionInteractWithItem : CharacterInstructionBase
{
    InteractiveItem.InteractionContract m_contract;
    bool m_hasStartedInteraction;
    /// <summary>
    /// Adds hysteresis: once the character is in range, the threshold grows by 15% (for example,
    /// 1.0 becomes 1.15), so small drift does not flip it back to walking.
    /// </summary>
    bool m_interactedLastFrame;
    private CharacterMovementController.WalkPath m_cachedWalkPath;

    public CharacterInstructionInteractWithItem(CharacterAvatar avatar, InteractiveItem.InteractionContract contract)
        : base(avatar)
    {
        m_contract = contract;
    }

    public override bool CanCancel()
    {
        return true;
    }
    /// <summary>
    /// True only when the item exists and has a container area override that reports itself as
    /// external to the ship.
    /// </summary>
    public bool IsExternalEngine()
    {
        return m_contract.m_forItem != null && m_contract.m_forItem.GetContainerAreaOverride() != null && m_contract.m_forItem.GetContainerAreaOverride().IsExternalToShip();
    }
    public override void DoCancel()
    {
        GetAvatar().GetInMissionController().SetCurrentActionProgress(0f, false, null);
        if(m_contract.m_forItem != null)
        {
            m_contract.m_forItem.CancelContract(m_contract);
        }
    }

    public override void DoFinish()
    {
        GetAvatar().GetInMissionController().SetCurrentActionProgress(0f, false, null);
    }

    public override void DoBegin()
    {
        GetAvatar().GetInMissionController().SetCurrentActionProgress(0f, false, null);
    }

    public InteractiveItem.InteractionContract GetContract()
    {
        return m_contract;
    }
    
    private void DoWalk()
    {
        // The path is cached across frames and rebuilt toward the interaction start point nearest
        // the character's current position, within the contract's nav-mesh area.
        m_cachedWalkPath = GetAvatar().GetMovementController().GetWalkPath(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_contract.m_forItem.GetInteractionStartPosition(this.GetAvatar().transform.position).transform.position), m_contract.m_navMeshArea, m_cachedWalkPath);
        GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(m_cachedWalkPath, 0.2f, this, false);
    }

	public override InstructionBaseRunResult Run ()
	{
        if (m_contract.m_forItem == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // An invalid or already cancelled contract is still cancelled on the item before the
        // instruction ends.
        if(!m_contract.m_forItem.IsContractStillValid(m_contract) || m_contract.m_forItem.HasContractBeenCancelled(m_contract))
        {
            if(m_contract.m_forItem != null)
            {
                m_contract.m_forItem.CancelContract(m_contract);
            }
            return InstructionBaseRunResult.IsFinished;
        }

        var interactionPos = m_contract.m_forItem.GetInteractionStartPosition(this.GetAvatar().transform.position);
        var dist = Vector3.Distance(interactionPos.transform.position, this.GetAvatar().transform.position);
        var threashold = m_interactedLastFrame ? interactionPos.GetNearnessThreshold() * 1.15f : interactionPos.GetNearnessThreshold();
        if (dist > threashold)
        {
            GetAvatar().GetInMissionController().SetCurrentActionProgress(0f, false, null);
            m_interactedLastFrame = false;
            DoWalk();
        }
        else
        {
            var localDir = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldDirectionToNavMeshLocalDirection((m_contract.m_forItem.transform.position - GetAvatar().transform.position).normalized);
            GetAvatar().GetMovementController().RotateTowards(localDir);
            // The displayed progress is 1 minus the contract progress; the item decides whether it
            // is shown and which icon is used.
            GetAvatar().GetInMissionController().SetCurrentActionProgress(1f - m_contract.m_forItem.GetContractProgress(), m_contract.m_forItem.ShowContractProgress(), m_contract.m_forItem.GetContractProgressIcon());
            m_interactedLastFrame = true;
            // The started flag is not reset when the character walks away, so on returning to
            // range the contract is pumped rather than started again.
            if(!m_hasStartedInteraction)
            {
                m_hasStartedInteraction = true;
                var status = m_contract.m_forItem.StartContract(m_contract, interactionPos);
                if(status == InteractiveItem.ContractState.InteractionFinished)
                {
                    if(m_contract.m_forItem != null)
                    {
                        m_contract.m_forItem.FinishContract(m_contract, interactionPos);
                    }
                    return InstructionBaseRunResult.IsFinished;
                }
            }
            else
            {
                var status = m_contract.m_forItem.PumpContract(m_contract, interactionPos);
                if(status == InteractiveItem.ContractState.InteractionFinished)
                {
                    if(m_contract.m_forItem != null)
                    {
                        m_contract.m_forItem.FinishContract(m_contract, interactionPos);
                    }
                    return InstructionBaseRunResult.IsFinished;
                }
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
	}
}
