/*
 * Cutscene step that posts one configured audio event when it begins and reports finished on its
 * first Run.
 */
using UnityEngine;
using WingroveAudio;

public class CutsceneInstructionAudioEvent : CutsceneInstructionBase
{
	[AudioEventName]
	[SerializeField]
	private string m_eventName;

	public override void DoBegin()
	{
		WingroveRoot.Instance.PostEvent(m_eventName);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
