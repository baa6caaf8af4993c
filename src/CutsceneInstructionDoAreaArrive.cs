/*
 * Cutscene step that sets a named text, activates an object with CustomActivate, waits m_countdown
 * seconds, then deactivates that object in DoFinish.
 */
using Common;
using UnityEngine;

public class CutsceneInstructionDoAreaArrive : CutsceneInstructionBase
{
	[SerializeField]
	private TextSetter m_textSetter;

	[SerializeField]
	[NamedText]
	private string m_namedText;

	[SerializeField]
	private float m_countdown;

	[SerializeField]
	private GameObject m_gameObject;

	private float m_counter;

	public override void DoBegin()
	{
		m_textSetter.SetTextFromLanguageString(m_namedText);
		m_counter = m_countdown;
		// The object stays active for the whole countdown in Run, until DoFinish turns it off.
		m_gameObject.CustomActivate(true);
	}

	public override void DoFinish()
	{
		m_gameObject.CustomActivate(false);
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
