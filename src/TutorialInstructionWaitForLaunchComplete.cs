/*
 * Tutorial step that keeps the masked features blocked until the ship's motion controller reports
 * NormalFlight. Any other state keeps it running.
 */
using UnityEngine;

public class TutorialInstructionWaitForLaunchComplete : TutorialInstructionBase {

	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
	
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {
	
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
		// Clears any top-bar requests held by this instruction, although DoBegin here registers
		// none.
		ClearAllRequests();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		// Polled every Run, so the step ends on the first call that sees NormalFlight.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
