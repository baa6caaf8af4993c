/*
 * Fires its event straight from the assigned outpost's OnDestroyed callback, attached in Start.
 */
using UnityEngine;

public class MissionEventOnPhasmidOutpostDestroyed : MissionEvent
{
    [SerializeField]
    private PhasmidOutpost m_outpost;

    private void Start()
    {
        m_outpost.OnDestroyed += TriggerEvent;
    }
}
