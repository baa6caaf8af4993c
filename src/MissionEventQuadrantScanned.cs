/*
 * When the mapping probe raises OnScanComplete, starts a coroutine on this component that waits
 * m_triggerDelay seconds and then fires the event.
 */
using UnityEngine;
using System.Collections;

public class MissionEventQuadrantScanned : MissionEvent
{
    [SerializeField]
    private QuadrantMappingProbe m_scanningProbe;

    [SerializeField]
    private float m_triggerDelay;

    private void Start()
    {
        // Each raise starts its own coroutine, so every scan completion leads to its own delayed
        // firing.
        m_scanningProbe.OnScanComplete += delegate {
            StartCoroutine(DoTrigger());
        };
    }

    private IEnumerator DoTrigger()
    {
        yield return new WaitForSeconds(m_triggerDelay);
        TriggerEvent();
    }
}
