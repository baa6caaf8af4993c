/*
 * Runs every configured action's PerformAction in array order when TriggerEvent is called.
 */
using UnityEngine;

public class MissionEvent : MonoBehaviour
{
    [SerializeField] private MissionEventAction[] m_actionsToFire;

    public void TriggerEvent()
    {
        foreach (MissionEventAction m in m_actionsToFire)
        {
            m.PerformAction();
        }
    }
}
