/*
 * Walks the character at half speed to a nav-mesh point within a given area, and restores full
 * speed on finish or cancel. Soft avoidance is used when the avatar has a soft avoider, which is
 * decided once at construction.
 */
using UnityEngine;

public class CharacterInstructionIdleWalkToLocation : CharacterInstructionBase
{
	private Vector3 m_navMeshLocation;
	private NavMeshArea m_targetNavMeshArea;
    private CharacterMovementController.WalkPath m_cachedWalkPath;
    private bool m_doSoftAvoid;

    public CharacterInstructionIdleWalkToLocation(CharacterAvatar avatar, Vector3 navMeshLocation, NavMeshArea targetNavMeshArea) : base(avatar)
	{
        // Checked only once, so a soft avoider added or removed later does not change which walk
        // call Run uses.
        m_doSoftAvoid = GetAvatar().GetSoftAvoider() != null;
        m_navMeshLocation = navMeshLocation;
		m_targetNavMeshArea = targetNavMeshArea;
	}

	public override bool CanCancel ()
	{
		return true;
	}

	public override void DoCancel ()
	{
		GetAvatar().GetMovementController().SetSpeedMultiplier(1f, false);
	}

	public override void DoBegin ()
	{
		GetAvatar().GetMovementController().SetSpeedMultiplier(0.5f, false);
	}

	public override void DoFinish ()
	{
		GetAvatar().GetMovementController().SetSpeedMultiplier(1f, false);
	}

    public override InstructionBaseRunResult Run ()
	{
        // The previous path is passed back in each frame, so the movement controller can reuse it
        // instead of rebuilding it.
        m_cachedWalkPath = GetAvatar().GetMovementController().GetWalkPath(m_navMeshLocation, m_targetNavMeshArea, m_cachedWalkPath);
        if (m_doSoftAvoid)
        {
            // Both walk variants use a 0.2 threshold and pass true as the fourth argument.
            if (GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinishedDoSoftAvoid(m_cachedWalkPath, 0.2f, this, true, GetAvatar().GetSoftAvoider()))
            {
                return InstructionBaseRunResult.IsFinished;
            }
            return InstructionBaseRunResult.IsStillRunning;
        }
        else
        {
            if (GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(m_cachedWalkPath, 0.2f, this, true))
            {
                return InstructionBaseRunResult.IsFinished;
            }
            return InstructionBaseRunResult.IsStillRunning;
        }
    }
}
