/*
 * Tutorial step that asks the player to tag every enemy present when it begins. It shows one
 * prompt set outside tagging mode and another inside it, and swaps between them whenever
 * ContextControl's tagging mode changes. It also feeds a count objective from the set of enemy
 * instance ids seen tagged. DoBegin fixes the target count and pushes the feature-block mask, Run
 * does the prompt swaps and counting, and DoFinish pops the mask and clears the prompts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialInstructionTaggingEnemies : TutorialInstructionBase {

	[SerializeField] [NamedText] private String[] m_promptNamedTextsMouse;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsController;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsMouseTag;
	[SerializeField] [NamedText] private String[] m_promptNamedTextsControllerTag;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private bool m_doObjective = true;

	private bool m_enemiesDidAppear;
	private bool m_wasTagging;
	private MissionObjectiveTutorial m_tagObjective;
	private int m_numToStart;

	/// <summary>
	/// Holds instance ids, so an enemy counts once however many frames it stays tagged, and still
	/// counts after it leaves the enemy list.
	/// </summary>
	private HashSet<int> m_taggedInstanceIds = new HashSet<int>();

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
		
		// The goal is the enemy count at begin; enemies that spawn later raise the tag count but
		// not this target.
		m_numToStart = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count;
		// The objective is always built, because Run sets its value every frame; m_doObjective
		// only decides whether it is registered.
		m_tagObjective = new MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount, m_numToStart, JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_tag_enemies").GetProcessed());
		if (m_doObjective) {
			RegisterObjective(m_tagObjective);
		}

		for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i) {
			// The controller array is read with the same index, so it needs at least as many
			// entries as the mouse array.
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouse.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouse.Length - 1) * 10f);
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

	private void SwitchToTaggingMode() {

		ClearAllRequests();

		for (int i = 0; i < m_promptNamedTextsMouseTag.Length; ++i) {
			// Same stagger as DoBegin, using the tag-mode arrays; the controller-tag array needs
			// at least as many entries as the mouse-tag one.
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouseTag[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsControllerTag[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouseTag.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouseTag.Length - 1) * 10f);
			RegisterRequest(req);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	private void SwitchToNotTaggingMode() {
		
		// Clearing first keeps the tag-mode prompts from staying queued next to the normal ones.
		ClearAllRequests();

		for (int i = 0; i < m_promptNamedTextsMouse.Length; ++i) {
			TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, ((float)i) * 10f, (m_promptNamedTextsMouse.Length == 1) ? 0f : 10f , (float)(m_promptNamedTextsMouse.Length - 1) * 10f);
			RegisterRequest(req);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		bool tag = JalreFen.Singleton<ContextControl>.Instance.IsInTaggingMode();
		// Prompts are rebuilt only when the mode changes, not on every frame.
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

		// When have we tagged all of them?
		List<TargetIdentifier> enemies = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);

		// Let's see if we've tagged any (only tag each enemy once)
		foreach (TargetIdentifier enemy in enemies) {
			if (enemy.IsTagged()) {
				// Enemies tagged in earlier frames stay in the set even once they are untagged.
				m_taggedInstanceIds.Add(enemy.GetInstanceID());
			}
		}

		// If we just tagged them see that on the objective.
		m_tagObjective.SetValue(m_taggedInstanceIds.Count);

		// Latched so the finish check cannot pass before any enemy has been listed.
		if (enemies.Count > 0) {
			m_enemiesDidAppear = true;
		}

		// With 3 enemies at begin, the step finishes when 3 distinct ids have been seen tagged.
		// With 0 at begin, 0 >= 0 holds at once, so the step finishes on the first Run that lists
		// any enemy. The objective is then filled to its maximum.
		if (m_taggedInstanceIds.Count >= m_numToStart && m_enemiesDidAppear) {
			m_tagObjective.SetValue(m_tagObjective.GetProgressMaxValue());
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
