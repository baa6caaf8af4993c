/*
 * Tutorial step that finishes once a given mission objective reaches a chosen state. It does no
 * setup and no cleanup.
 */
using UnityEngine;

public class TutorialInstructionWaitForObjective : TutorialInstructionBase {

	[SerializeField] private MissionObjectiveBase m_objective;
	[SerializeField] private ObjectiveManager.MissionObjectiveState m_waitForState;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		// An exact match to m_waitForState is needed; m_objective must be assigned, because it is
		// read on every Run.
		if (m_objective.GetCurrentObjectiveState() == m_waitForState) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
