/*
 * Walks a crew member to the ship's cargo bay door and disembarks it at the place where the ship
 * has landed. Each Run first checks that the ship is landed and finishes early if not. It then
 * asks the door to open once the avatar is within 2 units and walks to the door's nav mesh point.
 * Within 0.2 units of that point, it ends the door request and disembarks.
 */
using UnityEngine;
using UnityEngine.AI;

public class CharacterInstructionDisembarkShip : CharacterInstructionBase
{
    private bool m_openedDoor = false;
    private const float c_doorOpenDistance = 2f;

    public CharacterInstructionDisembarkShip(CharacterAvatar ca) : base(ca)
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor();

        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() != PlayerShipMotionControl.CurrentShipState.Landed)
        {
            // m_openedDoor pairs each RequestOpen with one EndOpenRequest, so a ship leaving the
            // landed state mid-walk releases the door request only if it was made.
            if (m_openedDoor)
            {
                m_openedDoor = false;
                door.EndOpenRequest();
            }

            return InstructionBaseRunResult.IsFinished;
        }

        Vector3 doorPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor().transform.position;

        if (Vector3.Distance(doorPos, GetAvatar().transform.position) <= c_doorOpenDistance && !m_openedDoor)
        {
            m_openedDoor = true;
            door.RequestOpen();
        }

        Vector3 localDockingPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(doorPos);
        CharacterMovementController.WalkPath path = GetAvatar().GetMovementController().GetWalkPath(localDockingPos);

        if (GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(path, 0.2f, this))
        {
            m_openedDoor = false;
            door.EndOpenRequest();
            GetAvatar().GetMovementController().DisembarkShip(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt());
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
