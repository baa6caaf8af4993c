/*
 * Counts OnDestroyed callbacks from the listed hierarchies and fires its event when the count
 * reaches the array length.
 */
using UnityEngine;

public class MissionEventSpecificTargetsDestroyed : MissionEvent
{
    [SerializeField]
    private DamageableHierarchy[] m_hierarchies;

    private int m_numDestroyed;

    private void Start()
    {
        foreach (DamageableHierarchy currentHierarchy in m_hierarchies)
        {
            currentHierarchy.OnDestroyed += OnDestroyed;
        }
    }

    private void OnDestroyed()
    {
        m_numDestroyed++;
        // Equality is checked on each callback, so with three hierarchies the third callback
        // fires. An empty array never fires, since no callback ever arrives.
        if (m_numDestroyed == m_hierarchies.Length)
        {
            TriggerEvent();
        }
    }
}
