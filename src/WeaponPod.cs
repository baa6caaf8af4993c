/*
 * Inspector-set data for one weapon pod, exposed through getters: its animator, barrel firing
 * transforms, flash manager, and muzzle particle switch, systems and emit count.
 * WeaponPodSelection reads these values to configure the turret for that pod.
 */
using UnityEngine;

public class WeaponPod : MonoBehaviour
{
	public Animator GetAnimator()
	{
		return this.m_animator;
	}

	public Transform[] GetFiringTransforms()
	{
		return this.m_firingTransforms;
	}

	public FlashManager GetFlashManager()
	{
		return this.m_getFlashManager;
	}

	public bool UseMuzzleParticles()
	{
		return this.m_useMuzzleParticleSystems;
	}

	public ParticleSystem[] GetMuzzleParticleSystems()
	{
		return this.m_muzzleParticleSytems;
	}

	public int GetNumToEmit()
	{
		return this.m_numToEmit;
	}

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private Transform[] m_firingTransforms;

	[SerializeField]
	private FlashManager m_getFlashManager;

	[SerializeField]
	private bool m_useMuzzleParticleSystems;

	[SerializeField]
	private ParticleSystem[] m_muzzleParticleSytems;

	[SerializeField]
	private int m_numToEmit;
}
