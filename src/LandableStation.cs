/*
 * Holds a station's landing setup: mission start and end flags, orbit and take-off navigation
 * objects, a landing animation, tractor effects, and a landable flag set from outside. A
 * mission-start station registers itself in Awake, locking tagging mode and telling the navigation
 * system the ship is landed there. DoTakeOff gives the take-off navigation object to the
 * navigation system.
 */
using System.Runtime.CompilerServices;
using JalreFen;
using UnityEngine;

public class LandableStation : MonoBehaviour
{
	[SerializeField]
	private bool m_isMissionStart;

	[SerializeField]
	private bool m_isMissionEnd;

	[SerializeField]
	private NonTaggableOrbitNavigation m_getStandardOrbitNavigation;

	[SerializeField]
	private PlayerShipTrackingAnimation m_landingAnimation;

	[SerializeField]
	private TakeoffNavigationObject m_takeOffNavigation;

	[SerializeField]
	private MissionObjectLocator m_objectTracker;

	[SerializeField]
	private SimpleTractorBeamEffect[] m_simpleTractorEffects;

	/// <summary>
	/// Defaults to false; LandingNavigationObject reads it when deciding whether its tag is
	/// offered.
	/// </summary>
	private bool m_isLandable;

	public SimpleTractorBeamEffect[] GetTractorEffects()
	{
		return m_simpleTractorEffects;
	}

	public bool IsMissionStart()
	{
		return m_isMissionStart;
	}

	public bool IsMissionEnd()
	{
		return m_isMissionEnd;
	}

	public void DoTakeOff()
	{
		ShipNavigationSystem navigationSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem();
		navigationSystem.SetNavigationObject(m_takeOffNavigation);
	}

	public PlayerShipTrackingAnimation GetLandingAnimation()
	{
		return m_landingAnimation;
	}

	public NavigationObject GetNavigationStandardOrbit()
	{
		return m_getStandardOrbitNavigation;
	}

	public MissionObjectLocator GetObjectTracker()
	{
		return m_objectTracker;
	}

	public void SetLandable(bool landable)
	{
		m_isLandable = landable;
	}

	public bool IsCurrentlyLandable()
	{
		return m_isLandable;
	}

	/// <summary>
	/// Awake runs before any Start, so the landed-at state is in place before other components
	/// start.
	/// </summary>
	private void Awake()
	{
		if (m_isMissionStart)
		{
			Singleton<ContextControl>.Instance.LockTaggingMode(true);
			Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetLandedAt(this);
			Singleton<ContextControl>.Instance.SetAthenaStation(this);
		}
	}
}
