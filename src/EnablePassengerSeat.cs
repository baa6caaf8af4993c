/*
 * Turns on the passenger seat of the spawned ship's stations when this object starts.
 */
using JalreFen;
using UnityEngine;

public class EnablePassengerSeat : MonoBehaviour
{
    private void Start()
    {
        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().SetPassengerSeatEnabled(true);
    }
}
