/*
 * Plays the skybox's hyperspace enter or exit clip by name on one Animation, exposed as a
 * singleton for hyperspace instructions.
 */
using JalreFen;
using UnityEngine;

public class SkyboxAnims : Singleton<SkyboxAnims>
{
	[SerializeField]
	private new Animation m_animation;

	[SerializeField]
	private string m_enterHyperspaceClipName;

	[SerializeField]
	private string m_exitHyperspaceClipName;

	public void PlayEnterHyperspace()
	{
		m_animation.Play(m_enterHyperspaceClipName);
	}

	public void PlayExitHyperspace()
	{
		m_animation.Play(m_exitHyperspaceClipName);
	}
}
