/*
 * Lets a detached piece's particle effects outlive it. DetachParticleSystem moves this object
 * under the current area's spawning hierarchy and turns off emission on every listed system so
 * existing particles can finish. It then destroys the object after m_expiryTime seconds.
 */
using System.Collections;
using UnityEngine;

public class DetachableParticleSystem : MonoBehaviour
{
	[SerializeField] private ParticleSystem[] m_particleSystems = null;
	[SerializeField] private float m_expiryTime;

	public void DetachParticleSystem()
	{
		transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);

		for (int i = 0; i < m_particleSystems.Length; ++i)
		{
			ParticleSystem.EmissionModule em = m_particleSystems[i].emission;
			em.enabled = false;
		}

		StartCoroutine(WaitAndDestroy());
	}

	private IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(m_expiryTime);
		Destroy(gameObject);
	}
}
