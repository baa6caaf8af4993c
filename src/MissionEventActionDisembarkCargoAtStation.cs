/*
 * Moves the cargo held in the ship's tractor beam onto a station as a short scripted sequence. The
 * coroutine opens the cargo bay, shows CCTV view 4, blocks the CCTV feature, disables controls and
 * hides the UI. The station's tractor effects then follow the cargo while it slides to a target
 * transform. It then undoes each of those steps and hides the cargo a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionEventActionDisembarkCargoAtStation : MissionEventAction
{
    [SerializeField] private LandableStation m_station;
    [SerializeField] private Transform m_lerpToTargetTransform;
    [SerializeField] private float m_lerpTime;

    public override void PerformAction()
    {
        StartCoroutine(DisembarkCargo());
    }

    private IEnumerator DisembarkCargo()
    {
        ShipSystems ship = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        // Breach blocking is set before the open request and cleared after the open request ends,
        // so the door opens for the handover without counting as a breach.
        ship.GetCargoBayDoor().SetBreachBlocked(true);
        ship.GetCargoBayDoor().RequestOpen();

        ship.GetCCTV().SetManuallyEnabled(true, 4);
        ship.GetCCTV().SetLocked(true);

        // The same mask instance is pushed here and popped at the end, so the push and pop match.
        GameFeatureBlockSettings.GameFeatureBlockSettingsMask blockFeatureMask = new GameFeatureBlockSettings.GameFeatureBlockSettingsMask();
        blockFeatureMask.m_blockCCTV = true;

        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(blockFeatureMask);
        JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(true);
        JalreFen.Singleton<ContextControl>.Instance.SetHideUI(true);

        // Takes the transform before clearing the beam's blocking item below, since that item is
        // the only reference to the cargo.
        Transform cargoTransform = ship.GetTractorBeam().GetBlockingItem().transform;

        foreach (var tractorEffect in m_station.GetTractorEffects())
        {
            tractorEffect.TrackTransform(cargoTransform);
        }
        ship.GetTractorBeam().SetBlockingItem(null);

        float t = 0.0f;
        Vector3 initialPos = cargoTransform.position;
        // Lerp clamps at 1, so an overshooting final frame lands exactly on the target; with a
        // lerp time of 0 the loop is skipped and the reparent below snaps it there.
        while (t < m_lerpTime)
        {
            yield return null;
            t += Time.deltaTime;
            cargoTransform.position = Vector3.Lerp(initialPos, m_lerpToTargetTransform.position, (t / m_lerpTime));
        }
        // Reparenting with a zero local position keeps the cargo fixed to the target even if that
        // transform moves.
        cargoTransform.parent = m_lerpToTargetTransform;
        cargoTransform.localPosition = Vector3.zero;

        foreach (var tractorEffect in m_station.GetTractorEffects())
        {
            tractorEffect.StopTracking();
        }

        ship.GetCargoBayDoor().SetBreachBlocked(false);
        ship.GetCargoBayDoor().EndOpenRequest();

        ship.GetCCTV().SetLocked(false);
        ship.GetCCTV().SetManuallyEnabled(false, 4);
        // Returns the camera to interior view after the CCTV is released.
        ship.GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Interior);

        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(blockFeatureMask);
        JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(false);
        JalreFen.Singleton<ContextControl>.Instance.SetHideUI(false);

        // Waits one frame after restoring controls and UI before deactivating the cargo.
        yield return null;
        cargoTransform.gameObject.SetActive(false);
    }
}
