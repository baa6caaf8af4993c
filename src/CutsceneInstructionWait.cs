/*
 * Cutscene step that holds the sequence for m_time seconds, counting down by frame time until the
 * counter drops below zero.
 */
using UnityEngine;

public class CutsceneInstructionWait : CutsceneInstructionBase
{
	[SerializeField]
	private float m_time;

	private float m_counter;

	public override void DoBegin()
	{
		m_counter = m_time;
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		m_counter -= Time.deltaTime;
		if (m_counter < 0f)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
