/*
 * Detaches a large ship section in two stages. DoDetach parents the section under this rigidbody,
 * gives it the inherited velocity and makes its soft colliders follow this transform.
 * SplitAfterTime then waits m_preWait seconds and ramps a flash on the section's renderers. Only
 * after that does it apply the outward push and spin, along with a huge explosion and a sound. The
 * push direction and multiplier are kept in fields, so OnDisable can apply them if the object is
 * disabled while the flash is active.
 */
using System.Collections;
using UnityEngine;
using WingroveAudio;

public class DetachableDestroyableObjectLarge : MonoBehaviour
{
	[SerializeField] private Rigidbody m_rigidBody = null;
	[SerializeField] private WingroveAudioVoice m_audioVoice = null;
	[SerializeField] private float m_detachVelocity = 1f;
	[SerializeField] private float m_detachAngularVelocity = 3f;
	[SerializeField] private float m_preWait = 2.5f;
	[SerializeField] private FlashManager m_flashManager = null;
	[SerializeField] private GameObject m_enableAfterSplit = null;

	private bool m_hasDetached;
	private float m_speed;
	private bool m_isSplitting;
	private FlashManager.ActiveFlash m_activeFlash;
	private Vector3 m_delta;
	private float m_multiplier;
	private int m_index;

	public void DoDetach(Transform reparentedObject, Vector3 reparentedObjectCentreLocal, Transform fromPoint, Vector3 inheritVelocity, float detachVelocityMultiplier, Mesh eventualSwap, float speed, int index)
	{
		if (!m_hasDetached)
		{
			m_hasDetached = true;
			m_index = index;

			m_speed = speed;
			m_flashManager.SetRenderers(reparentedObject.GetComponentsInChildren<Renderer>(true));
			transform.SetPositionAndRotation(reparentedObject.transform.position, reparentedObject.transform.rotation);
			reparentedObject.parent = transform;

			// The offset from fromPoint to the section's centre is taken now, but it is only used
			// for the push at the end of the split.
			Vector3 offset = transform.localToWorldMatrix.MultiplyPoint(reparentedObjectCentreLocal) - fromPoint.position;
			m_rigidBody.AddForce(inheritVelocity, ForceMode.VelocityChange);

			StartCoroutine(SplitAfterTime(offset, detachVelocityMultiplier));

			SoftCollider[] softs = reparentedObject.GetComponentsInChildren<SoftCollider>();
			foreach (SoftCollider s in softs)
			{
				s.SetToMove(transform);
			}
		}
	}

	private void OnDisable()
	{
		if (m_isSplitting)
		{
			// During the pre-wait no flash exists yet, so nothing happens here. Once the flash
			// exists, it is removed, the stored push and spin are applied at once, and the split
			// is marked as over.
			if (m_activeFlash != null)
			{
				m_flashManager.RemoveFlash(m_activeFlash);
				m_rigidBody.AddForce(m_detachVelocity*m_delta.normalized*m_multiplier, ForceMode.VelocityChange);
				m_rigidBody.AddTorque(m_detachAngularVelocity * UnityEngine.Random.insideUnitSphere, ForceMode.VelocityChange);
				m_isSplitting = false;
			}
		}
	}

	private IEnumerator SplitAfterTime(Vector3 delta, float multiplier)
	{
		m_isSplitting = true;
		m_delta = delta;
		m_multiplier = multiplier;
		yield return new WaitForSeconds(m_preWait);
		float t = 0f;

		// t rises at m_speed per second, so a speed of 0.5 makes the ramp last 2 seconds; the
		// flash colour goes from black toward white as t grows.
		while (t < 1f)
		{
			t += Time.deltaTime*m_speed;
			m_activeFlash = m_flashManager.AddOrUpdateFlash(0f, 6f, 0f, 255, 1f-t, new Color(t, t, t), m_activeFlash);
			yield return null;
		}
		m_flashManager.FadeExistingFlash(m_activeFlash, 1f, 1f);
		JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.Huge, transform.position, 1f);
		// Index 0 selects the main explosion sound; every other index uses the secondary one.
		WingroveRoot.Instance.PostEventGO(m_index == 0? "MOTHERSHIP_EXPLODE_MAIN" : "MOTHERSHIP_EXPLODE_SECONDARY", m_audioVoice.GetAudioVoiceTarget());

		m_rigidBody.AddForce(m_detachVelocity*delta.normalized*multiplier, ForceMode.VelocityChange);
		m_rigidBody.AddTorque(m_detachAngularVelocity * UnityEngine.Random.insideUnitSphere, ForceMode.VelocityChange);

		m_isSplitting = false;
		m_enableAfterSplit.SetActive(true);
		// Four seconds after the push the body is made kinematic, so physics forces no longer move
		// it.
		yield return new WaitForSeconds(4f);
		m_rigidBody.isKinematic = true;
	}
}
