/*
 * Holds the ship's inspector-assigned stations and exposes them by role, by StationType and as
 * lists. Start fills the primary list with the ten standalone stations and copies it into the
 * all-except-passenger list. Escape pods join that second list whenever RegisterEscapePod is
 * called. The list getters hand out the live internal lists, so callers see later additions. The
 * passenger seat hierarchy starts disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipStations : MonoBehaviour
{
	public enum StationType
	{
		Captain,
		Security,
		Comms,
		Medical,
		Engineering,
		WeaponFront,
		WeaponRear,
		WeaponLeft,
		WeaponRight,
		CargoBay,
		PassengerSeat,
		EscapePod
	}

	[SerializeField]
	private Station[] m_startingStations;

	/// <summary>
	/// Filled through RegisterEscapePod; each pod also goes into m_allStationsExceptPassenger.
	/// </summary>
	private List<EscapePodStation> m_escapePods = new List<EscapePodStation>();

	private List<Station> m_allPrimaryStations = new List<Station>();

	private List<Station> m_allStationsExceptPassenger = new List<Station>();

	[SerializeField]
	private PilotStation m_pilotStation;

	[SerializeField]
	private DefenseStation m_defenceStation;

	[SerializeField]
	private CommsStation m_commsStation;

	[SerializeField]
	private MedicalBayStation m_medicalStation;

	[SerializeField]
	private EngineerStation m_engineerStation;

	[SerializeField]
	private TractorBeamStation m_tractorBeamStation;

	[SerializeField]
	private WeaponStation m_frontWeaponStation;

	[SerializeField]
	private WeaponStation m_rearWeaponStation;

	[SerializeField]
	private WeaponStation m_leftWeaponStation;

	[SerializeField]
	private WeaponStation m_rightWeaponStation;

	[SerializeField]
	private GameObject m_passengerSeatHierarchy;

	[SerializeField]
	private PassengerSeatStation[] m_passengerStations;

	public Station GetStandaloneStation(StationType st)
	{
		// Captain maps to the pilot station, CargoBay to the tractor beam and Security to the
		// defence station; PassengerSeat and EscapePod have no single station and fall to null.
		switch (st)
		{
		case StationType.Captain:
			return m_pilotStation;
		case StationType.CargoBay:
			return m_tractorBeamStation;
		case StationType.Comms:
			return m_commsStation;
		case StationType.Engineering:
			return m_engineerStation;
		case StationType.Medical:
			return m_medicalStation;
		case StationType.Security:
			return m_defenceStation;
		case StationType.WeaponFront:
			return m_frontWeaponStation;
		case StationType.WeaponLeft:
			return m_leftWeaponStation;
		case StationType.WeaponRear:
			return m_rearWeaponStation;
		case StationType.WeaponRight:
			return m_rightWeaponStation;
		default:
			return null;
		}
	}

	/// <summary>
	/// Empty until Start has run.
	/// </summary>
	public List<Station> GetAllPrimaryStations()
	{
		return m_allPrimaryStations;
	}

	public List<Station> GetAllStationsExceptPassenger()
	{
		return m_allStationsExceptPassenger;
	}

	/// <summary>
	/// A pod registered before Start ends up ahead of the primary stations in the combined list,
	/// because Start appends them afterwards.
	/// </summary>
	public void RegisterEscapePod(EscapePodStation eps)
	{
		m_escapePods.Add(eps);
		m_allStationsExceptPassenger.Add(eps);
	}

	public void SetPassengerSeatEnabled(bool enabled)
	{
		// Turns the whole passenger seat object tree on or off at once.
		m_passengerSeatHierarchy.SetActive(enabled);
	}

	public Station[] GetStartingStations()
	{
		return m_startingStations;
	}

	public WeaponStation GetFrontWeaponStation()
	{
		return m_frontWeaponStation;
	}

	public WeaponStation GetRearWeaponStation()
	{
		return m_rearWeaponStation;
	}

	public EngineerStation GetEngineerStation()
	{
		return m_engineerStation;
	}

	public DefenseStation GetSecurityStation()
	{
		return m_defenceStation;
	}

	public MedicalBayStation GetMedicalBayStation()
	{
		return m_medicalStation;
	}

	public WeaponStation GetLeftWeaponStation()
	{
		return m_leftWeaponStation;
	}

	public WeaponStation GetRightWeaponStation()
	{
		return m_rightWeaponStation;
	}

	public PilotStation GetPilotStation()
	{
		return m_pilotStation;
	}

	public CommsStation GetCommsStation()
	{
		return m_commsStation;
	}

	public TractorBeamStation GetTractorBeamStation()
	{
		return m_tractorBeamStation;
	}

	public PassengerSeatStation[] GetPassengerSeatStations()
	{
		return m_passengerStations;
	}

	public List<EscapePodStation> GetEscapePodStations()
	{
		return m_escapePods;
	}

	private void Start()
	{
		// Passenger seats stay hidden until SetPassengerSeatEnabled(true) is called.
		SetPassengerSeatEnabled(enabled: false);
		m_allPrimaryStations.Add(m_commsStation);
		m_allPrimaryStations.Add(m_defenceStation);
		m_allPrimaryStations.Add(m_engineerStation);
		m_allPrimaryStations.Add(m_frontWeaponStation);
		m_allPrimaryStations.Add(m_leftWeaponStation);
		m_allPrimaryStations.Add(m_rightWeaponStation);
		m_allPrimaryStations.Add(m_rearWeaponStation);
		m_allPrimaryStations.Add(m_pilotStation);
		m_allPrimaryStations.Add(m_tractorBeamStation);
		m_allPrimaryStations.Add(m_medicalStation);
		// The combined list starts as a copy of the primary stations; passenger seats are not
		// added here.
		m_allStationsExceptPassenger.AddRange(m_allPrimaryStations);
	}
}
