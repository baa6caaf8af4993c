/*
 * Exposes inspector values for an interaction spot: a nearness threshold (0.75 by default) and a
 * mirror-animations flag.
 */
using UnityEngine;

public class InteractionPosition : MonoBehaviour
{
	[SerializeField]
	private float m_nearnessThreshold = 0.75f;

	[SerializeField]
	private bool m_mirrorAnimations;

	public float GetNearnessThreshold()
	{
		return m_nearnessThreshold;
	}

	public bool GetMirrorAnimations()
	{
		return m_mirrorAnimations;
	}
}
