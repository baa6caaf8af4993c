/*
 * Steers the player ship to a hyperspace waypoint's entry locator while a jump request charges,
 * then locks the ship to that locator through the motion controller's parented mode. Run is polled
 * repeatedly and never reports completion, so the instruction ends only through DoCancel or
 * DoFinish. Both of those release parented mode if m_isParented shows it was entered.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationInstructionAlignForHyperSpaceJump : NavigationInstructionBase
{
    private float m_targetDistance;
    private HyperspaceWaypoint m_waypoint;
    private bool m_isParented;
    /// <summary>
    /// Pairs each EnterParentedMode with one ExitParentedMode, whether leaving the lock zone,
    /// cancelling or finishing.
    /// </summary>
    private HyperspaceWaypointQueue.HyperspaceRequest m_hyperspaceRequest;

    public NavigationInstructionAlignForHyperSpaceJump(ShipSystems shipSystems, NavigationObject relatedObject, HyperspaceWaypoint waypoint, HyperspaceWaypointQueue.HyperspaceRequest hyperspaceRequest) : base(shipSystems, relatedObject)
    {
        m_waypoint = waypoint;
        m_hyperspaceRequest = hyperspaceRequest;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        if (m_isParented)
        {
            GetPlayerShip().GetMotionController().ExitParentedMode();
        }
    }

    public override void DoBegin()
    {
        m_isParented = false;
    }

    public override void DoFinish()
    {
        if (m_isParented)
        {
            GetPlayerShip().GetMotionController().ExitParentedMode();
        }
    }

    public override InstructionBaseRunResult Run()
    {
        HyperspaceWaypoint hyperspaceWaypoint = (HyperspaceWaypoint)GetNavigationObject();
        // Until the request is charging or charged, the ship only holds the wide 200 to 300 orbit
        // in the else branch, aimed along its own forward.
        if (m_hyperspaceRequest.GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Charging || m_hyperspaceRequest.GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Charged)
        {
            Vector3 toLocator = hyperspaceWaypoint.GetShipLocatorEnterHyperspace().position - GetPlayerShip().transform.position;
            Vector3 toWaypoint = hyperspaceWaypoint.transform.position - GetPlayerShip().transform.position;
            // Locking needs both conditions: within 25 units of the locator, and a dot above 0.4
            // (about 66 degrees) between the direction to the waypoint and the locator's forward.
            if (toLocator.magnitude < 25f && Vector3.Dot(toWaypoint.normalized, hyperspaceWaypoint.GetShipLocatorEnterHyperspace().forward) > 0.4f)
            {
                if (!m_isParented)
                {
                    GetPlayerShip().GetMotionController().EnterParentedMode(hyperspaceWaypoint.GetShipLocatorEnterHyperspace());
                    m_isParented = true;
                }
            }
            else
            {
                if (m_isParented)
                {
                    GetPlayerShip().GetMotionController().ExitParentedMode();
                    m_isParented = false;
                }
                // Outside the lock zone, a direct approach is used only when better aligned, with
                // a dot above 0.75 (about 41 degrees). With a dot between 0.4 and 0.75 the ship
                // orbits using the tighter 100 and 150 pair and the locator offset.
                if (Vector3.Dot(toWaypoint.normalized, hyperspaceWaypoint.GetShipLocatorEnterHyperspace().forward) > 0.75f)
                {
                    GetPlayerShip().GetMotionController().RotateToDirection(toLocator);
                    // Thrust is added only beyond 100 units; closer in, only rotation and RCS
                    // movement act.
                    if (toLocator.magnitude > 100f)
                    {
                        GetPlayerShip().GetMotionController().JustAccelerate();
                    }
                    GetPlayerShip().GetMotionController().DoRCSMoveTowards(toLocator, hyperspaceWaypoint.GetShipLocatorEnterHyperspace().position);
                }
                else
                {
                    GetPlayerShip().GetMotionController().AimTowardsOrbit(GetNavigationObject().transform.position, 100f, 150f, GetNavigationObject(), true, toLocator, false);
                }
            }
        }
        else
        {
            GetPlayerShip().GetMotionController().AimTowardsOrbit(GetNavigationObject().transform.position, 200f, 300f, GetNavigationObject(), false, GetPlayerShip().transform.forward, false);
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
