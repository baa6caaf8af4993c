/*
 * An internal door opens while at least one caller holds an open request and it is not locked.
 * Tick, driven through UpdateList while the component is enabled, applies that rule. On a change
 * it posts an open or close audio event and sets the animator flag. Locking also enables a nav
 * mesh obstacle created in Start, so paths route around the door. A separate breach effect toggles
 * an air-release visual and sound.
 */
using UnityEngine;
using UnityEngine.AI;
using WingroveAudio;

public class ShipOpenableDoor : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField]
	private GameObject m_obstaclePrefab;

	[SerializeField]
	private Animator m_doorAnimator;

	[SerializeField]
	private WingroveAudioVoice m_voiceTarget;

	[SerializeField]
	private GameObject m_doorBreachEffect;

	private bool m_breachEffectEnabled;

	private bool m_lockedClosed;

	/// <summary>
	/// Shared counter: each RequestOpen needs a matching RequestOpenFinished. It is not clamped, so
	/// an extra finish pushes it below zero and a further request is then needed to open.
	/// </summary>
	private int m_openRequests;

	private bool m_open;

	private NavMeshObstacle m_obstacle;

	public void RequestOpen()
	{
		m_openRequests++;
	}

	public void RequestOpenFinished()
	{
		m_openRequests--;
	}

	public void SetLocked(bool locked)
	{
		m_lockedClosed = locked;
		// Needs Start to have run, because the obstacle is created there.
		m_obstacle.enabled = locked;
	}

	public bool IsLocked()
	{
		return m_lockedClosed;
	}

	public void SetBreachEffectEnabled(bool enabled)
	{
		// Acting only on a change avoids reposting the start or stop audio each call.
		if (m_breachEffectEnabled != enabled)
		{
			m_breachEffectEnabled = enabled;
			m_doorBreachEffect.SetActive(enabled);
			if (enabled)
			{
				WingroveRoot.Instance.PostEventGO("AIR_RELEASE_START", m_voiceTarget.GetAudioVoiceTarget());
			}
			else
			{
				WingroveRoot.Instance.PostEventGO("AIR_RELEASE_STOP", m_voiceTarget.GetAudioVoiceTarget());
			}
		}
	}

	private void Start()
	{
		m_breachEffectEnabled = false;
		m_doorBreachEffect.SetActive(false);
		// The obstacle is a separate unparented object. It starts disabled, so only locking makes
		// it block navigation.
		GameObject obstacleObject = Object.Instantiate(m_obstaclePrefab);
		obstacleObject.transform.SetPositionAndRotation(base.transform.localPosition, base.transform.localRotation);
		m_obstacle = obstacleObject.GetComponent<NavMeshObstacle>();
		m_obstacle.enabled = false;
	}

	public bool IsOpen()
	{
		return m_open;
	}

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
	}

	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
	}

	public void Tick()
	{
		bool shouldOpen = false;
		// A lock overrides requests. Requests are kept while locked, so the door opens on unlock
		// if any are still held.
		if (m_openRequests > 0 && !m_lockedClosed)
		{
			shouldOpen = true;
		}
		else
		{
			shouldOpen = false;
		}
		// Audio and animation change only when the open state flips, not every tick.
		if (shouldOpen != m_open)
		{
			m_open = shouldOpen;
			if (m_open)
			{
				WingroveRoot.Instance.PostEventGO("INTERNAL_DOOR_OPEN", m_voiceTarget.GetAudioVoiceTarget());
				m_doorAnimator.SetBool("IsOpen", true);
			}
			else
			{
				WingroveRoot.Instance.PostEventGO("INTERNAL_DOOR_CLOSE", m_voiceTarget.GetAudioVoiceTarget());
				m_doorAnimator.SetBool("IsOpen", false);
			}
		}
	}
}
