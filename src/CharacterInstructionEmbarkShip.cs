/*
 * Embarks an avatar into the ship as a passenger. The first run blocks the cargo bay door breach
 * and requests the door open, pushes a feature-block mask that blocks CCTV, blocks controls, hides
 * the UI, and forces CCTV on and locks it. It then looks for a passenger seat; if it finds one, it
 * warps the avatar to the passenger enter node, locks movement, and queues an enter-from-docked
 * move followed by interacting with the seat. The next run reports finished, and finish undoes the
 * first run's changes and sets the interior camera.
 */
using UnityEngine;

public class CharacterInstructionEmbarkShip : CharacterInstructionBase {
    private bool m_hasQueuedSubAction;
    private int m_index;
    GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_mask = new GameFeatureBlockSettings.GameFeatureBlockSettingsMask();
    public CharacterInstructionEmbarkShip(CharacterAvatar ca, int index) : base(ca) {
        m_index = index;
    }
    public override bool CanCancel() {
        return false;
    }
    public override void DoBegin() {
        // The avatar stays nearly invincible from begin to finish, covering the whole boarding
        // sequence.
        GetAvatar().GetHealthState().SetNearlyInvincible(true);
    }
    public override void DoFinish() {
        GetAvatar().GetHealthState().SetNearlyInvincible(false);
        GetAvatar().GetMovementController().UnlockMovementToDefault();
        ShipSystems s = ContextControl.Instance.GetShipSpawner().GetShipSystems();
        s.GetCargoBayDoor().SetBreachBlocked(false);
        s.GetCargoBayDoor().EndOpenRequest();
        // Pops the same mask object that Run pushed, so the push and the pop stay paired.
        GameFeatureBlockSettings.Instance.PopSettings(m_mask);
        ContextControl.Instance.SetBlockControls(false);
        ContextControl.Instance.SetHideUI(false);
        s.GetCCTV().SetLocked(false);
        // Matches the enabling call in Run, using the same second argument.
        s.GetCCTV().SetManuallyEnabled(false,4);
        s.GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Interior);
    }

    public override InstructionBaseRunResult Run() {
        // The flag makes the setup happen only once; the run after it reports finished.
        if (!m_hasQueuedSubAction) {
            ShipSystems s = ContextControl.Instance.GetShipSpawner().GetShipSystems();
            s.GetCargoBayDoor().SetBreachBlocked(true);
            s.GetCargoBayDoor().RequestOpen();
            m_mask.m_blockCCTV = true;
            GameFeatureBlockSettings.Instance.PushSettings(m_mask);
            ContextControl.Instance.SetBlockControls(true);
            ContextControl.Instance.SetHideUI(true);
            s.GetCCTV().SetManuallyEnabled(true,4);
            s.GetCCTV().SetLocked(true);
            PassengerSeatStation[] stations = s.GetShipStations().GetPassengerSeatStations();
            PassengerSeatStation targetStation = null;
            foreach(PassengerSeatStation station in stations) {
                // The first seat that offers this avatar an interaction and has no current
                // contracts is taken. If none qualifies, no sub-actions are queued, but the door,
                // CCTV and UI setup still happens.
                if(station.GetInteraction(GetAvatar()) != null && station.GetNumCurrentContracts() == 0) {
                    targetStation = station;
                    break;
                }
            }
            if (targetStation != null) {
                Vector3 targetSeatNavmeshPoint = s.WorldToNavMeshPoint(targetStation.transform.position);
                // Movement is unlocked before the warp and locked again after it, with null
                // arguments, so the warp can apply and the avatar is then held in place.
                GetAvatar().GetMovementController().UnlockMovementToDefault();
                Transform targetTransform = s.GetPassengerEnterTargetNode();
                Transform startingTransform = s.GetPassengerEnterNode();
                GetAvatar().GetMovementController().WarpToPosition(s.WorldToNavMeshPoint(startingTransform.position), startingTransform.rotation);
                GetAvatar().GetMovementController().LockMovement(null, null);
                // The enter move receives the target and start points, both converted to nav mesh
                // points, their two rotations, and the index given to the constructor.
                CharacterInstructioEnterFromDocked enter = new CharacterInstructioEnterFromDocked(GetAvatar(), s.WorldToNavMeshPoint(targetTransform.position), s.WorldToNavMeshPoint(startingTransform.position), targetTransform.rotation, startingTransform.rotation, m_index);
                GetAvatar().GetInstructionRunner().QueueSubAction(enter, this);
                //queue instructions to interact with the seat until mission is over.
                GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionInteractWithItem(GetAvatar(), targetStation.CreateContract(GetAvatar(),targetStation.GetInteraction(GetAvatar()))), this);
            }
            // This is set even when no seat was found, so the next run still finishes and DoFinish
            // restores the settings.
            m_hasQueuedSubAction = true;
            return InstructionBaseRunResult.IsStillRunning;
        } else {
            return InstructionBaseRunResult.IsFinished;
        }
    }
}
