/*
 * A probe that, when released from the tractor beam away from the ship while the current area is
 * its target, shows an ejected hierarchy and becomes ungrabbable. It then moves linearly from its
 * release point to a target transform over m_timeToTarget seconds and hides the hierarchy again.
 * Two flags expose the start and end of this flight.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using JalreFen;
using UnityEngine;

public class GenericProbe : MonoBehaviour
{
	[SerializeField]
	private MissionObjectLocator m_objectLocator;

	[SerializeField]
	private TractorBeamGrabbableObject m_grabbableObject;

	[SerializeField]
	private AreaData m_targetArea;

	[SerializeField]
	private float m_timeToTarget;

	[SerializeField]
	private Transform m_targetTransform;

	[SerializeField]
	private GameObject m_ejectedHierarchy;

	private bool m_startedProbe;

	private bool m_didProbe;

	public MissionObjectLocator GetObjectLocator()
	{
		return m_objectLocator;
	}

	public bool GetStartedProbing()
	{
		return m_startedProbe;
	}

	public bool GetFinishedProbing()
	{
		return m_didProbe;
	}

	private void Start()
	{
		m_grabbableObject.OnTractorBeamRelease += ReleaseProbe;
	}

	private void ReleaseProbe(bool isOnShip)
	{
		// A release onto the ship or in another area does nothing, and the probe stays grabbable.
		if (!isOnShip && Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == m_targetArea)
		{
			StartCoroutine(FlyToTarget());
		}
	}

	private IEnumerator FlyToTarget()
	{
		m_startedProbe = true;
		m_ejectedHierarchy.SetActive(true);
		m_grabbableObject.SetGrabbable(false, false);
		Vector3 initialPosition = transform.position;
		// The target position is read every frame, so a moving target transform is followed during
		// the flight.
		for (float timer = 0f; timer < m_timeToTarget; timer += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(initialPosition, m_targetTransform.position, timer / m_timeToTarget);
			yield return null;
		}
		m_didProbe = true;
		m_ejectedHierarchy.SetActive(false);
		yield break;
	}
}
