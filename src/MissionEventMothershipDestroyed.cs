/*
 * Fires its event whenever the assigned mothership raises OnMothershipDestroyed; the handler is
 * attached in Start.
 */
using UnityEngine;

public class MissionEventMothershipDestroyed : MissionEvent
{
    [SerializeField]
    private EnemyMothership m_motherShip;

    private void Start()
    {
        m_motherShip.OnMothershipDestroyed += OnDestroyed;
    }

    private void OnDestroyed()
    {
        TriggerEvent();
    }
}
