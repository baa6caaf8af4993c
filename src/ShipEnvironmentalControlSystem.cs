/*
 * Simulates the air volume of each room on the ship every frame. Breach points registered by
 * external doors drain air from the breached room and from rooms linked to it through open doors.
 * Unbreached rooms refill, or slowly empty when the oxygen system is destroyed or disabled. Rooms
 * joined by open doors and free of any breach are then leveled to a common fill ratio. Breaches
 * are written into room atmospheres again every frame, so only the current m_breachPoints list and
 * the current door states matter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipEnvironmentalControlSystem : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The total time it will take to fully replenish the current ship with no atmosphere. Helps to calculate an appropriate replenish rate.")]
    private float m_totalShipReplenishAtmosphereTime = 5.0f;

    [SerializeField]
    [Tooltip("The total time it will take to fully drain the ships atmosphere when oxygen system is down. Helps to calculate an appropriate drain rate.")]
    private float m_totalShipDrainAtmosphereTime = 5.0f;

    /// <summary>
    /// Seconds for a full unbreached room to empty while the oxygen system is destroyed or
    /// disabled.
    /// </summary>
    [SerializeField]
    private float m_totalShipDrainOxygenSystemDestroyedTime = 120f;

    [SerializeField]
    private ShipSystems m_shipSystems;

    [SerializeField]
    private ShipSystemHealth m_systemHealth;

    /// <summary>
    /// Breach points in registration order; removal matches them by transform.
    /// </summary>
    private List<BreachPoint> m_breachPoints = new List<BreachPoint>();
    /// <summary>
    /// Visit set reused by the flood fill run for each breach.
    /// </summary>
    private HashSet<ShipRoomArea> m_visitedRooms = new HashSet<ShipRoomArea>();
    private List<List<ShipRoomAtmosphere>> m_unbreachedAtmosphereIslands = new List<List<ShipRoomAtmosphere>>();

    private float m_replenishRate;
    private float m_drainRate;

    private void Start()
    {
        m_systemHealth.OnDestroy += DoShipComputerSpeech;
    }

    private void DoShipComputerSpeech()
    {
        JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.DoOyxgenSystem();
    }

    public void RegisterBreach(BreachPoint breach)
    {
        m_breachPoints.Add(breach);
    }

    public void ClearBreach(Transform breachTransform)
    {
        // Only the first breach with this transform is removed.
        int idx = m_breachPoints.FindIndex((BreachPoint bi) => { return bi.GetTransform() == breachTransform; });
        if (idx >= 0)
        {
            m_breachPoints.RemoveAt(idx);
        }
    }

    public bool IsBreached()
    {
        return m_breachPoints.Count > 0;
    }

    private void Awake()
    {
        // Sums the diagonal length of every room box collider, not the volumes, and divides that
        // sum by the configured times to get the rates; e.g. a sum of 50 with a 5 second replenish
        // time gives 10 per second.
        float totalRoomArea = 0.0f;
        foreach (ShipRoomArea area in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup().GetAllRooms())
        {
            foreach (BoxCollider collider in area.GetComponents<BoxCollider>())
            {
                totalRoomArea += collider.size.magnitude;
            }
        }
        m_replenishRate = totalRoomArea / m_totalShipReplenishAtmosphereTime;
        m_drainRate = totalRoomArea / m_totalShipDrainAtmosphereTime;
    }

    private void Update()
    {
        foreach (ShipRoomArea room in m_shipSystems.GetShipRoomLookup().GetAllRooms())
        {
            // Clears last frame's breach marks, so a closed door or a cleared breach stops
            // affecting rooms from this frame on.
            room.GetAtmosphere().ClearBreaches();
        }

        foreach (BreachPoint breach in m_breachPoints)
        {
            // Cleared for each breach, so each breach reaches a given room once while separate
            // breaches can each visit the same room.
            m_visitedRooms.Clear();
            RecurseUpdateLeak(breach.GetRoom(), breach);
        }

        foreach (ShipRoomArea room in m_shipSystems.GetShipRoomLookup().GetAllRooms())
        {
            ShipRoomAtmosphere atmosphere = room.GetAtmosphere();
            if (!atmosphere.IsBreached())
            {
                if (!m_systemHealth.IsDestroyed() && !m_systemHealth.IsDisabled())
                {
                    // Refill stops at the room maximum.
                    float replenish = Mathf.Min(atmosphere.GetCurrentRoomVolume() + m_replenishRate * Time.deltaTime, atmosphere.GetMaximumRoomVolume());
                    atmosphere.SetCurrentRoomVolume(replenish);
                }
                else
                {
                    // The rate is per room, so each room empties from full in
                    // m_totalShipDrainOxygenSystemDestroyedTime seconds whatever its size.
                    float drainRate = atmosphere.GetMaximumRoomVolume() / m_totalShipDrainOxygenSystemDestroyedTime;
                    float currentVolume = Mathf.Max(atmosphere.GetCurrentRoomVolume() - drainRate * Time.deltaTime, 0.0f);
                    atmosphere.SetCurrentRoomVolume(currentVolume);
                }

                // Breach effects are switched off here for rooms no breach reached; rooms a breach
                // did reach had theirs set during the flood fill.
                foreach (ShipExternalDoor door in room.GetExternalDoors())
                {
                    door.SetBreachEffectEnabled(false);
                }
                foreach (ShipRoomArea.ShipRoomConnection connection in room.GetConnectedRooms())
                {
                    foreach (ShipOpenableDoor door in connection.GetAllDoors())
                    {
                        door.SetBreachEffectEnabled(false);
                    }
                }
            }
        }

        // Runs after draining and refilling, so the leveling uses this frame's volumes.
        BalanceAtmosphere();
    }

    /// <summary>
    /// Depth-first walk from the breached room through open doors that marks each reached room as
    /// breached and drains it. Returns the volume that left this room this frame: the overflow from
    /// air passed in by deeper rooms plus what the breach removed. Trace: current 8, max 10 and 5
    /// passed in give 13, so 3 overflows and 10 is kept; a breach rate of 4 over 0.5 s leaves 8,
    /// and 3 + 2 = 5 is returned.
    /// </summary>
    private float RecurseUpdateLeak(ShipRoomArea room, BreachPoint breach)
    {
        // A room already visited for this breach contributes nothing, which also stops the walk
        // from looping around cycles of rooms.
        if (!m_visitedRooms.Contains(room))
        {
            m_visitedRooms.Add(room);
            ShipRoomAtmosphere roomAtmosphere = room.GetAtmosphere();
            roomAtmosphere.RegisterBreach(breach);

            foreach(ShipExternalDoor door in room.GetExternalDoors())
            {
                if(door.IsOpen())
                {
                    // The effect shows only while the room still holds air.
                    door.SetBreachEffectEnabled(room.GetAtmosphere().GetCurrentRoomVolume() > 0);
                }
            }

            float leakedFromConnected = 0f;
            foreach (ShipRoomArea.ShipRoomConnection connectedRoom in room.GetConnectedRooms())
            {
                ShipRoomArea connected = connectedRoom.GetConnectedToRoom();
                // Checked here as well as on entry, so the door effect below is not set for rooms
                // already handled.
                if (!m_visitedRooms.Contains(connected))
                {
                    bool isOpen = false;
                    foreach(ShipOpenableDoor door in connectedRoom.GetAllDoors())
                    {
                        if (door.IsOpen())
                        {
                            isOpen = true;
                            door.SetBreachEffectEnabled(connected.GetAtmosphere().GetCurrentRoomVolume() > 0);
                        }
                    }

                    // Only rooms behind at least one open door are reached, and their outflow is
                    // added to this room's volume below.
                    if (isOpen)
                        leakedFromConnected += RecurseUpdateLeak(connected, breach);
                }
            }
            float potentialRoomVolume = leakedFromConnected + roomAtmosphere.GetCurrentRoomVolume();
            // Air above the room maximum is passed on as leaked instead of being stored.
            float leakedVolume = Mathf.Max(potentialRoomVolume - roomAtmosphere.GetMaximumRoomVolume(), 0.0f);
            float actualRoomVolume = potentialRoomVolume - leakedVolume;
            float newRoomVolume = Mathf.Max(actualRoomVolume - breach.GetBreachRate() * Time.deltaTime, 0f);
            roomAtmosphere.SetCurrentRoomVolume(newRoomVolume);
            return leakedVolume + (actualRoomVolume - newRoomVolume);
        }
        return 0.0f;
    }

    private void BalanceAtmosphere()
    {
        // for each room, we await how many 'islands' of open connected rooms there are
        // Then, we total the volume, and balance it
        m_unbreachedAtmosphereIslands.Clear();
        foreach (ShipRoomArea room in m_shipSystems.GetShipRoomLookup().GetAllRooms())
        {
            ShipRoomAtmosphere atmosphere = room.GetAtmosphere();

            // Islands are rebuilt every frame from the doors that are open now, and breached rooms
            // are left out of them.
            if (!atmosphere.IsBreached())
            {
                List<ShipRoomAtmosphere> atmosphereIsland = null;
                foreach (ShipRoomArea.ShipRoomConnection connectedRoom in room.GetConnectedRooms())
                {
                    bool isOpen = false;
                    foreach (ShipOpenableDoor door in connectedRoom.GetAllDoors())
                    {
                        if (door.IsOpen())
                            isOpen = true;
                    }

                    if (isOpen)
                    {
                        ShipRoomAtmosphere atm = connectedRoom.GetConnectedToRoom().GetAtmosphere();
                        // A neighbor that is in no island yet, because it comes later in room
                        // order or is breached, is not found here; a later unbreached neighbor
                        // joins this room's island when its own turn comes.
                        foreach (var roomGroup in m_unbreachedAtmosphereIslands)
                        {
                            if (roomGroup.Contains(atm))
                            {
                                if (atmosphereIsland == null)
                                {
                                    atmosphereIsland = roomGroup;
                                }
                                else if (atmosphereIsland != roomGroup)
                                {
                                    atmosphereIsland.AddRange(roomGroup);
                                    // The emptied list stays in m_unbreachedAtmosphereIslands with
                                    // no rooms, so the balancing loop below sets nothing for it.
                                    roomGroup.Clear();
                                }
                            }
                        }
                    }
                    // The room joins the first island found through any open door, and any other
                    // islands reached through open doors are merged into it.
                }

                if (atmosphereIsland == null)
                {
                    atmosphereIsland = new List<ShipRoomAtmosphere>();
                    m_unbreachedAtmosphereIslands.Add(atmosphereIsland);
                }
                atmosphereIsland.Add(atmosphere);
            }
        }

        foreach (List<ShipRoomAtmosphere> roomGroup in m_unbreachedAtmosphereIslands)
        {
            float maximumVolume = 0f;
            float currentVolume = 0f;

            foreach (ShipRoomAtmosphere atmosphere in roomGroup)
            {
                maximumVolume += atmosphere.GetMaximumRoomVolume();
                currentVolume += atmosphere.GetCurrentRoomVolume();
            }

            // Fill fraction shared by the whole island; e.g. maxima of 10 and 30 holding 10 each
            // give 0.5, so the targets are 5 and 15.
            float ratio = currentVolume / maximumVolume;

            foreach (ShipRoomAtmosphere atmosphere in roomGroup)
            {
                float targetVolume = ratio * atmosphere.GetMaximumRoomVolume();
                // Each room moves toward its target by at most the replenish rate per second, so a
                // large difference takes several frames to level.
                float balanced = Mathf.MoveTowards(atmosphere.GetCurrentRoomVolume(), targetVolume, m_replenishRate * Time.deltaTime);
                atmosphere.SetCurrentRoomVolume(balanced);
            }
        }
    }
}
