/*
 * Turns a ship section into a free-flying physics debris piece that is later removed. Either
 * DoDetach overload applies an inherited velocity, an outward push and a random spin once, plays
 * the destroy sound, and starts two timers. One timer enables the soft collider after 3 seconds.
 * The other waits a random lifetime, optionally shrinks the piece, spawns a medium explosion,
 * hands any attached particle system to the area and destroys the object. Each physics step,
 * FixedUpdate pulls the body toward the current area's gravitational anomaly if there is one.
 */
using System.Collections;
using UnityEngine;
using WingroveAudio;

public class DetachableDestroyableObject : MonoBehaviour
{
	[SerializeField] private Rigidbody m_rigidBody = null;
	[SerializeField] private SoftCollider m_softCollider = null;
	[SerializeField] private WingroveAudioVoice m_audioVoice = null;
	[SerializeField] private float m_detachVelocity = 5f;
	[SerializeField] private float m_detachAngularVelocity = 25f;

	[SerializeField] private float m_lifetimeMin;
	[SerializeField] private float m_lifetimeMax;
	[SerializeField] private bool m_doMedExplodeAtEnd = false;
	[SerializeField] private DetachableParticleSystem m_particleSystemDetach = null;
	[SerializeField] private bool m_doScaleAtEnd = false;

	[SerializeField, AudioEventName] private string m_destroyAudioEvent = "HULL_SECTION_DESTROY";

	/// <summary>
	/// Set by either DoDetach overload so a second call does nothing; OnDisable also reads it to
	/// destroy only pieces that have already become debris.
	/// </summary>
	private bool m_hasDetached;

	public void DoDetach(Transform reparentedObject, Vector3 reparentedObjectCentreLocal, Transform fromPoint, Vector3 inheritVelocity, float detachVelocityMultiplier)
	{
		if (!m_hasDetached)
		{
			// Places this object at the world position of the section's centre with the section's
			// rotation, then parents the section under it so the section moves with this
			// rigidbody.
			Vector3 globalCentrePoint = reparentedObject.transform.localToWorldMatrix.MultiplyPoint(reparentedObjectCentreLocal);
			transform.SetPositionAndRotation(globalCentrePoint, reparentedObject.transform.rotation);
			reparentedObject.parent = transform;

			if (m_particleSystemDetach != null)
			{
				m_particleSystemDetach.transform.localPosition = reparentedObjectCentreLocal;
			}

			// The push points from fromPoint through the centre: with m_detachVelocity 5 and a
			// multiplier of 2, the body gains 10 units per second along that line. If the two
			// points coincide, the normalized offset is zero and only the inherited velocity and
			// the spin apply.
			Vector3 offset = globalCentrePoint - fromPoint.position;
			m_rigidBody.AddForce(inheritVelocity, ForceMode.VelocityChange);
			m_rigidBody.AddForce(m_detachVelocity * offset.normalized * detachVelocityMultiplier, ForceMode.VelocityChange);
			m_rigidBody.AddTorque(m_detachAngularVelocity * UnityEngine.Random.insideUnitSphere, ForceMode.VelocityChange);

			WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_audioVoice.GetAudioVoiceTarget());

			StartCoroutine(EnableSoftCollider());
			StartCoroutine(DestroyAfterTime());
			m_hasDetached = true;
		}
	}

	/// <summary>
	/// Applies the same impulses as the overload above, but with no reparenting or repositioning;
	/// the centre is read in this object's own space.
	/// </summary>
	public void DoDetach(Vector3 reparentedObjectCentreLocal, Transform fromPoint, Vector3 inheritVelocity, float detachVelocityMultiplier)
	{
		if (!m_hasDetached)
		{
			Vector3 globalCentrePoint = transform.localToWorldMatrix.MultiplyPoint(reparentedObjectCentreLocal);

			Vector3 offset = globalCentrePoint - fromPoint.position;
			m_rigidBody.AddForce(inheritVelocity, ForceMode.VelocityChange);
			m_rigidBody.AddForce(m_detachVelocity * offset.normalized * detachVelocityMultiplier, ForceMode.VelocityChange);
			m_rigidBody.AddTorque(m_detachAngularVelocity * UnityEngine.Random.insideUnitSphere, ForceMode.VelocityChange);

			WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_audioVoice.GetAudioVoiceTarget());

			StartCoroutine(EnableSoftCollider());
			StartCoroutine(DestroyAfterTime());
			m_hasDetached = true;
		}
	}

	private IEnumerator DestroyAfterTime()
	{
		float waitTime = UnityEngine.Random.Range(m_lifetimeMin, m_lifetimeMax);
		if (m_doScaleAtEnd)
		{
			// With scaling on, the last half second of the lifetime is the shrink: a 3 second
			// lifetime waits 2.5 seconds, then t falls from 1 at 2 per second. The scale is set
			// after each yield, so on the final frame it clamps to zero.
			yield return new WaitForSeconds(Mathf.Max(waitTime - 0.5f, 0f));
			float t = 1f;
			while (t > 0f)
			{
				t -= Time.deltaTime*2f;
				yield return null;
				transform.localScale = Mathf.Clamp01(t)*Vector3.one;
			}
		}
		else
		{
			yield return new WaitForSeconds(waitTime);
		}
		if (m_doMedExplodeAtEnd)
		{
			JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.Medium, transform.position, 1f);
		}
		if (m_particleSystemDetach != null)
		{
			// The particle system is moved out from under this object before it is destroyed, so
			// the particles are not destroyed along with it.
			m_particleSystemDetach.DetachParticleSystem();
		}
		Destroy(gameObject);
	}

	private void OnDisable()
	{
		if (m_hasDetached)
		{
			Destroy(gameObject);
		}
	}

	private IEnumerator EnableSoftCollider()
	{
		yield return new WaitForSeconds(3f);
		m_softCollider.SetSoftColliderEnabled(true);
	}

	private void FixedUpdate()
	{
		BlackHoleGravitation gravItem = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetGravitationalAnomaly();

		if (gravItem != null)
		{
			// Acceleration mode ignores mass, so every piece is pulled at the same rate whatever
			// its rigidbody mass.
			Vector3 pullDir = (gravItem.transform.position - transform.position).normalized;
			Vector3 pullForce = gravItem.GetPullAcceleration()*pullDir;
			m_rigidBody.AddForce(pullForce, ForceMode.Acceleration);
		}
	}
}
