/*
 * Fires its mission event once, on the first frame in which every TargetIdentifier found under
 * this object at Start, inactive ones included, has been destroyed.
 */
using UnityEngine;

public class MissionEventFightersDestroyed : MissionEvent
{
    private TargetIdentifier[] m_targetsToCheck;
    private bool m_hasTriggered;
    private void Start()
    {
        m_targetsToCheck = gameObject.GetComponentsInChildren<TargetIdentifier>(true);
    }

    private void Update()
    {
        if (!m_hasTriggered)
        {
            // Unity's overloaded null check treats a destroyed component as null, so any surviving
            // target keeps this flag false; an empty array fires on the first Update.
            bool numDestroyed = true;
            foreach (TargetIdentifier currentHierarchy in m_targetsToCheck)
            {
                if (currentHierarchy != null)
                {
                    numDestroyed = false;
                }
            }

            if(numDestroyed){ 
                m_hasTriggered = true;
                TriggerEvent();
            }
        }
    }
}
