/*
 * Moves a character from a docked spot onto the ship's nav mesh. DoBegin warps the navigation
 * position to the end point and then places the character at the off-mesh start point. Run first
 * waits m_index seconds, then waits for the movement controller to report that the walk back to
 * the nav mesh is finished, and then restores default movement.
 */
using UnityEngine;

public class CharacterInstructioEnterFromDocked : CharacterInstructionBase
{
	private Vector3 m_navMeshLocationEnd;
	private Vector3 m_offNavMeshLocationStart;
	private Quaternion m_rotationEnd;
	private Quaternion m_rotationStart;
	/// <summary>
	/// The index doubles as a delay in seconds: with index 2, Run adds frame time until the timer
	/// reaches 2 before it checks movement at all, so characters entering with different indices
	/// start one after another.
	/// </summary>
	private int m_index;
	private float m_timer;

	public CharacterInstructioEnterFromDocked(CharacterAvatar avatar,  Vector3 navMeshLocationEnd, Vector3 offNavMeshLocationStart, Quaternion rotationEnd, Quaternion rotationStart, int index = 0) : base(avatar)
	{
		m_index = index;
		m_rotationEnd = rotationEnd;
		m_rotationStart = rotationStart;
		m_navMeshLocationEnd = navMeshLocationEnd;
		m_offNavMeshLocationStart = offNavMeshLocationStart;
	}

	/// <summary>
	/// This instruction cannot be cancelled, so in this class the only call that restores default
	/// movement is the one in Run.
	/// </summary>
	public override bool CanCancel ()
	{
		return false;
	}

	public override void DoCancel ()
	{
		
	}

	public override void DoBegin ()
	{
		// The nav-mesh end is set first and the off-mesh start second; Run then waits for the
		// controller to report that the walk between them is done.
		GetAvatar().GetMovementController().WarpToPosition(m_navMeshLocationEnd, m_rotationEnd);
		GetAvatar().GetMovementController().WarpNonNavMesh(m_offNavMeshLocationStart, m_rotationStart);
	}

	public override void DoFinish ()
	{
		
	}

	public override InstructionBaseRunResult Run ()
	{
		if(m_timer < m_index)
		{
			m_timer += Time.deltaTime;
			return InstructionBaseRunResult.IsStillRunning;
		}

		if(GetAvatar().GetMovementController().WalkTowardsNavMeshPositionIsFinished())
		{
			GetAvatar().GetMovementController().UnlockMovementToDefault();
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
