/*
 * Tutorial step that runs top-bar prompts and waits until the navigation system's tagged option is
 * a HyperspaceWaypoint. The feature-block mask pushed in DoBegin is popped in DoFinish before the
 * prompt requests are cleared, so while the step is live those features stay blocked. Run is a
 * pure poll with no state of its own.
 */
using UnityEngine;
using System;

public class TutorialInstructionTagWaypointLight : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_prompts;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

	private bool m_wasTagging;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

		for (int i = 0; i < m_prompts.Length; ++i) {
			// Timing values are staggered by index: with two prompts the first values are 0 and
			// 10, the next is 10 for both, and the last is 10 for both.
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

		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != null) {
			// Tagging anything other than a waypoint does not finish the step; the check repeats
			// on every Run.
			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() is HyperspaceWaypoint) {
				return InstructionBaseRunResult.IsFinished;
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
