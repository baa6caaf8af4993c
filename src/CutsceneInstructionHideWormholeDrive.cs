/*
 * Cutscene step that disables the wormhole drive when m_hide is true and enables it otherwise,
 * finishing on its first Run.
 */
using UnityEngine;

public class CutsceneInstructionHideWormholeDrive : CutsceneInstructionBase
{
	[SerializeField]
	private bool m_hide;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.SetWormholeDriveEnabled(!m_hide);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
