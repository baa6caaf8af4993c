/*
 * Deactivates the configured GameObject and all its children.
 */
using UnityEngine;

public class MissionEventActionDisableHierarchy : MissionEventAction
{
    [SerializeField] private GameObject m_hierarchyToDisable;

    public override void PerformAction()
    {
        m_hierarchyToDisable.SetActive(false);
    }
}
