/*
 * Abstract base whose subclasses report a battle-station area's alert level.
 */
using UnityEngine;

public abstract class BattlestationAlertDisplay : MonoBehaviour
{
    public enum AlertType { None, Major, Minor }

    public abstract AlertType GetAlertType();
}
