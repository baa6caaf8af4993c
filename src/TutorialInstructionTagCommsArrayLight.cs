/*
 * Tutorial step that shows a timed run of top-bar prompts and finishes once the ship's navigation
 * system has a TractorBeamDepositTaggableItem tagged. DoBegin registers the prompts and pushes the
 * feature-block mask, and DoFinish pops that same mask and clears the requests, so the two must
 * stay paired. Run only polls the tagged option each time it is called.
 */
using UnityEngine;
using System;

public class TutorialInstructionTagCommsArrayLight : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_prompts;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	private bool m_wasTagging;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

		for (int i = 0; i < m_prompts.Length; ++i) {
			// Prompt i gets i*10 as its first timing value, so three prompts get 0, 10 and 20; the
			// next value is 10, or 0 when there is a single prompt; the last is (count-1)*10,
			// which is 20 for all three.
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

		// A null tagged option or one of any other type keeps the step running.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != null) {
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() is TractorBeamDepositTaggableItem) {
				return InstructionBaseRunResult.IsFinished;
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
