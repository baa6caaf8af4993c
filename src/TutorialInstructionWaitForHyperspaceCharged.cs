/*
 * Tutorial step that keeps the masked features blocked until the motion controller's hyperspace
 * state reads Charged, then finishes; the mask pushed in DoBegin is popped in DoFinish.
 */
using UnityEngine;

public class TutorialInstructionWaitForHyperspaceCharged : TutorialInstructionBase {

	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	public override void	DoBegin() {
		
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
	}

	public override InstructionBaseRunResult Run() {

		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged) 
			return InstructionBaseRunResult.IsFinished;
		
		return InstructionBaseRunResult.IsStillRunning;
	}	
}
