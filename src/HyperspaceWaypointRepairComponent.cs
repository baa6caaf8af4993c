/*
 * At start, marks the first repair slot of the current area's waypoint for the configured target
 * area as needing repair by the assigned module.
 */
using UnityEngine;


public class HyperspaceWaypointRepairComponent : MonoBehaviour
{
    [SerializeField]
    private AreaData m_targetAreaForWaypoint;

    [SerializeField]
    private ExternalRepairableObjectModuleInteractive m_module;

    private void Start()
	{
        JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().FindWaypoint(m_targetAreaForWaypoint).GetRepairableObject().GetRepairSlots()[0].SetRepairRequired(m_module);
	}

}
