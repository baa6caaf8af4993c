/*
 * Serves as the central component of the player ship. It holds inspector references to the ship's
 * subsystems and hands them out through getters. It converts points, directions and rotations
 * between world space and the ship's local space, which nav mesh positions use. At start it
 * numbers the equipment racks, and it also hands out sequential equipment indices and keeps a
 * registry of carryable items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Assertions;
using Rewired;
using System.Linq;
using static WingroveAudio.WingroveAudioVoice;

//////////////////////////////
//
// A publicly accessable class for the crew to retrieve systems from and
// to request player movement around the player craft
//
//////////////////////////////
//
public class ShipSystems : MonoBehaviour
{
    [SerializeField]
    WalkCollider[] m_walkColliders;

    [SerializeField]
    ShipStations m_stations;

	[SerializeField]
	NavMeshArea m_defaultNavMeshArea;

    [SerializeField]
    ShipEnvironmentalControlSystem m_environmentControls;

    [SerializeField]
    ShipPurgeAtmosphereSystem m_purgeSystem;

    [SerializeField]
    ShipCameraController m_cameraController;

    [SerializeField]
    ShipNavigationSystem m_shipNavigation;

    [SerializeField]
    PlayerShipMotionControl m_playerShipMotion;

    [SerializeField]
    ShipGravityGenerator m_gravityGenerator;

    [SerializeField]
    Transform m_looseItemsTransform;

    [SerializeField]
    ShipRoomLookup m_roomLookup;

    [SerializeField]
    TractorBeam m_tractorBeam;

    [SerializeField]
    ShipReactor m_reactor;

    [SerializeField]
    ShipAlignmentSlotBooking m_alignmentBooking;

    [SerializeField]
    ShipTraversableAirlock[] m_airlocks;

    [SerializeField]
    SoftCollider m_softCollider;

    [SerializeField]
    ShipShieldDamageable[] m_allShields;

    [SerializeField]
    DamageableShipHullSection[] m_allHullSections;

    [SerializeField]
    OnBoardFireManager m_fireManager;

    [SerializeField]
    BeamDisableableSystem[] m_allBeamDisableSystems;

    [SerializeField]
    ShipExternalDoor m_externalDoor;

    [SerializeField]
    EquipmentRack[] m_allRacks;

    [SerializeField]
    ShipCCTVCameras m_cctvController;

    [SerializeField]
    ShipSystemHealth m_oxygenSystem;

    [SerializeField]
    LandingGearAnimationController m_landingGearAnimationController;

    [SerializeField]
    WingroveAudio.WingroveAudioVoice m_audioVoice;

    [SerializeField]
    ShipSystemHealth[] m_enginesHealth;

    [SerializeField]
    PowerConduitInteractive[] m_allPowerConduits;

    [SerializeField]
    Transform m_passengerEnterNode;

    [SerializeField]
    Transform m_passengerEnterTargetNode;

    [SerializeField]
    SetParameterDegradeOverTime m_audioRefresh;

    [SerializeField]
    ShipShieldRechargeReactorPower m_shieldRecharger;

    /// <summary>
    /// Filled by Register and Deregister calls. Register does no duplicate check, so an item added
    /// twice appears twice, and List.Remove takes out only its first occurrence.
    /// </summary>
    List<CarryableItem> m_allCarryables = new List<CarryableItem>();

    /// <summary>
    /// Next equipment index to hand out; it only goes up.
    /// </summary>
    int m_equipmentIndexCounter = 0;

    /// <summary>
    /// Numbers the racks 0, 1, 2 and so on in their inspector order.
    /// </summary>
    private void Start()
    {
        {
            int numAdded = 0;
            foreach (EquipmentRack rack in m_allRacks)
            {
                rack.SetNamedPointable(numAdded);
                ++numAdded;
            }
        }
    }

    /// <summary>
    /// Post-increment pattern: the first call returns 0, the next 1, and so on.
    /// </summary>
    public int GetAndIncreaseEquipmentIndex()
    {
        m_equipmentIndexCounter++;
        return m_equipmentIndexCounter - 1;
    }

    public ShipShieldRechargeReactorPower GetShieldRecharger()
    {
        return m_shieldRecharger;
    }

    public PowerConduitInteractive[] GetAllPowerConduits()
    {
        return m_allPowerConduits;
    }

    public SetParameterDegradeOverTime GetAudioRefresh()
    {
        return m_audioRefresh;
    }

    public Transform GetPassengerEnterNode()
    {
        return m_passengerEnterNode;
    }

    public Transform GetPassengerEnterTargetNode()
    {
        return m_passengerEnterTargetNode;
    }

    public WingroveAudio.WingroveAudioVoice GetAudioVoice()
    {
        return m_audioVoice;
    }

    public EquipmentRack[] GetAllRacks()
    {
        return m_allRacks;
    }

    public ShipSystemHealth GetOxygenSystem()
    {
        return m_oxygenSystem;
    }

    public ShipCCTVCameras GetCCTV()
    {
        return m_cctvController;
    }

    public ShipExternalDoor GetCargoBayDoor()
    {
        return m_externalDoor;
    }

    public BeamDisableableSystem[] GetAllBeamDisableSystems()
    {
        return m_allBeamDisableSystems;
    }

    public OnBoardFireManager GetFireManager()
    {
        return m_fireManager;
    }

    public ShipStations GetShipStations()
    {
        return m_stations;
    }

    public ShipShieldDamageable[] GetShields()
    {
        return m_allShields;
    }

    /// <summary>
    /// Indexes straight into the array, so an index outside the inspector list throws
    /// IndexOutOfRangeException.
    /// </summary>
    public ShipShieldDamageable GetShieldSection(int index)
    {
        return m_allShields[index];
    }

    public DamageableShipHullSection[] GetAllHullSections()
    {
        return m_allHullSections;
    }

    public LandingGearAnimationController GetLandingGearAnimationController()
    {
        return m_landingGearAnimationController;
    }

    public DamageableShipHullSection GetHullSection(int index)
    {
        return m_allHullSections[index];
    }

    public SoftCollider GetSoftCollider()
    {
        return m_softCollider;
    }

    public ShipTraversableAirlock[] GetAirlocks()
    {
        return m_airlocks;
    }

    public NavMeshArea GetDefaultNavMeshArea()
    {
        return m_defaultNavMeshArea;
    }

    public ShipAlignmentSlotBooking GetAlignmentBooking()
    {
        return m_alignmentBooking;
    }

    public ShipRoomLookup GetShipRoomLookup()
    {
        return m_roomLookup;
    }

    public ShipReactor GetShipReactor()
    {
        return m_reactor;
    }

    public ShipEnvironmentalControlSystem GetEnvironmentControls()
    {
        return m_environmentControls;
    }

    public TractorBeam GetTractorBeam()
    {
        return m_tractorBeam;
    }

    public ShipPurgeAtmosphereSystem GetPurgeSystem()
    {
        return m_purgeSystem;
    }

    public Transform GetLooseItemsTransform()
    {
        return m_looseItemsTransform;
    }

    public ShipGravityGenerator GetGravityGenerator()
    {
        return m_gravityGenerator;
    }

    public WalkCollider[] GetWalkColliders()
    {
        return m_walkColliders;
    }

    public PlayerShipMotionControl GetMotionController()
    {
        return m_playerShipMotion;
    }

    /// <summary>
    /// Nav mesh points are kept in the ship's local space so they stay valid while the ship moves.
    /// MultiplyPoint applies translation, rotation and scale: a ship at (10, 0, 0), unrotated and
    /// at scale 1, maps world (12, 0, 0) to (2, 0, 0).
    /// </summary>
    public Vector3 WorldToNavMeshPoint(Vector3 worldPoint)
    {
        return transform.worldToLocalMatrix.MultiplyPoint(worldPoint);
    }

    /// <summary>
    /// Inverse of WorldToNavMeshPoint, using the local-to-world matrix.
    /// </summary>
    public Vector3 NavMeshPointToWorld(Vector3 nmp)
    {
        return transform.localToWorldMatrix.MultiplyPoint(nmp);
    }

    public Vector3 WorldDirectionToNavMeshLocalDirection(Vector3 dir)
    {
        // MultiplyVector ignores translation, so with an unrotated, unit-scale ship the direction
        // (1, 0, 0) stays (1, 0, 0) wherever the ship is. Rotation and scale still apply.
        return transform.worldToLocalMatrix.MultiplyVector(dir);
    }

    public Vector3 NavMeshDirectionToWorldDirection(Vector3 dir)
    {
        return transform.localToWorldMatrix.MultiplyVector(dir);
    }

    /// <summary>
    /// Multiplies by the inverse ship rotation on the left; the order matters because quaternion
    /// multiplication is not commutative.
    /// </summary>
    public Quaternion WorldRotationToLocalRotation(Quaternion worldRot)
    {
        return Quaternion.Inverse(transform.rotation) * worldRot;
    }

    /// <summary>
    /// Applies the ship rotation on the left, undoing WorldRotationToLocalRotation.
    /// </summary>
    public Quaternion LocalRotationToWorldRotation(Quaternion localRot)
    {
        return transform.rotation * localRot;
    }

    /// <summary>
    /// Returns this component's own transform, the space the conversions above are based on.
    /// </summary>
    public Transform GetBaseTransform()
    {
        return transform;
    }

    public ShipCameraController GetCameraController()
    {
        return m_cameraController;
    }

    public ShipNavigationSystem GetNavigationSystem()
    {
        return m_shipNavigation;
    }

    public ShipSystemHealth[] GetEngines()
    {
        return m_enginesHealth;
    }

    #region [CARRYABLE]

    public void RegisterCarryable(CarryableItem item)
    {
        m_allCarryables.Add(item);
    }

    public void DeregisterCarryable(CarryableItem item)
    {
        m_allCarryables.Remove(item);
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by callers alter the registry.
    /// Registering or deregistering while a caller iterates it makes the enumeration throw
    /// InvalidOperationException.
    /// </summary>
    public List<CarryableItem> GetAllCarriables()
    {
        return m_allCarryables;
    }

    #endregion
}
