/*
 * Cutscene step that posts the configured audio event on begin and finishes at once, like
 * CutsceneInstructionAudioEvent.
 */
using UnityEngine;
using WingroveAudio;

public class CutsceneInstructionSendAudioEvent : CutsceneInstructionBase
{
	[AudioEventName]
	[SerializeField]
	private string m_audioEventName;

	public override void DoBegin()
	{
		WingroveRoot.Instance.PostEvent(m_audioEventName);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
