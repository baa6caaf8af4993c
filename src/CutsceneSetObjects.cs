/*
 * Cutscene step that activates every object in m_toActivate, then deactivates every object in
 * m_toDeactivate. It uses CustomActivate or plain SetActive as m_useCustomActivate selects, and
 * finishes on its first Run.
 */
using Common;
using UnityEngine;

public class CutsceneSetObjects : CutsceneInstructionBase
{
	[SerializeField]
	private GameObject[] m_toActivate;

	[SerializeField]
	private GameObject[] m_toDeactivate;

	[SerializeField]
	private bool m_useCustomActivate;

	public override void DoBegin()
	{
		GameObject[] toActivate = m_toActivate;
		foreach (GameObject gameObject in toActivate)
		{
			if (m_useCustomActivate)
			{
				gameObject.CustomActivate(true);
			}
			else
			{
				gameObject.SetActive(value: true);
			}
		}
		// Deactivation runs second, so an object listed in both arrays ends up inactive.
		GameObject[] toDeactivate = m_toDeactivate;
		foreach (GameObject gameObject2 in toDeactivate)
		{
			if (m_useCustomActivate)
			{
				gameObject2.CustomActivate(false);
			}
			else
			{
				gameObject2.SetActive(value: false);
			}
		}
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		return InstructionBaseRunResult.IsFinished;
	}
}
