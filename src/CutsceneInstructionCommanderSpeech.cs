/*
 * Cutscene step that queues a commander speech on the top bar, then holds the cutscene for m_delay
 * seconds before finishing.
 */
using UnityEngine;

public class CutsceneInstructionCommanderSpeech : CutsceneInstructionBase
{
	[SerializeField]
	[NamedText]
	private string m_text;

	[SerializeField]
	private float m_textLength;

	[SerializeField]
	private float m_delay;

	private float m_counter;

	public override void DoBegin()
	{
		// The named text is looked up and processed before queuing; m_textLength sets how long the
		// request shows, separately from how long this step waits.
		TopBarInfoQueue.TopBarRequest topBarRequest = TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_text).GetProcessed(), JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandSpeaker(), "SPEECH_SHIP_EXTERNAL_START", JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandJabberText(), "SPEECH_SHIP_EXTERNAL_STOP", JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(), 0f, false, false);
		topBarRequest.m_expiryTime = m_textLength;
		JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(topBarRequest);
		m_counter = m_delay;
	}

	public override void DoFinish()
	{
	}

	/// <summary>
	/// With m_delay at 0, the first Run with a positive frame time already drops below zero and
	/// finishes.
	/// </summary>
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
