/*
 * Cutscene step that hides or shows the battle station from m_hide when it begins, finishing on
 * its first Run.
 */
using UnityEngine;

public class CutsceneInstructionHideBattlestation : CutsceneInstructionBase
{
	[SerializeField]
	private bool m_hide;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.SetBattlestationHidden(m_hide);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
