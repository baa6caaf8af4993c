/*
 * Last cutscene step: it brings the ambient fighters back and starts either the credits or normal
 * play. On finish it swaps to battle station music unless going to credits, then destroys the
 * cutscene root.
 */
using UnityEngine;
using WingroveAudio;

public class CutsceneInstructionFinish : CutsceneInstructionBase
{
	[SerializeField]
	private bool m_goToCredits;

	[SerializeField]
	private GameObject m_cutsceneRoot;

	public override void DoBegin()
	{
		JalreFen.Singleton<BattleStationGameFlow>.Instance.HideAmbientFighters(false);
		if (m_goToCredits)
		{
			JalreFen.Singleton<BattleStationGameFlow>.Instance.DoCredits();
		}
		else
		{
			JalreFen.Singleton<BattleStationGameFlow>.Instance.StartNormal();
		}
	}

	public override void DoFinish()
	{
		if (!m_goToCredits)
		{
			// The current music is stopped before the battle station music start event is posted.
			WingroveRoot.Instance.PostEvent("STOP_MUSIC_FAST");
			WingroveRoot.Instance.PostEvent("BATTLESTATION_MUSIC_START");
		}
		Object.Destroy(m_cutsceneRoot);
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
