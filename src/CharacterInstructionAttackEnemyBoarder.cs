/*
 * Runs one crew member's fight against enemy boarders on the ship's tactical grid, re-evaluated on
 * every Run. Each Run reads the held weapons, refreshes the target, picks a grid square to stand
 * on, moves and queues melee, rifle or phase pistol attacks as sub-actions of itself. The chosen
 * square is kept between frames and replaced only when it fills up or when the target, the
 * target's square or the range mode changes. The instruction finishes only when no target remains.
 */
using UnityEngine;

public class CharacterInstructionAttackEnemyBoarder : CharacterInstructionBase
{
    /// <summary>
    /// The target, its square and the range mode from the previous frame, compared to decide
    /// whether m_thisTargetShipGridSquare must be chosen again.
    /// </summary>
    private OnBoardTarget m_previousTarget;
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_previousTargetShipGridSquare;
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_thisTargetShipGridSquare;
    private bool m_mirrorPunchAttack;
    private bool m_wasAttackingWithLongRange;
    private bool m_selfDefenseOnly;
    /// <summary>
    /// Grows while the target finder has line of sight and resets to zero whenever it does not;
    /// below 0.2 the avatar walks to the target's square instead of strafing.
    /// </summary>
    private float m_timeSinceLosBroken;

    public CharacterInstructionAttackEnemyBoarder(CharacterAvatar avatar, bool selfDefenseOnly = false) : base(avatar)
    {
        m_selfDefenseOnly = selfDefenseOnly;
        // Random.Range with int bounds excludes 2, so the first punch is mirrored half the time;
        // later punches alternate.
        m_mirrorPunchAttack = Random.Range(0, 2) == 1;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoBegin()
    {
        JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnemyBoarderEngaging, GetAvatar(), null);
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        bool holdingRifle = false;
        CarryableItem c = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
        if (c != null && c.GetItemCategory() == CarryableItem.CarryableItemCategory.ProjectileWeapon)
        {
            holdingRifle = true;
        }

        bool holdingHolsteredWeapon = false;
        // A phase pistol in the holster slot counts as a ranged weapon, but a carried rifle
        // suppresses the holster-item holding animation.
        CrewEquipmentCatalogueItem holsterItem = GetAvatar().GetCrewMemberData().GetEquipment().GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem);
        if (holsterItem != null && holsterItem.GetHolsterItemDetails() != null)
        {
            if (holsterItem.GetHolsterItemDetails().GetHolsterItemType() == CrewEquipmentHolsterItemDetails.HolsterType.PhasePistol)
            {
                holdingHolsteredWeapon = true;
            }
        }

        if (holdingHolsteredWeapon && !holdingRifle)
        {
            GetAvatar().GetAnimation().SetIsHoldingHolsterItem();
        }

        GetAvatar().GetTargetFinder().UpdateTarget();
        OnBoardTarget target = GetAvatar().GetTargetFinder().GetCurrentTarget();

        // No target ends the instruction; in self-defence mode it stops there, otherwise a
        // seek-nearest-enemy instruction is queued first.
        if (target == null)
        {
            if (!m_selfDefenseOnly)
            {
                GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionSeekNearestEnemy(GetAvatar()));
            }
            return InstructionBaseRunResult.IsFinished;
        }

        OnBoardCombatShipTacticalGrid.ShipGridSquare targetOtherShipGridSquare = target.GetCurrentGridSquare();
        if (targetOtherShipGridSquare == null)
        {
            // The target is between grid squares; wait until it stands on one again.
            return InstructionBaseRunResult.IsStillRunning;
        }
        bool requestNewThisPlace = false;

        // A new square is requested when none is held or when the held one is full for this
        // avatar's self target.
        if (m_thisTargetShipGridSquare != null)
        {
            if (JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(m_thisTargetShipGridSquare, GetAvatar().GetSelfTarget()))
            {
                requestNewThisPlace = true;
            }
        }
        else
        {
            requestNewThisPlace = true;
        }

        bool isAttackingWithLongRange = holdingRifle || holdingHolsteredWeapon;

        if (requestNewThisPlace || (target != m_previousTarget || targetOtherShipGridSquare != m_previousTargetShipGridSquare || m_wasAttackingWithLongRange != isAttackingWithLongRange))
        {
            // Melee picks a random free square next to the target, falling back to the target's
            // own square; ranged picks the free square nearest this avatar among those with line
            // of sight to the target's square.
            if (!isAttackingWithLongRange)
            {
                m_thisTargetShipGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.FindRandomFreeAdjacent(targetOtherShipGridSquare);

                if (m_thisTargetShipGridSquare == null)
                {
                    m_thisTargetShipGridSquare = targetOtherShipGridSquare; //Touch range fallback
                }
            }
            else
            {
                m_thisTargetShipGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(targetOtherShipGridSquare.m_lineOfSightToThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition());
            }
        }

        m_previousTarget = target;
        m_previousTargetShipGridSquare = targetOtherShipGridSquare;
        m_wasAttackingWithLongRange = isAttackingWithLongRange;

        // shipLocalDir points from this avatar to the target in ship space; dot is the cosine
        // between it and the avatar's forward direction, so 0.5 means within 60 degrees and 0.98
        // within about 11.5 degrees.
        Vector3 shipLocalDir = target.GetAvatar().GetPositionConverter().GetShipLocalPosition() - GetAvatar().GetPositionConverter().GetShipLocalPosition();
        float dot = Vector3.Dot(shipLocalDir.normalized, GetAvatar().GetPositionConverter().GetShipLocalFowardDirection());

        if (m_thisTargetShipGridSquare != null)
        {
            if (!GetAvatar().GetTargetFinder().HasLineOfSight())
            {
                m_timeSinceLosBroken = 0f;
            }
            else
            {
                m_timeSinceLosBroken += Time.deltaTime;
            }
            
            // Until line of sight has held for 0.2 seconds, the avatar walks to the target
            // square's centre; afterwards it strafes toward its own chosen square relative to the
            // target direction.
            if (m_timeSinceLosBroken < 0.2f)
            {
                CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(targetOtherShipGridSquare.m_shipLocalCentrePosition);
                GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.01f, this);
            }
            else
            {
                CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_thisTargetShipGridSquare.m_shipLocalCentrePosition);
                GetAvatar().GetMovementController().StrafeWalkRelativeToTarget(walkPath, 0.01f, shipLocalDir);
            }

            if (!holdingRifle && !holdingHolsteredWeapon)
            {
                // A punch needs the target within 1 unit and inside the 60 degree cone; each
                // queued punch flips the mirror flag for the next one.
                if (shipLocalDir.magnitude < 1f && dot > 0.5f)
                {
                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoMeleeAttack(GetAvatar(), null, m_mirrorPunchAttack), this);
                    m_mirrorPunchAttack = !m_mirrorPunchAttack;
                }
            }

            // If the avatar's own square is flagged m_notGoodToFireFrom, firing is blocked even
            // with line of sight and aim; standing off the grid does not block it.
            bool notEvenGoodToFireFromSelf = GetAvatar().GetSelfTarget().GetCurrentGridSquare() != null && GetAvatar().GetSelfTarget().GetCurrentGridSquare().m_notGoodToFireFrom;

            if (holdingRifle)
            {
                if (GetAvatar().GetTargetFinder().HasLineOfSight() && dot > 0.98f && !notEvenGoodToFireFromSelf)
                {
                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoRifleAttack(GetAvatar(), null), this);
                }
            }
            else if (holdingHolsteredWeapon)
            {
                if (GetAvatar().GetTargetFinder().HasLineOfSight() && dot > 0.98f && !notEvenGoodToFireFromSelf)
                {
                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoPhasePistolAttack(GetAvatar(), null), this);
                }
            }
        }
        else
        {
            // When no square could be chosen, one is picked from the target square's good-cover
            // positions, nearest to this avatar, and used from the next Run.
            m_thisTargetShipGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(targetOtherShipGridSquare.m_goodCoverFromThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition());
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
