/*
 * Spawns a crew member inside a grabbable pod and turns the pod's first tractor-beam release into
 * a rescue objective. Start chooses the crew data and spawns the passenger through
 * PassengerSpawner. It then seats the passenger at the alignment node inside the starting station
 * and subscribes to the grabbable's release event. OnRelease registers a
 * MissionObjectiveReturnRescuedCrewFromPod built from the serialized flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class TractorBeamEscapePod : MonoBehaviour
{
	[SerializeField]
	private Transform m_alignmentNode;

	[SerializeField]
	private TractorBeamGrabbableObject m_grabbableObject;

	[SerializeField]
	private EscapePodStation m_startingStation;

	[SerializeField]
	private CrewRoleTypeData m_occupantRole;

	[SerializeField]
	private CrewMemberDataScriptableObject m_occupantAppearance;

	[SerializeField]
	private bool m_optional;

	[SerializeField]
	private bool m_addToRescuedCrew;

	[SerializeField]
	private bool m_doOptionalCompletion;

	[SerializeField]
	private ObjectiveManager.OptionalObjectiveCompletion m_optionalCompletionInfo;

	private bool m_crewmemberDidDisembark;
	private CharacterAvatar m_passengerInstance;
	private CrewMemberData m_crewMemberDataOverride;

	/// <summary>
	/// Only takes effect if called before Start, because Start is where the override is read.
	/// </summary>
	public void SetCrewMemberData(CrewMemberData cmd)
	{
		m_crewMemberDataOverride = cmd;
	}

	private void Start()
	{
		CrewMemberData cmd = m_crewMemberDataOverride;

		// Without an override, the data is built from the role, plus the appearance asset when one
		// is assigned.
		if (m_crewMemberDataOverride == null)
		{
			if (m_occupantAppearance != null)
			{
				cmd = new CrewMemberData(m_occupantRole, m_occupantAppearance);
			}
			else
			{
				cmd = new CrewMemberData(m_occupantRole);
			}
		}

		m_passengerInstance = JalreFen.Singleton<PassengerSpawner>.Instance.SpawnPassenger(cmd);

		m_passengerInstance.transform.parent = m_alignmentNode;
		m_passengerInstance.transform.localPosition = Vector3.zero;
		m_passengerInstance.transform.localRotation = Quaternion.identity;

		// Start in the base station
		m_passengerInstance.GetComponent<CharacterInMissionController>().EnterStation(m_startingStation, true, null);

		// The uniform scale comes from the starting station; for example, a root scale of 0.5
		// gives (0.5, 0.5, 0.5).
		m_passengerInstance.transform.localScale = m_startingStation.GetCrewMemberRootScale() * Vector3.one;

		m_grabbableObject.OnTractorBeamRelease += OnRelease;
	}

	public CharacterAvatar GetPassengerInstance()
	{
		return m_passengerInstance;
	}

	/// <summary>
	/// The disembark flag makes the objective fire once, on the first release wherever it happens,
	/// since isInsideShip is not checked.
	/// </summary>
	private void OnRelease(bool isInsideShip)
	{
		// fire off objective
		if (!m_crewmemberDidDisembark)
		{
			m_crewmemberDidDisembark = true;


			ObjectiveManager.OptionalObjectiveCompletion completionInfo = null;

			if (m_doOptionalCompletion)
			{
				completionInfo = m_optionalCompletionInfo;
			}

			MissionObjectiveReturnRescuedCrewFromPod objective = new MissionObjectiveReturnRescuedCrewFromPod(m_passengerInstance.GetComponent<CharacterAvatar>(), m_addToRescuedCrew, m_optional, completionInfo);
			JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(objective);
		}
	}
}
