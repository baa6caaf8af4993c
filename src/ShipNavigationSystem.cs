/*
 * Steers the ship by feeding navigation instructions into an InstructionRunner and records where
 * it is landed. PilotUsingInstructions is the update entry point. Obstacle avoidance takes
 * priority. When the runner is idle during normal flight or stealth, it queues a fresh sector-idle
 * instruction in the current idle mode and then updates. SetIdleMode pushes a mode change into the
 * most recently created idle instruction.
 */
using JalreFen;
using UnityEngine;

public class ShipNavigationSystem : MonoBehaviour
{
	public enum CurrentIdleMode
	{
		Standard,
		Aggressive,
		Defensive
	}

	[SerializeField]
	private InstructionRunner m_instructionRunner;

	[SerializeField]
	private ShipSystems m_shipSystems;

	private LandableStation m_currentlyLandedAt;

	private bool m_hasEverTakenOff;

	private CurrentIdleMode m_currentIdleMode;

	private NavigationInstructionSectorIdle m_currentSectorIdleInstruction;

	public bool HasEverTakenOff()
	{
		return m_hasEverTakenOff;
	}

	/// <summary>
	/// Passing null marks the ship as having taken off at least once; nothing here ever resets that
	/// flag.
	/// </summary>
	public void SetLandedAt(LandableStation ls)
	{
		m_currentlyLandedAt = ls;
		if (ls == null)
		{
			m_hasEverTakenOff = true;
		}
	}

	public LandableStation GetLandedAt()
	{
		return m_currentlyLandedAt;
	}

	public CurrentIdleMode GetIdleMode()
	{
		return m_currentIdleMode;
	}

	public NavigationObject GetCurrentlyTaggedNavigationOption()
	{
		// The cast requires the runner's final instruction to be a navigation instruction or null.
		NavigationInstructionBase finalInstruction = (NavigationInstructionBase)m_instructionRunner.GetFinalInstruction();
		if (finalInstruction != null)
		{
			return finalInstruction.GetNavigationObject();
		}
		return null;
	}

	public bool IsIdle()
	{
		return m_instructionRunner.IsIdle();
	}

	public void SetNavigationObject(NavigationObject navItem)
	{
		navItem.StartNavigateUsing(m_shipSystems);
	}

	public void ClearAll()
	{
		m_instructionRunner.CancelAll();
	}

	public void SetIdleMode(CurrentIdleMode idleMode)
	{
		if (m_currentIdleMode != idleMode)
		{
			m_currentIdleMode = idleMode;
			if (m_currentSectorIdleInstruction != null)
			{
				m_currentSectorIdleInstruction.SetIdleMode(m_currentIdleMode);
			}
		}
	}

	public void AddInstruction(NavigationInstructionBase nib, bool interrupt)
	{
		m_instructionRunner.QueueAction(nib, interrupt);
	}

	public void PilotUsingInstructions()
	{
		// When avoidance acts, the runner is not updated at all for this call.
		if (m_shipSystems.GetMotionController().DoAvoidIfNecessary())
		{
			return;
		}
		if (m_instructionRunner.IsIdle())
		{
			if (m_shipSystems.GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight || m_shipSystems.GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.Stealth)
			{
				m_currentSectorIdleInstruction = new NavigationInstructionSectorIdle(m_shipSystems, m_currentIdleMode);
				m_instructionRunner.QueueAction(m_currentSectorIdleInstruction, cancelOthers: true);
			}
			m_instructionRunner.DoUpdate();
		}
		else
		{
			m_instructionRunner.DoUpdate();
		}
	}
}
