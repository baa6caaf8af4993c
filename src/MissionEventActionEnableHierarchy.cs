/*
 * Hides the configured GameObject on Awake and shows it when the action runs.
 */
using UnityEngine;

public class MissionEventActionEnableHierarchy : MissionEventAction
{
    [SerializeField] private GameObject m_hierarchyToEnable;

    private void Awake()
    {
        // Forces the hierarchy off at startup so it only appears when the action fires, whatever
        // its saved state.
        m_hierarchyToEnable.SetActive(false);
    }

    public override void PerformAction()
    {
        m_hierarchyToEnable.SetActive(true);
    }
}
