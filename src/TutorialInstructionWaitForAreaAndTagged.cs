/*
 * Tutorial step that blocks the masked features and waits until the player is in the area given by
 * m_areaData and has a HyperspaceWaypoint tagged. Both conditions are checked on the same Run.
 */
using UnityEngine;

public class TutorialInstructionWaitForAreaAndTagged : TutorialInstructionBase {

	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private AreaData m_areaData;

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

		// The area check comes first, so a waypoint tagged elsewhere does not count until the
		// player reaches this area; if either condition fails, the step keeps running.
		if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == m_areaData) {

			if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != null) {
				if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() is HyperspaceWaypoint) {
					return InstructionBaseRunResult.IsFinished;
				}
			}
		}

		return InstructionBaseRunResult.IsStillRunning;
	}	
}
