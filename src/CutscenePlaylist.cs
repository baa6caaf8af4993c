/*
 * Feeds an array of cutscene steps, in order, to an InstructionRunner. Each frame Update advances
 * the runner, and while the runner reports idle, DoUpdate queues the next step. Running stops once
 * the array is used up.
 */
using UnityEngine;

public class CutscenePlaylist : MonoBehaviour
{
	[SerializeField]
	private CutsceneInstructionBase[] m_allInstructions;

	[SerializeField]
	private InstructionRunner m_instructionRunner;

	private int m_currentInstruction;

	private bool m_isRunning;

	private void OnEnable()
	{
		m_isRunning = true;
	}

	private void DoUpdate()
	{
		int currentInstruction = m_currentInstruction;
		// The index is never reset, so re-enabling sets m_isRunning again but does not restart the
		// list.
		m_currentInstruction++;
		if (currentInstruction < m_allInstructions.Length)
		{
			m_instructionRunner.QueueAction(m_allInstructions[currentInstruction], true);
			m_instructionRunner.DoUpdate();
		}
		else
		{
			m_isRunning = false;
		}
	}

	public void SetList(CutsceneInstructionBase[] inst)
	{
		m_allInstructions = inst;
	}

	private void Update()
	{
		if (!m_isRunning)
		{
			return;
		}
		m_instructionRunner.DoUpdate();
		// Several steps can be queued in one frame, as long as the runner stays idle after each.
		while (m_instructionRunner.IsIdle() && m_isRunning)
		{
			DoUpdate();
		}
	}
}
