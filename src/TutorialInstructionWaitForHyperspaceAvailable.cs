/*
 * Tutorial step that keeps the masked features blocked and polls the ship's motion controller each
 * Run, finishing on the first call where a hyperspace charge could be started.
 */
using UnityEngine;

public class TutorialInstructionWaitForHyperspaceAvailable : TutorialInstructionBase {

	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	public override void	DoBegin() {
		
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
	}

	public override InstructionBaseRunResult Run() {

		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().CanStartHyperspaceCharge()) 
			return InstructionBaseRunResult.IsFinished;
		
		return InstructionBaseRunResult.IsStillRunning;
	}	
}
