/*
 * Cutscene step that can first switch off the debriefing screen's camera, then sets the navigation
 * camera by index and sub-index, finishing on its first Run.
 */
using UnityEngine;

public class CutsceneSetNumberedCamera : CutsceneInstructionBase
{
	[SerializeField]
	private int m_index;

	[SerializeField]
	private int m_subIndex;

	[SerializeField]
	private bool m_switchOffDebriefCamera;

	public override void DoBegin()
	{
		if (m_switchOffDebriefCamera)
		{
			JalreFen.Singleton<BattleStationGameFlow>.Instance.GetDebriefingScreen().SwitchOffCamera();
		}
		JalreFen.Singleton<BattleStationNavigation>.Instance.SetCameraIndex(m_index, m_subIndex);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
