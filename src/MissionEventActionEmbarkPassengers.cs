/*
 * Spawns passengers and sends them to board when the ship is landed at the configured station. It
 * builds crew data from the specified passenger assets, tops it up with random passengers to reach
 * the requested count, and spawns them. It then places every passenger under one transform with
 * queued embark instructions, and marks the station as no longer landable.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionEmbarkPassengers : MissionEventAction
{
    [SerializeField] private int m_numPassengers;
    [SerializeField] private LandableStation m_station;
    [SerializeField] private Transform m_spawnUnder;
    [SerializeField] private CrewMemberDataScriptableObject[] m_specifyPassengers;

    public override void PerformAction()
    {
        // Does nothing, and leaves the station landable, unless the ship is landed at this
        // station.
        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt() == m_station)
        {
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().SetPassengerSeatEnabled(true);

            List<CrewMemberData> crewData = new List<CrewMemberData>();
            for (int i = 0; i < m_specifyPassengers.Length; i++)
            {
                CrewMemberData cmd = new CrewMemberData(JalreFen.Singleton<PassengerSpawner>.Instance.GetRoleType(), m_specifyPassengers[i]);
                crewData.Add(cmd);
            }

            // Example: 5 passengers with 2 specified adds 3 random ones; if more are specified
            // than the count, all specified are still used and none are added.
            int remainingRequired = m_numPassengers - m_specifyPassengers.Length;
            if (remainingRequired > 0)
            {
                crewData.AddRange(JalreFen.Singleton<PassengerSpawner>.Instance.GetRandomPassengerData(remainingRequired));
            }

            JalreFen.Singleton<PassengerSpawner>.Instance.SpawnPassengers(crewData, false);

            int embarkSlot = 0;
            // Iterates every passenger the spawner holds, not only the ones just spawned.
            foreach (CharacterAvatar ca in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
            {
                ca.transform.parent = m_spawnUnder;
                ca.transform.localPosition = Vector3.zero;
                ca.transform.localRotation = Quaternion.identity;

                // Each passenger gets a distinct embark slot numbered from 0 in iteration order.
                ca.GetInstructionRunner().QueueAction(new CharacterInstructionEmbarkShip(ca, embarkSlot), false);

                embarkSlot++;
            }

            m_station.SetLandable(false);
        }
    }
}
