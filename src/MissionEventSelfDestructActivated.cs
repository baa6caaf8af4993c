/*
 * Fires its event whenever the spawned ship's engineer station raises OnSelfDestructActivated;
 * Start reaches that station through ContextControl.
 */
using UnityEngine;

public class MissionEventSelfDestructActivated : MissionEvent
{
    private void Start()
    {
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation().OnSelfDestructActivated += TriggerEvent;
    }
}
