/*
 * Moves an avatar away from alarms. On begin it leaves any station it is at. Each run then walks
 * toward a randomly chosen room that is not showing an alert, choosing again whenever that room
 * starts alerting. It finishes once the avatar has spent over 5 seconds in rooms without an alert,
 * or when no alert-free room exists.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharacterInstructionDoRunAwayFromAlarm : CharacterInstructionBase {
    private float m_timeInRoom;
    private ShipRoomArea m_targetRoom;
    public CharacterInstructionDoRunAwayFromAlarm(CharacterAvatar avatar) : base(avatar) {
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
    }
    public override void DoBegin() {
        if (GetAvatar().GetInMissionController().GetCurrentStation() != null) {
            GetAvatar().GetInMissionController().LeaveStation(GetAvatar().GetInMissionController().GetCurrentStation(), false, false);
        }
        m_timeInRoom = 0.0f;
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        // Time builds up only while the avatar's current room is calm, and it is not reset in an
        // alerting room, so the 5 seconds need not be continuous.
        if (!GetAvatar().GetMovementController().GetRoomArea().IsShowingAlert()) {
            m_timeInRoom += Time.deltaTime;
            if (m_timeInRoom > 5.0f) {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        // A new target is chosen on the first run and whenever the current target starts showing
        // an alert.
        if (m_targetRoom == null || m_targetRoom.IsShowingAlert()) {
            ShipRoomArea[] allRooms = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup().GetAllRooms();
            List<ShipRoomArea> freeRooms = new List<ShipRoomArea>();
            foreach (ShipRoomArea area in allRooms) {
                if (!area.IsShowingAlert()) {
                    freeRooms.Add(area);
                }
            }
            if (freeRooms.Count == 0) {
                m_targetRoom = null;
                return InstructionBaseRunResult.IsFinished;
            }

            // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
            // picked.
            m_targetRoom = freeRooms[Random.Range(0, freeRooms.Count)];
        }
        if (m_targetRoom != null) {
            // The room position is converted to a nav mesh point before finding a path. The walk's
            // finished result is ignored, so the avatar waits at the room until the timer ends the
            // instruction.
            CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(ContextControl.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_targetRoom.GetRoomPosition()), null);
            GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false);
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
