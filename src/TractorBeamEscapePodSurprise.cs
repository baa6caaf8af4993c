/*
 * Turns a grabbable pod into a delayed ambush. After the pod is released inside the ship, a random
 * countdown runs. When it ends, the hatch opens, effects and audio play, a mission event fires,
 * and one character is spawned from each prefab onto the ship's nav mesh. Grabbing the pod again
 * pauses the countdown without resetting it, and m_hasReleased makes the spawn happen only once.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using WingroveAudio;

public class TractorBeamEscapePodSurprise : MonoBehaviour
{
	[SerializeField]
	private float m_minDelay = 0.1f;

	[SerializeField]
	private float m_maxDelay = 30f;

	[SerializeField]
	private GameObject[] m_phasmidPrefab;

	[SerializeField]
	private Transform[] m_alignmentNode;

	[SerializeField]
	private TractorBeamGrabbableObject m_grabbableObject;

	[SerializeField]
	private Animator m_openHatchAnimator;

	[SerializeField]
	private EmitParticlesAnimTrigger m_animTriggerParticles;

	[SerializeField]
	[AudioEventName]
	private string m_releaseAudioEvent;

	[SerializeField]
	private WingroveAudioVoice m_voice;

	[SerializeField]
	private MissionEventAction m_missionEventOnSpawn;

	private GameObject m_passengerInstance;
	private CrewMemberData m_crewMemberDataOverride;
	private float m_delay;
	private bool m_isOnShip;
	private bool m_hasReleased;

	public void SetCrewMemberData(CrewMemberData cmd)
	{
		m_crewMemberDataOverride = cmd;
	}

	private void Start()
	{
		// Float Random.Range includes both ends, so with the defaults the delay lies between 0.1
		// and 30 seconds of time spent on board.
		m_delay = UnityEngine.Random.Range(m_minDelay, m_maxDelay);
		m_grabbableObject.OnTractorBeamRelease += OnRelease;
		m_grabbableObject.OnTractorBeamGrab += OnGrab;
	}

	private void OnGrab()
	{
		m_isOnShip = false;
	}

	private void Update()
	{
		if (!m_hasReleased && m_isOnShip)
		{
			m_delay -= Time.deltaTime;
			if (m_delay < 0f)
			{
				m_hasReleased = true;

				if (m_openHatchAnimator != null)
				{
					m_openHatchAnimator.SetBool("IsOpen", true);
				}

				if (m_animTriggerParticles != null)
				{
					m_animTriggerParticles.EmitParticles();
				}

				WingroveRoot.Instance.PostEventGO(m_releaseAudioEvent, m_voice.GetAudioVoiceTarget());

				if (m_missionEventOnSpawn != null)
				{
					m_missionEventOnSpawn.PerformAction();
				}

				// Prefab i spawns at alignment node i, so m_alignmentNode needs at least as many
				// entries as m_phasmidPrefab.
				int alignmentIndex = 0;
				foreach (GameObject phasmidPrefab in m_phasmidPrefab)
				{
					// m_passengerInstance is overwritten on each pass, so it ends up holding the
					// last spawned character.
					m_passengerInstance = Instantiate(phasmidPrefab);

					m_passengerInstance.transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().gameObject.transform;
					m_passengerInstance.transform.localPosition = m_alignmentNode[alignmentIndex].position;
					m_passengerInstance.transform.localRotation = m_alignmentNode[alignmentIndex].rotation;

					CharacterMovementController movementController = m_passengerInstance.GetComponent<CharacterMovementController>();
				
					ShipSystems systems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();

					movementController.SetNavMeshArea(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea());

					// Movement is locked around the warp and then restored to its default, placing
					// the spawn on the nav mesh point the ship computes from the node's position.
					movementController.LockMovement(null, null);
					movementController.WarpToPosition(systems.WorldToNavMeshPoint(m_alignmentNode[alignmentIndex].position), m_alignmentNode[alignmentIndex].rotation);
					movementController.UnlockMovementToDefault();

					m_passengerInstance.GetComponent<EnemyBoarderController>().SetStartWait(2f);

					alignmentIndex += 1;
				}
			}
		}
	}

	public GameObject GetPassengerInstance()
	{
		return m_passengerInstance;
	}

	private void OnRelease(bool isInsideShip)
	{
		if (isInsideShip)
		{
			m_isOnShip = true;
		}
	}
}
