/*
 * A singleton that builds passenger data, spawns passenger prefabs as children of the player ship,
 * and keeps them in one growing list whose health it updates each frame. SpawnPassengers sets each
 * instance up from its data and scales its health by the difficulty's passenger multiplier. It
 * then puts the passenger on the ship's default nav mesh area and, if asked, seats it in a free
 * passenger seat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;
using JalreFen;

/// <summary>
/// This script is responsible for spawning passengers onto the player ship.
/// </summary>
public class PassengerSpawner : Singleton<PassengerSpawner>
{
    [SerializeField]
    private             GameObject                  m_passengerPrefab;
    [SerializeField]
    private             CrewRoleTypeData            m_passengerRoleType;
    [SerializeField]
    private CrewMemberDataScriptableObject[] m_passengerAppearences;
    [SerializeField]
    private float m_chanceForSelection;
    private List<CharacterAvatar> m_allPassengers = new List<CharacterAvatar>();

    public CrewRoleTypeData GetRoleType() { return m_passengerRoleType; }

    /// <summary>
    /// Each of the count entries gets a named appearance with probability m_chanceForSelection;
    /// otherwise it is built from the role alone. Appearances are drawn from a shrinking copy, so
    /// none repeats. With two appearances and a count of 4, at most two entries get one.
    /// </summary>
    public List<CrewMemberData> GetRandomPassengerData(int count)
    {
        List<CrewMemberDataScriptableObject> tempAppearences = new List<CrewMemberDataScriptableObject>(m_passengerAppearences);
        List<CrewMemberData> passengers = new List<CrewMemberData>();
        for (int i = 0; i < count; i++)
        {
            if (UnityEngine.Random.value < m_chanceForSelection && tempAppearences.Count > 0)
            {
                int selected = UnityEngine.Random.Range(0, tempAppearences.Count);
                passengers.Add(new CrewMemberData(m_passengerRoleType, tempAppearences[selected]));
                tempAppearences.RemoveAt(selected);
            }
            else
            {
                passengers.Add(new CrewMemberData(m_passengerRoleType ) );
            }
        }
        return passengers;
    }


    public List<CharacterAvatar> GetAllPassengers()
    {
        return m_allPassengers;
    }

    public CharacterAvatar SpawnPassenger(CrewMemberData passengerData)
    {
        List<CrewMemberData> passengers = new List<CrewMemberData>();
        passengers.Add(passengerData);
        // SpawnPassengers returns the whole shared list, so the new passenger is its last element.
        List<CharacterAvatar> allPassengers = SpawnPassengers(passengers, false);
        return allPassengers[allPassengers.Count - 1];
    }

    public List<CharacterAvatar> SpawnPassengers(List<CrewMemberData> passengerData, bool spawnInStations)
    {
        foreach (CrewMemberData currentData in passengerData )
        {
            var playerShip = ContextControl.Instance.GetShipSpawner().GetShipSystems();
            var passengerObject = GameObject.Instantiate(m_passengerPrefab);
            passengerObject.transform.parent = playerShip.transform;
            passengerObject.transform.localPosition = Vector3.zero;

            var passenger = passengerObject.GetComponent<CharacterAvatar>();
            passenger.SetUpFromMemberData(currentData);
            passenger.GetComponent<CharacterHealthState>().MultiplyDefaultHealth(MissionManager.Instance.GetCurrentDifficultySetting().m_passengerHealthMultiplier);

            var moveControl = passengerObject.GetComponent<CharacterMovementController>();
            moveControl.SetNavMeshArea(playerShip.GetDefaultNavMeshArea());

            if (spawnInStations)
            {
                // Warps the passenger to the first seat with no occupant and enters it. If no seat
                // is free, the passenger stays at the ship's origin.
                foreach (var station in playerShip.GetShipStations().GetPassengerSeatStations())
                {
                    if (station.GetOccupiedBy() == null)
                    {
                        moveControl.WarpToPosition(station.transform.localPosition, station.transform, false);
                        passenger.GetInMissionController().EnterStation(station, true, null);
                        break;
                    }
                }
            }

            m_allPassengers.Add(passenger);
        }

        // Returns the shared list of all passengers spawned so far, not only those from this call.
        return m_allPassengers;
    }

    private void Update()
    {
        foreach ( var passenger in m_allPassengers )
        {
            passenger.GetHealthState().DoHealthUpdate();
        }
    }
}
