/*
 * Tutorial step that blocks the masked features until the ObjectiveManager reports every objective
 * done apart from the return to base.
 */
using UnityEngine;

public class TutorialInstructionWaitForReturnJourney : TutorialInstructionBase {

	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
	
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		// Polled each Run, so the step finishes on the first call where that check holds.
		if (JalreFen.Singleton<ObjectiveManager>.Instance.IsCompleteExcludingReturnToBase()) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
