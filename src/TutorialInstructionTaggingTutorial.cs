/*
 * Tutorial step that teaches tagging. It shows one pair of mouse and controller prompt sets
 * outside tagging mode and another inside it, and finishes once any navigation option is tagged.
 * DoBegin registers the normal prompts, pushes the feature-block mask and, if m_doObjective is
 * set, adds a simple objective. DoFinish completes that objective, pops the mask and clears the
 * prompts. Run watches ContextControl's tagging mode and rebuilds the prompts on each change.
 */
using UnityEngine;
using System;

public class TutorialInstructionTaggingTutorial : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_promptNamedTextsMouse;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsController;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsMouseTag;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsControllerTag;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private bool m_doObjective;

	private bool m_wasTagging;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {

		// Reset so the first Run compares against "not tagging"; if the player is already tagging
		// then, the tag prompts replace the normal ones straight away.
		m_wasTagging = false;

		for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i) {
			// The controller array is indexed alongside the mouse array, so it must be at least as
			// long.
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouse.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouse.Length - 1) * 10f);
			RegisterRequest(req);
		}

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

		if (m_doObjective) {
			RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_tag_waypoint").GetProcessed());
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		// Guarded by the same flag as the registration in DoBegin, so an objective is completed
		// only if one was added.
		if (m_doObjective) {
			CompleteSimpleObjective();
		}
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
		ClearAllRequests();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	private void SwitchToTaggingMode() {

		ClearAllRequests();

		for (int i = 0; i < m_promptNamedTextsMouseTag.Length; ++i) {
			// Tag-mode prompts use the same 10-unit stagger; their controller array must match the
			// mouse-tag array in length or exceed it.
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouseTag[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsControllerTag[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouseTag.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouseTag.Length - 1) * 10f);
			RegisterRequest(req);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	private void SwitchToNotTaggingMode() {
		
		// Cleared first so only one prompt set is queued at a time.
		ClearAllRequests();

		for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i) {
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouse.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouse.Length - 1) * 10f);
			RegisterRequest(req);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		bool tag = JalreFen.Singleton<ContextControl>.Instance.IsInTaggingMode();
		// Prompt swaps happen only on a change of mode, so the queue is not rebuilt every frame.
		if (m_wasTagging != tag) {
			if (tag) {
				// We've begun to tag.
				SwitchToTaggingMode();
			}
			else {
				// We've stopped tagging.
				SwitchToNotTaggingMode();
			}

			m_wasTagging = tag;
		}

		// Unlike the waypoint-only steps, any tagged option of any type finishes this one.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != null) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
