/*
 * Drives a grabbable object that, once released inside the ship, counts down a random time, beeps
 * and flashes the screen over its last ten seconds, then opens and keeps starting fires near
 * itself. The grab and release lambdas toggle m_hasStarted. Grabbing therefore pauses both the
 * countdown and the fire spawning and stops the beep audio. A later release inside the ship
 * resumes from the current counter values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using WingroveAudio;

public class TractorBeamFireTrapObject : MonoBehaviour
{
	[SerializeField]
	private FlashManager m_flashManager;

	[SerializeField]
	private float m_minTime;

	[SerializeField]
	private float m_maxTime;

	[SerializeField]
	private ParticleSystem[] m_sparkSystems;

	[SerializeField]
	private TractorBeamGrabbableObject m_tractorBeamObject;

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private MissionEventAction m_speechAction;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	[SerializeField]
	[AudioEventName]
	private string m_startBeepingEvent;

	[SerializeField]
	[AudioEventName]
	private string m_stopBeepingEvent;

	[SerializeField]
	[AudioEventName]
	private string m_openEvent;

	[SerializeField]
	[AudioEventName]
	private string m_sparkEvent;

	private bool m_hasStarted;
	private bool m_hasOpened;
	private float m_counter;
	private bool m_isBeeping;
	private bool m_hasDoneInitial;
	private float m_sparksCounter;
	private float m_fireBigCounter;
	private FlashManager.ActiveFlash m_flash;

	private void Start()
	{
		m_tractorBeamObject.OnTractorBeamRelease   += (bool inShip) => { if (inShip) { m_hasStarted = true; } };
		m_tractorBeamObject.OnTractorBeamGrab      += () => { if (m_isBeeping) { WingroveRoot.Instance.PostEventGO(m_stopBeepingEvent, m_audioVoice.GetAudioVoiceTarget()); } m_hasStarted = false; };
		m_counter = UnityEngine.Random.Range(m_minTime, m_maxTime);
	}

	private void OnDisable()
	{
		if (m_isBeeping)
		{
			WingroveRoot.Instance.PostEventGO(m_stopBeepingEvent, m_audioVoice.GetAudioVoiceTarget());
		}
	}

	private void Update()
	{
		if (m_hasStarted && !m_hasOpened)
		{
			m_counter -= Time.deltaTime;

			if (m_counter < 10f)
			{
				if (!m_isBeeping)
				{
					// this all takes on a life of its own
					WingroveRoot.Instance.PostEventGO(m_startBeepingEvent, m_audioVoice.GetAudioVoiceTarget());
					m_isBeeping = true;
				}

				// Intensity falls from 1 to 0 over the last ten seconds while brightness rises to
				// 0.5. For example, 4 seconds left gives intensity 0.4 and brightness 0.3. The
				// stored flash handle is passed back in to be updated.
				float intensity = Mathf.Clamp01(m_counter / 10f);
				float flashBrightness = (1f - intensity) * 0.5f;

				m_flash = m_flashManager.AddOrUpdateFlash(0f, 2f, 0f, 255, intensity, new Color(flashBrightness, flashBrightness, flashBrightness), m_flash);
			}

			if (m_counter < 0f)
			{
				if (m_flash != null)
				{
					m_flashManager.FadeExistingFlash(m_flash, 1f, 1f);
				}

				m_hasOpened = true;
				m_animator.SetBool("IsOpen", true);

				WingroveRoot.Instance.PostEventGO(m_stopBeepingEvent, m_audioVoice.GetAudioVoiceTarget());

				WingroveRoot.Instance.PostEventGO(m_openEvent, m_audioVoice.GetAudioVoiceTarget());

				if (m_speechAction != null)
				{
					m_speechAction.PerformAction();
				}
			}
		}

		// m_fireBigCounter starts at zero, so on the frame the trap opens it already drops below
		// zero and the first fire spawns at once. Later attempts come every 30 to 45 seconds,
		// whether or not a fire spawned.
		if (m_hasStarted && m_hasOpened)
		{
			m_fireBigCounter -= Time.deltaTime;

			if (m_fireBigCounter < 0f)
			{
				Vector3 gridPoint = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(transform.position);
				// A random offset of up to one unit on x and z spreads fires around the trap, and
				// y is flattened to zero before the grid square is looked up.
				gridPoint += new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
				gridPoint.y = 0f;

				OnBoardCombatShipTacticalGrid.ShipGridSquare squaGrid = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(gridPoint);
				bool spawned = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(squaGrid.m_gridX, squaGrid.m_gridZ, 0);

				m_fireBigCounter = Random.Range(30f, 45f);

				if (spawned)
				{
					m_sparksCounter = Random.Range(1f, 5f);

					// Integer Random.Range excludes its maximum, so each system emits 6 or 7
					// particles here and 8 to 11 in the periodic bursts. The index for those
					// bursts always stays within the array.
					for (int i = 0; i < m_sparkSystems.Length; ++i)
					{
						// initial spark burst, allows us to line up these sounds easier!
						m_sparkSystems[i].Emit(Random.Range(6, 8));
					}

					WingroveRoot.Instance.PostEventGO(m_sparkEvent, m_audioVoice.GetAudioVoiceTarget());
				}
			}
			else
			{
				m_sparksCounter -= Time.deltaTime;

				if (m_sparksCounter < 0f)
				{
					m_sparksCounter = Random.Range(1f, 5f);
					m_sparkSystems[Random.Range(0, m_sparkSystems.Length)].Emit(Random.Range(8, 12));

					WingroveRoot.Instance.PostEventGO(m_sparkEvent, m_audioVoice.GetAudioVoiceTarget());
				}
			}
		}
	}
}
