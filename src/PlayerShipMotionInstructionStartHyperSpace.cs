/*
 * Ship motion instruction for entering hyperspace, which cannot be cancelled. DoBegin stops the
 * rumble mixer, posts the start sound and locks controls, tagging and UI. It then warps the ship
 * to the waypoint's entry locator, starts the hyperjump and skybox animations and picks the jump
 * music from the target area. Each frame, Run ramps ambient rumble along the supplied curve. After
 * one second it also tries to detach every crew member who is outside, and it finishes once the
 * hyperjump animation stops. DoFinish restarts the rumble mixer and ends the animation.
 */
using JalreFen;
using UnityEngine;

public class PlayerShipMotionInstructionStartHyperSpace : PlayerShipMotionInstructionBase
{
	private HyperspaceWaypoint m_waypoint;

	private AnimationCurve m_rumbleRamp;

	private float m_timeRunning;

	private float m_triedDetachCountdown = 1f;

	public PlayerShipMotionInstructionStartHyperSpace(ShipSystems shipSystems, HyperspaceWaypoint waypoint, AnimationCurve rumbleRamp)
		: base(shipSystems)
	{
		m_waypoint = waypoint;
		m_rumbleRamp = rumbleRamp;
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
		JalreFen.Singleton<RumbleMixer>.Instance.SetRunning(false);
		WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_START");
		GetPlayerShip().GetMotionController().SetHyperspaceRunning();
		JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(block: true);
		JalreFen.Singleton<ContextControl>.Instance.SetTaggingMode(to: false);
		JalreFen.Singleton<ContextControl>.Instance.LockTaggingMode(locked: true);
		JalreFen.Singleton<ContextControl>.Instance.SetHideUI(hide: true);
		GetPlayerShip().GetMotionController().WarpToPosition(m_waypoint.GetShipLocatorEnterHyperspace());
		JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().StartAnim(0);
		JalreFen.Singleton<SkyboxAnims>.Instance.PlayEnterHyperspace();
		AreaData targetArea = m_waypoint.GetTargetArea();
		bool hasObjectiveInTargetArea = false;
		// An in-progress objective tied to the target area overrides the area's own music hint
		// with the action track, and the method returns early.
		if (JalreFen.Singleton<ObjectiveManager>.Instance.DoAnyOutwardsMissionObjectivesRemain())
		{
			foreach (MissionObjective objective in JalreFen.Singleton<ObjectiveManager>.Instance.GetAllObjectives())
			{
				if (objective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.InProgress)
				{
					AreaData associatedArea = objective.GetAssociatedArea();
					if (associatedArea != null && associatedArea == targetArea)
					{
						hasObjectiveInTargetArea = true;
					}
				}
			}
		}
		if (hasObjectiveInTargetArea)
		{
			JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpAction();
			return;
		}
		// The hint comes from the AreaManager's information for the area, while the Human branch
		// splits further on the area's own hazardous setting; a hint outside these three cases
		// triggers no music.
		switch (JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(targetArea).GetMusicTypeHint())
		{
		case AreaData.AreaMusicTypeHint.Alien:
			JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpAlien();
			break;
		case AreaData.AreaMusicTypeHint.Human:
			switch (targetArea.GetHazardousInformation())
			{
			case AreaData.AreaMusicTypeHazardous.Hazardous:
				JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpHazardous();
				break;
			case AreaData.AreaMusicTypeHazardous.Safe:
				JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpGood();
				break;
			case AreaData.AreaMusicTypeHazardous.Standard:
				JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpStandard();
				break;
			}
			break;
		case AreaData.AreaMusicTypeHint.Mysterious:
			JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerHyperjumpMysterious();
			break;
		}
	}

	public override void DoFinish()
	{
		JalreFen.Singleton<RumbleMixer>.Instance.SetRunning(true);
		JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().EndAnim();
	}

	public override InstructionBaseRunResult Run()
	{
		// Detach attempts begin the frame after the one-second countdown drops below zero, then
		// repeat every frame until the animation ends.
		if (m_triedDetachCountdown < 0f)
		{
			var allCrew = JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
			foreach (CharacterAvatar characterAvatar in allCrew)
			{
				characterAvatar.GetMovementController().DetachIfOutside(ignoreConstraintRooms: true);
			}
		}
		m_triedDetachCountdown -= Time.deltaTime;
		// The curve is sampled before elapsed time advances, so the first frame reads it at time
		// 0; each value is clamped to 0..1.
		JalreFen.Singleton<ControllerRumble>.Instance.SetAmbientRumble(Mathf.Clamp01(m_rumbleRamp.Evaluate(m_timeRunning)));
		m_timeRunning += Time.deltaTime;
		if (JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().IsActive())
		{
			return InstructionBaseRunResult.IsStillRunning;
		}
		return InstructionBaseRunResult.IsFinished;
	}
}
