/*
 * Links an inner and an outer nav mesh area through an airlock. It tells a traversing character
 * which side it will reach and where to stand, triggers the door animator to cycle, and tracks
 * whether the airlock is in use. As an interaction, its contract keeps running between StartUse
 * and EndUse. On finishing it hands the character to its mission controller to traverse this
 * airlock.
 */
using UnityEngine;

public class ShipTraversableAirlock : InteractiveItem
{
    [SerializeField]
    NavMeshArea m_navMeshAreaInternal;

    [SerializeField]
    NavMeshArea m_navMeshAreaExternal;

    [SerializeField]
    Transform m_internalPosition;

    [SerializeField]
    Transform m_externalPosition;

    [SerializeField]
    Animator m_airlockDoorAnimator;

    [SerializeField]
    string m_enterAirlockAnimName = "EnterShipAirlockL";

    [SerializeField]
    string m_exitAirlockAnimName = "ExitShipAirlockL";

    bool m_inUse = false;
    float m_finishedUseCountdown = 0f;

    InteractionOption m_interaction = new InteractionOption(false);

    public void CycleFromInside()
    {
        m_airlockDoorAnimator.SetTrigger("Cycle_FromInside");
    }

    public void CycleFromOutside()
    {
        m_airlockDoorAnimator.SetTrigger("Cycle_FromOutside");
    }

    /// <summary>
    /// Any area other than the external one counts as inside, so it leads out; only the external
    /// area leads in, with the inner position returned as the spot to move to.
    /// </summary>
    public NavMeshArea GetNavMeshArea(NavMeshArea fromArea, out Transform traversePosition)
    {
        if (fromArea == m_navMeshAreaExternal)
        {
            traversePosition = m_internalPosition;
            return m_navMeshAreaInternal;
        }
        else
        {
            traversePosition = m_externalPosition;
            return m_navMeshAreaExternal;
        }
    }

    /// <summary>
    /// Returns the standing position on the same side as fromArea, unlike GetNavMeshArea, which
    /// returns the far side.
    /// </summary>
    public Transform GetEntryPosition(NavMeshArea fromArea)
    {
        if (fromArea == m_navMeshAreaExternal)
        {
            return m_externalPosition;
        }
        else
        {
            return m_internalPosition;
        }
    }

    public string GetEnterAirlockAnim()
    {
        return m_enterAirlockAnimName;
    }

    public string GetExitAirlockAnim()
    {
        return m_exitAirlockAnimName;
    }

    public void StartUse()
    {
        m_inUse = true;
    }

    /// <summary>
    /// Stays true for 0.25 seconds after EndUse, so a new user cannot start at once.
    /// </summary>
    public bool InUse()
    {
        return m_inUse || m_finishedUseCountdown > 0f;
    }

    public void EndUse()
    {
        m_inUse = false;
        m_finishedUseCountdown = 0.25f;
    }

    /// <summary>
    /// Counts down only while non-negative, so the value settles slightly below zero and InUse then
    /// depends on m_inUse alone.
    /// </summary>
    private void Update()
    {
        if (m_finishedUseCountdown >= 0f)
        {
            m_finishedUseCountdown -= Time.deltaTime;
        }
    }

    public Transform GetExternalTransform()
    {
        return m_externalPosition;
    }

    public NavMeshArea GetExternalNavMeshArea()
    {
        return m_navMeshAreaExternal;
    }

    public NavMeshArea GetInternalNavMeshArea()
    {
        return m_navMeshAreaInternal;
    }

    public Transform GetInternalTransform()
    {
        return m_internalPosition;
    }

    public override InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        return m_interaction;
    }

    public override void StartContractInternal(InteractionContract ic, InteractionPosition ip)
    {
    }
    public override void FinishContractInternal(InteractionContract ic, InteractionPosition ip)
    {
        ic.m_forCharacter.GetInMissionController().TraverseAirlock(this, null);
    }

    /// <summary>
    /// Keeps the contract running until EndUse clears m_inUse; the short countdown does not hold
    /// it.
    /// </summary>
    public override ContractState PumpContract(InteractionContract ic, InteractionPosition ip)
    {
        if (m_inUse)
        {
            return ContractState.InteractionStillRunning;
        }
        return ContractState.InteractionFinished;
    }

    public override bool IsContractStillValid(InteractionContract ic)
    {
        return true;
    }

    public override void CancelContract(InteractionContract ic)
    {
    }
}
