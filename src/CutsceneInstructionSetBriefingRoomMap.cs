/*
 * Cutscene step that sets the briefing screen's map route display to the configured area on begin
 * and finishes on its first Run.
 */
using UnityEngine;

public class CutsceneInstructionSetBriefingRoomMap : CutsceneInstructionBase
{
	[SerializeField]
	private AreaData m_targetArea;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.GetBriefingScreen().SetMapRouteDisplay(m_targetArea);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
