using UnityEngine;

//Ship only has passenger seat enabled sometimes. Component used to force it open from specific missions.
public class SetPassengerSeatEnabled : MonoBehaviour
{
    private void OnEnable()
    {
        // Enabling this object forces the ship's passenger seat open.
        ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipStations().SetPassengerSeatEnabled(true);
    }
}
