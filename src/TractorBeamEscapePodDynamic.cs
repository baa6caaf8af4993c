/*
 * Spawns the rescue crew member named by the passthrough mission data into a grabbable pod, seats
 * it at the alignment node in the starting station, and waits for the pod's tractor-beam release.
 * A release inside the ship does three things: it moves the passenger onto the ship's default nav
 * mesh area, takes it out of the station, and registers a non-optional rescue objective that adds
 * it to the rescued crew.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class TractorBeamEscapePodDynamic : MonoBehaviour
{
	[SerializeField]
	private GameObject m_passengerPrefab;

	[SerializeField]
	private MissionDataDynamicPassthrough m_passthroughData;

	[SerializeField]
	private Transform m_alignmentNode;

	[SerializeField]
	private TractorBeamGrabbableObject m_grabbableObject;

	[SerializeField]
	private Station m_startingStation;

	private GameObject m_passengerInstance;

	private void Start()
	{
		m_passengerInstance = JalreFen.Singleton<PassengerSpawner>.Instance.SpawnPassenger(m_passthroughData.GetMissionData().GetRescueCrewMember()).gameObject;
		m_passengerInstance.transform.parent = m_alignmentNode;
		m_passengerInstance.transform.localPosition = Vector3.zero;
		m_passengerInstance.transform.localRotation = Quaternion.identity;

		// Start in the base station
		m_passengerInstance.GetComponent<CharacterInMissionController>().EnterStation(m_startingStation, true, null);

		m_grabbableObject.OnTractorBeamRelease += OnRelease;
	}

	public GameObject GetPassengerInstance()
	{
		return m_passengerInstance;
	}

	/// <summary>
	/// Releases outside the ship do nothing. No flag limits this branch, so each release inside the
	/// ship repeats all three steps.
	/// </summary>
	private void OnRelease(bool isInsideShip)
	{
		// fire off objective
		if (isInsideShip)
		{
			m_passengerInstance.GetComponent<CharacterMovementController>().SetNavMeshArea(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea());

			m_passengerInstance.GetComponent<CharacterInMissionController>().LeaveStation(m_startingStation, false, false);

			MissionObjectiveReturnRescuedCrewFromPod objective = new MissionObjectiveReturnRescuedCrewFromPod(m_passengerInstance.GetComponent<CharacterAvatar>(), true /* add to rescued crew */, false /* not optional */, null);
			JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(objective);
		}
	}
}
