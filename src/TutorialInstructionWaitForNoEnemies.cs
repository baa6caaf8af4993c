/*
 * Tutorial step that waits until at least m_minTime has passed and the enemy team list is empty.
 * It pushes the feature-block mask for the duration and, if m_doObjective is set, shows a simple
 * objective. DoFinish completes that objective.
 */
using UnityEngine;

public class TutorialInstructionWaitForNoEnemies : TutorialInstructionBase {

	[SerializeField] private float m_minTime;
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private bool m_doObjective = true;

	private float m_waitTime;
	private int m_numZooms;
	private ShipCamera m_previousCamera;

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void	DoBegin() {
		// Reset so the minimum time counts from this begin.
		m_waitTime = 0f;
		
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

		if (m_doObjective) {
			RegisterSimpleObjective(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_destroy_enemies").GetProcessed());
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override void DoFinish() {

		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
		CompleteSimpleObjective();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public override InstructionBaseRunResult Run() {

		m_waitTime += Time.deltaTime;
		// Both parts must hold on the same Run. With m_minTime 2, enemies cleared at 1 second
		// still finish only after the 2-second mark, and enemies left at that mark keep the step
		// running.
		if (m_waitTime > m_minTime && JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count == 0) {
			return InstructionBaseRunResult.IsFinished;
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
