/*
 * Take-off instruction that cannot be cancelled. DoBegin locks controls, hides the UI and starts
 * the tracking animation that carries the ship. It also plays the landing-gear take-off and the
 * engine start sound. Run then waits until that animation stops. DoFinish hands control back: it
 * sets normal flight, clears the landed station, switches to the interior camera, ends the
 * tracking animation and unlocks tagging. Clearing the station also marks the ship as having taken
 * off.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class PlayerShipMotionInstructionTakeOff : PlayerShipMotionInstructionBase
{
	private Transform m_targetPosition;

	private bool m_hasStarted;

	private PlayerShipTrackingAnimation m_trackingAnim;

	private float m_animationDelay = 5f;

	public PlayerShipMotionInstructionTakeOff(ShipSystems shipSystems, PlayerShipTrackingAnimation trackAnim)
		: base(shipSystems)
	{
		m_trackingAnim = trackAnim;
	}

	public override bool CanCancel()
	{
		return false;
	}

	public override void DoCancel()
	{
	}

	public override void DoBegin()
	{
		JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(block: true);
		JalreFen.Singleton<ContextControl>.Instance.SetHideUI(hide: true);
		m_trackingAnim.StartAnim(0);
		GetPlayerShip().GetLandingGearAnimationController().PlayTakeOff();
		WingroveRoot.Instance.PostEventGO("PLAYERSHIP_ENGINE_START", GetPlayerShip().GetAudioVoice().GetAudioVoiceTarget());
		GetPlayerShip().GetAudioRefresh().Refresh();
	}

	public override void DoFinish()
	{
		JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(block: false);
		JalreFen.Singleton<ContextControl>.Instance.SetHideUI(hide: false);
		GetPlayerShip().GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.NormalFlight);
		GetPlayerShip().GetNavigationSystem().SetLandedAt(null);
		GetPlayerShip().GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Interior);
		m_trackingAnim.EndAnim();
		JalreFen.Singleton<ContextControl>.Instance.LockTaggingMode(locked: false);
	}

	public override InstructionBaseRunResult Run()
	{
		// Completion depends only on whether the tracking animation's Animation component is still
		// playing.
		if (m_trackingAnim.IsActive())
		{
			return InstructionBaseRunResult.IsStillRunning;
		}
		return InstructionBaseRunResult.IsFinished;
	}
}
