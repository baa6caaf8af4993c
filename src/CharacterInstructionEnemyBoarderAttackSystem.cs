/*
 * An on-board combat instruction that sends an enemy boarder to attack systems on the player's
 * ship. Each Run call picks a target if none is held, finds a free grid square near it and strafes
 * there while facing the target. It queues an attack with the boarder controller each time the
 * movement call reports success. The instruction ends when the attack limit is reached or the
 * target is gone or no longer targetable.
 */
using UnityEngine;

public class CharacterInstructionEnemyBoarderAttackSystem : CharacterInstructionBase
{
    private OnBoardSystemTarget m_currentTarget;

    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_targetsGridSquare;

    /// <summary>
    /// Attack limit; 0 means no limit, because Run checks the count only when this is non-zero.
    /// </summary>
    private int m_maxAttacks;

	/// <summary>
	/// Attacks queued so far; it goes up once for each successful movement step.
	/// </summary>
	private int m_currentAttacks;

    public CharacterInstructionEnemyBoarderAttackSystem(CharacterAvatar ca, int numAttacks, OnBoardSystemTarget initialTarget = null) : base(ca)
    {
        m_maxAttacks = numAttacks;
        m_currentTarget = initialTarget;
    }

    public override bool CanCancel()
    {
        return true;
    }

    /// <summary>
    /// Each search flips two coins, so there are four modes. Half the time only conduits are
    /// considered. Half the time the real distance is replaced with a random score from 0 to 100.
    /// The lowest-scoring targetable candidate wins, and the result is null when nothing qualifies.
    /// </summary>
    private OnBoardSystemTarget GetNearestSystemTarget()
    {
        float storedDistance = 0;
        OnBoardSystemTarget target = null;
        bool isHome = Random.Range(0, 2) == 1;
        bool crazy = Random.Range(0, 2) == 1;

        // Loop through candidates and work out closest
        foreach (OnBoardSystemTarget sysTarget in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetPlayerShipSystemTarget())
        {
            if (isHome && !sysTarget.IsConduit())
            {
                continue;
            }

            if (!sysTarget.IsTargetable())
            {
                continue;
            }

            float distanceFromMe = crazy ? Random.Range(0f, 100f) : Vector3.Distance(sysTarget.transform.position, GetAvatar().transform.position);

            // if it is a suitable candidate then set it as our target
            if (target == null || (distanceFromMe < storedDistance))
            {
                target = sysTarget;
                storedDistance = distanceFromMe;
            }
        }

        return target;
    }

    /// <summary>
    /// Converts the target's world position into ship nav-mesh space and finds its grid square.
    /// From that square's line-of-sight list it asks for the free square nearest the boarder that
    /// matches the target's room.
    /// </summary>
    private OnBoardCombatShipTacticalGrid.ShipGridSquare GetGridSquare()
    {
        Vector3 shipCoordPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_currentTarget.transform.position);
        OnBoardCombatShipTacticalGrid.ShipGridSquare backupSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(shipCoordPosition);

        return JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearestMatchRoom(backupSquare.m_lineOfSightToThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition(), m_currentTarget.GetRoom());
    }

    public override InstructionBaseRunResult Run()
    {
        // A target passed to the constructor skips the search; otherwise the search runs again on
        // each call while the target stays null.
        if (m_currentTarget == null)
        {
            m_currentTarget = GetNearestSystemTarget();
        }

        if (m_maxAttacks != 0)
        {
            if (m_currentAttacks >= m_maxAttacks)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }

        // A target that stops being targetable ends the instruction; no new target is searched
        // for.
        if (m_currentTarget == null || !m_currentTarget.IsTargetable())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // If we don't have an attack position or this one is full make another
        if (m_targetsGridSquare == null || JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(m_targetsGridSquare, GetAvatar().GetSelfTarget()))
        {
            m_targetsGridSquare = GetGridSquare();
        }

        // No free square was found, so this call keeps the instruction running without moving and
        // tries again next Run.
        if (m_targetsGridSquare != null)
        {
            // Work out the closest position to the square
            CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_targetsGridSquare.m_shipLocalCentrePosition, m_currentTarget.GetNavMeshArea(), null);

            // Work out the position we need to face
            Vector3 toTarget = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_currentTarget.transform.position) - GetAvatar().GetPositionConverter().GetShipLocalPosition();
            
            // Walk towards the point we need to get to
            if (GetAvatar().GetMovementController().StrafeWalkRelativeToTarget(walkPath, 0.2f, toTarget, false))
            {
                // One attack is counted and queued for each Run call in which the strafe reports
                // arrival, so a boarder that stays in place can queue on consecutive calls until
                // the limit is reached.
                m_currentAttacks++;
                GetAvatar().GetEnemyBoarderController().QueueAttack(this);
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
