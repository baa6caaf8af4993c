/*
 * Cutscene step that fills the assigned text field from the named language string m_text when it
 * begins, then finishes on its first Run without waiting.
 */
using UnityEngine;

public class CutsceneInstructionSetText : CutsceneInstructionBase
{
	[SerializeField]
	private TextSetter m_textSetter;

	[SerializeField]
	[NamedText]
	private string m_text;

	private float m_counter;

	public override void DoBegin()
	{
		m_textSetter.SetTextFromLanguageString(m_text);
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
