/*
 * Cutscene step that sets the game flow's environment to the configured campaign area on begin and
 * finishes on its first Run.
 */
using UnityEngine;

public class CutsceneInstructionChangeEnvironment : CutsceneInstructionBase
{
	[SerializeField]
	private AreaData.CampaignArea m_targetArea;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.SetEnvironment(m_targetArea);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
