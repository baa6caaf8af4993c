/*
 * Drives a character carrying a fire extinguisher to put out fires, including ship fires and crew
 * members who are on fire. Each Run stops if the carried item is not an extinguisher. It retargets
 * when the target is gone, no longer burning, or in a room being purged. It then walks closer,
 * turns to face the target, or sprays. Once spraying starts, it continues for at least
 * m_minimumSprayTime seconds. In non-reactive mode, after some spraying, a distant fire or no fire
 * can lead to a queued repair of a destroyed power conduit. Reactive mode keeps a target only
 * while the character has touched fire within the last 0.2 seconds.
 */
using UnityEngine;

public class CharacterInstructionExtinguishFire : CharacterInstructionBase
{
    /// <summary>
    /// While m_isSpraying is set and less than this many seconds have been sprayed, isAimedAt is
    /// forced true, so spraying continues even when the character is walking or turning that frame.
    /// </summary>
    float m_minimumSprayTime = 1f;

    private IFire m_target;
    private float m_currentSprayTime;
    private bool m_isSpraying;
    /// <summary>
    /// Set on the first spraying frame and not reset in this class; it gates the power-conduit
    /// detour in GetTarget.
    /// </summary>
    private bool m_hasExtinguishedThisTime;
    private bool m_reactive;

    /// <summary>
    /// Leaves the target null, so the first Run searches for one.
    /// </summary>
    public CharacterInstructionExtinguishFire(CharacterAvatar avatar, bool reactive) : base(avatar)
    {
        m_reactive = reactive;
    }

    public CharacterInstructionExtinguishFire(CharacterAvatar avatar, IFire initialTarget) : base(avatar)
    {
        m_target = initialTarget;
        m_reactive = false;
    }

	public override bool CanCancel ()
    {
        return true;
    }

    /// <summary>
    /// Finish and cancel both switch the extinguisher off, so it does not keep firing after the
    /// instruction ends.
    /// </summary>
    public override void DoFinish ()
    {
        var item = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
        if(item != null)
        {
            item.GetComponent<FireExtinguisher>().SetFiring(false);
        }
        base.DoFinish();
    }

    public override void DoCancel ()
    {
        var item = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
        if(item != null)
        {
            item.GetComponent<FireExtinguisher>().SetFiring(false);
        }
        base.DoCancel();
    }

    /// <summary>
    /// A target counts as valid only when its nav-mesh position maps to a grid square with a
    /// related room and that room is not being purged; a target whose square has no room returns
    /// false and is replaced.
    /// </summary>
    public bool IsTargetStillValid()
    {
        if(m_target != null)
        {
            var localPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_target.transform.position);
            var area = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(localPos).m_relatedRoom;
            if(area != null)
            {
                return !JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem().IsPurgingRoom(area, false);
            }
        }
        return false;
    }

    public override InstructionBaseRunResult Run ()
    {
        var carriedItem = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
        if(carriedItem == null || carriedItem.GetItemCategory() != CarryableItem.CarryableItemCategory.FireExtinguisher)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        var extinguisher = carriedItem.GetComponent<FireExtinguisher>();
        bool isAimedAt = false;
        bool shouldRetarget = false;
        if (m_target == null || !m_target.IsOnFire() || !this.IsTargetStillValid())
        {
            m_target = null;
            shouldRetarget = GetTarget();
        }
        if (m_isSpraying && m_currentSprayTime < m_minimumSprayTime)
        {
            isAimedAt = true;
        }
        if (m_target != null)
        {
            // The direction is converted to ship-local space and flattened, so height differences
            // do not count. The target is in range when the horizontal distance is at most 65% of
            // the extinguisher range; for example, a range of 4 allows 2.6.
            var targetDirection = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldDirectionToNavMeshLocalDirection((m_target.transform.position - GetAvatar().transform.position));
            targetDirection.y = 0f;
            var withinRange = targetDirection.magnitude <= extinguisher.GetRange() * 0.65f;
            var firePos = GetAvatar().GetPositionConverter().GetShipLocalPosition();
            // The ray starts 0.425 × 3 = 1.275 units above the character's ship-local position and
            // is converted back to world space.
            firePos.y += 0.425f * 3f;
            firePos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshPointToWorld(firePos);
            var rayDiff = m_target.transform.position - firePos;
            // The ray is shortened by 0.5 units, so colliders in the last half unit before the
            // target do not count as blocking.
            rayDiff = rayDiff - rayDiff.normalized * 0.5f;
            var blocked = Physics.Raycast(new Ray(firePos, rayDiff.normalized), rayDiff.magnitude, LayerMask.GetMask("ShipInternalColliders"));
            if(!withinRange || blocked)
            {
                var walkPath = GetAvatar().GetMovementController().GetWalkPath(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_target.transform.position), null);
                GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false);
            }
            else
            {
                var fwd = GetAvatar().GetPositionConverter().GetShipLocalFowardDirection();
                fwd.y = 0f;
                // A dot product below 0.95 means the character is more than about 18 degrees off
                // target horizontally, so it keeps turning instead of spraying.
                if(Vector3.Dot(fwd.normalized, targetDirection.normalized) < 0.95f)
                {
                    GetAvatar().GetMovementController().RotateTowards(targetDirection);
                }
                else
                {
                    isAimedAt = true;
                }
            }
        }
    
        // shouldRetarget is true only when GetTarget queued a conduit repair sub-action; spraying
        // is suppressed on that frame.
        if(shouldRetarget)
        {
            isAimedAt = false;
        }

        if(isAimedAt)
        {
            m_isSpraying = true;
            var shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
            // With gravity off, each spraying frame pushes the character backwards along its
            // ship-local forward by the extinguisher's kick strength.
            if(!shipSystems.GetGravityGenerator().WasGravityOnLastFrame())
            {
                GetAvatar().GetMovementController().AddMotionVelocityGravity(-GetAvatar().GetPositionConverter().GetShipLocalFowardDirection() * extinguisher.GetKickStrength());
            }
            GetAvatar().GetAnimation().SetIsUsingFireExtinguisher();
            extinguisher.SetFiring(true);
            m_currentSprayTime += Time.deltaTime;
            m_hasExtinguishedThisTime = true;
        }
        else if(m_target != null)
        {
            // Not aimed but still targeting: the spray timer resets, so the minimum-spray hold
            // starts over the next time spraying begins.
            m_currentSprayTime = 0f;
            m_isSpraying = false;
            extinguisher.SetFiring(false);
        }
        else if(m_target == null)
        {
            extinguisher.SetFiring(false);
            JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FireAllExtinguished, GetAvatar());
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }

    /// <summary>
    /// Takes the nearest fire from the fire manager, then replaces it with any burning crew member
    /// who is closer in a straight line. It returns true only when a conduit repair sub-action has
    /// been queued.
    /// </summary>
    private bool GetTarget()
    {
        float nearestFire = float.MaxValue;
        m_target = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetFireNearest(GetAvatar(), true);
        if(m_target != null)
        {
            nearestFire = Vector3.Distance(this.m_target.transform.position, this.GetAvatar().transform.position);
        }

        var allCrew = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
        foreach(var crew in allCrew)
        {
            if(crew.GetFireController().IsOnFire() == true)
            {
                var dist = Vector3.Distance(this.GetAvatar().transform.position, crew.transform.position);
                if(m_target == null || dist < nearestFire)
                {
                    m_target = crew.GetFireController();
                    nearestFire = dist;
                }
            }
        }

        if(m_reactive)
        {
            // Reactive mode drops any target found unless the character touched fire within the
            // last 0.2 seconds, which makes Run finish.
            if(GetAvatar().GetFireController().GetTimeSinceLastTouchedFire() > 0.2f)
            {
                m_target = null;
            }
        }
        else
        {
            if(m_hasExtinguishedThisTime)
            {
                // After spraying, if the nearest fire is more than 8 units away or there is none,
                // a destroyed conduit with no repair contract wins if it is closer than that fire.
                // With no fire, nearestFire is float.MaxValue, so any such conduit qualifies.
                if(nearestFire > 8f || m_target == null)
                {
                    //Go for power conduit
                    var dist = nearestFire;
                    PowerConduitInteractive nearestPowerConduit = null;
                    var conduits = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllPowerConduits();
                    foreach (var conduit in conduits)
                    {
                        if(conduit.IsDestroyed() && conduit.GetRepairable().GetNumCurrentContracts() == 0)
                        {
                            var d = Vector3.Distance(conduit.transform.position, GetAvatar().transform.position);
                            if(d < dist)
                            {
                                dist = d;
                                nearestPowerConduit = conduit;
                            }
                        }
                    }
                    if(nearestPowerConduit != null)
                    {
                        var opt = nearestPowerConduit.GetRepairable().GetInteraction(GetAvatar());
                        if(opt != null)
                        {
                            var item = GetAvatar().GetInMissionController().GetCurrentCarriedItem();
                            if(item != null)
                            {
                                // The spray is switched off before control passes to the repair
                                // sub-action.
                                item.GetComponent<FireExtinguisher>().SetFiring(false);
                            }

                            var c = nearestPowerConduit.GetRepairable().CreateContract(GetAvatar(),  opt);
                            var action = new CharacterInstructionInteractWithItem(GetAvatar(), c);
                            GetAvatar().GetInstructionRunner().QueueSubAction(action, this);
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }

}
