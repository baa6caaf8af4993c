/*
 * Toggles emission on each listed particle system; Start turns emission off so effects stay hidden
 * until enabled.
 */
using UnityEngine;

public class SkillEffectEnablerParticleSystem : SkillEffectEnabler
{
	[SerializeField]
	private ParticleSystem[] m_particles;

	public override void SetSkillEnabled(bool enabled)
	{
		if (m_particles.Length != 0)
		{
			for (int i = 0; i < m_particles.Length; i++)
			{
				// EmissionModule is a struct, but setting enabled on the copy writes through to
				// the particle system.
				ParticleSystem.EmissionModule emission = m_particles[i].emission;
				emission.enabled = enabled;
			}
		}
	}

	private void Start()
	{
		if (m_particles.Length != 0)
		{
			for (int i = 0; i < m_particles.Length; i++)
			{
				ParticleSystem.EmissionModule emission = m_particles[i].emission;
				emission.enabled = false;
			}
		}
	}
}
