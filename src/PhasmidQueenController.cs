/*
 * Drives an animator and an active-state node from serialized flags. Each frame it writes
 * IsInAgony when agony is set, otherwise IsOpen, and applies the enabled flag to the node. IsOpen
 * is not written during agony, so the animator keeps its last value. Wormhole and spore actions
 * are one-shot triggers.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class PhasmidQueenController : MonoBehaviour
{
	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private SetActiveWrapper m_activeNode;

	[SerializeField]
	private bool m_enabled;

	[SerializeField]
	private bool m_isOpen;

	[SerializeField]
	private bool m_isInAgony;

	public void SetQueenEnabled(bool enabled)
	{
		m_enabled = enabled;
	}

	public void ActivateWormhole()
	{
		m_animator.SetTrigger("ActivateWormhole");
	}

	public void ReleaseSpores()
	{
		m_animator.SetTrigger("ReleaseSpores");
	}

	public void SetOpen(bool isOpen)
	{
		m_isOpen = isOpen;
	}

	private void Update()
	{
		if (m_isInAgony)
		{
			m_animator.SetBool("IsInAgony", m_isInAgony);
		}
		else
		{
			m_animator.SetBool("IsOpen", m_isOpen);
		}
		m_activeNode.SetActiveFast(m_enabled);
	}
}
