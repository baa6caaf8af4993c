/*
 * Cutscene step that turns the letterbox on or off from m_showLetterBox when it begins and
 * finishes on its first Run.
 */
using UnityEngine;

public class CutsceneInstructionLetterBox : CutsceneInstructionBase
{
	[SerializeField]
	private bool m_showLetterBox;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.SetLetterBoxEnabled(m_showLetterBox);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
