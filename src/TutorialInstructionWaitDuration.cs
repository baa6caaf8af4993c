/*
 * Tutorial step that blocks the masked features for a fixed time. When it finishes, it pops the
 * mask and clears the objective on each listed tutorial instruction.
 */
using UnityEngine;

public class TutorialInstructionWaitDuration : TutorialInstructionBase {

	[SerializeField] private float m_minTime;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private TutorialInstructionBase[] m_removeObjectives;

	private float m_waitTime;
	private int m_numZooms;
	private ShipCamera m_previousCamera;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
		// Reset on begin so each run waits the full time again.
		m_waitTime = 0f;
		
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);

		// Runs after the mask is popped; each entry must be non-null, because ClearObjective is
		// called on it.
		foreach (TutorialInstructionBase obj in m_removeObjectives) {
			obj.ClearObjective();
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		m_waitTime += Time.deltaTime;
		// Strictly greater: with m_minTime 0 it still needs one frame with a positive delta time.
		if (m_waitTime > m_minTime) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
