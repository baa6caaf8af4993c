/*
 * Tutorial step that shows timed prompts and waits for the tractor beam to line up. With
 * m_waitForDropOffAlign set, it finishes when the beam can eject or deposit and will deposit;
 * otherwise it finishes when the beam can grab. DoBegin pushes the feature-block mask and DoFinish
 * pops it.
 */
using UnityEngine;
using System;

public class TutorialInstructionWaitForTractorBeamAlignment : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_prompts;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private bool m_waitForDropOffAlign;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

		for (int i = 0; i < m_prompts.Length; ++i) {
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_prompts[i]).GetProcessed(), null, null, ((float)i) * 10f, (m_prompts.Length == 1) ? 0f : 10f , (float)(m_prompts.Length - 1) * 10f);
			RegisterRequest(req);
		}

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
		ClearAllRequests();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		// The flag picks one test for the whole step, and the other test is ignored; in drop-off
		// mode both CanEjectOrDeposit and WillDeposit must hold on the same Run.
		if (m_waitForDropOffAlign) {
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().CanEjectOrDeposit() && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().WillDeposit()) {
				return InstructionBaseRunResult.IsFinished;
			}
		}
		else {
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().CanGrab()) {
				return InstructionBaseRunResult.IsFinished;
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
