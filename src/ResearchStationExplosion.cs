/*
 * Plays a research station's destruction sequence when its mission action fires, and ends with the
 * destroyed hierarchy shown. DoExplosion starts the animator and explosion spawners, waits, ramps
 * a white flash, spawns a huge explosion with audio and then flings the destroyed pieces outward.
 * If the object is inactive the coroutine cannot run, so PerformAction swaps straight to the
 * destroyed state. OnDisable does the same if the sequence is cut short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class ResearchStationExplosion : MissionEventAction
{
	[SerializeField] private Animator m_animator;
	[SerializeField] private GameObject[] m_explosionSpawnerHierarchies;
	[SerializeField] private GameObject m_destroyedHierarchy;
	[SerializeField] private GameObject m_notDestroyedHierarchy;
	[SerializeField] private float m_largeExplosionDelay;
	[SerializeField] private float m_gibbingDelay;
	[SerializeField] private float m_minVelocity;
	[SerializeField] private float m_maxVelocity;
	[SerializeField] private float m_minAngularVelocity;
	[SerializeField] private float m_maxAngularVelocity;
	[SerializeField] private FlashManager m_flashManager;
	[SerializeField] private Transform m_hugeExplosionLocation;
	[SerializeField] private WingroveAudioVoice m_audioVoice;

	private bool m_isDestructing = false;

	public override void PerformAction()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine (DoExplosion ());
		}
		else
		{
			m_destroyedHierarchy.SetActive (true);
			m_notDestroyedHierarchy.SetActive (false);
			m_isDestructing = false;
		}
	}

	private void OnDisable ()
	{
		if (m_isDestructing)
		{
			m_destroyedHierarchy.SetActive (true);
			m_notDestroyedHierarchy.SetActive (false);
			m_isDestructing = false;
		}
	}

	private IEnumerator DoExplosion()
	{
		m_isDestructing = true;
		m_animator.SetBool ("IsDestructing", true);

		foreach (GameObject hierarchy in m_explosionSpawnerHierarchies)
		{
			hierarchy.SetActive (true);
		}

		yield return new WaitForSeconds (m_largeExplosionDelay);

		WingroveRoot.Instance.PostEventGO ("RESEARCH_STATION_PREEXPLODE", m_audioVoice.GetAudioVoiceTarget ());

		float t = 0f;
		FlashManager.ActiveFlash af = null;
		while (t < 1f)
		{
			t += Time.deltaTime;
			// t runs from 0 to 1 over about a second, so the flash colour brightens from black to
			// white while the argument given as 1 - t falls to 0; passing af back updates the same
			// flash.
			af = m_flashManager.AddOrUpdateFlash (0f, 6f, 0f, 255, 1f - t, new Color (t, t, t), af);
			yield return null;
		}
		m_flashManager.FadeExistingFlash (af, 1f, 1f);

		JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion (CommonObjectPoolReferences.ExplosionType.Huge, m_hugeExplosionLocation.position, 1f);

		WingroveRoot.Instance.PostEventGO ("RESEARCH_STATION_EXPLODE", m_audioVoice.GetAudioVoiceTarget ());

		yield return new WaitForSeconds (m_gibbingDelay);

		Rigidbody[] rigidbodies = m_destroyedHierarchy.GetComponentsInChildren<Rigidbody> (true);

		foreach (Rigidbody rigidbody in rigidbodies)
		{
			// Each piece flies along its local offset from the station centre, turned into world
			// space by the station's matrix, at a random speed within range.
			rigidbody.velocity = UnityEngine.Random.Range (m_minVelocity, m_maxVelocity) * (transform.localToWorldMatrix * rigidbody.transform.localPosition.normalized);
			rigidbody.angularVelocity = UnityEngine.Random.Range (m_minAngularVelocity, m_maxAngularVelocity) * UnityEngine.Random.onUnitSphere;
		}

		// Clearing the flag first stops OnDisable from repeating the swap.
		m_isDestructing = false;
		m_destroyedHierarchy.SetActive (true);
		m_notDestroyedHierarchy.SetActive (false);
	}   
}
