/*
 * Completes a hyperspace jump into a target area. DoBegin awards an achievement if an active,
 * non-fleeing enemy remains, posts the arrival audio event and switches area. It then warps the
 * ship to the new area's waypoint for the area just left and opens it, clears navigation, starts
 * the player hyperjump animation, counts the jump and plays the skybox exit. Run waits for that
 * animation to stop, and DoFinish restores UI, tagging and controls. It cannot be cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class PlayerShipMotionInstructionFinishHyperSpace : PlayerShipMotionInstructionBase {

    private AreaData m_targetArea;

    public PlayerShipMotionInstructionFinishHyperSpace (ShipSystems shipSystems, AreaData ad) : base (shipSystems) {
        m_targetArea = ad;
    }

    public override bool CanCancel() {
        return false;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
        bool enemyRemain = false;
        List<TargetIdentifier> enemies = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);
        foreach (TargetIdentifier ti in enemies) {
            // Enemies inactive in the hierarchy or fleeing mid-distance do not count; one
            // qualifying enemy is enough.
            if (ti.gameObject.activeInHierarchy && !ti.IsFleeingMidDistance()) {
                enemyRemain = true;
                break;
            }
        }

        if (enemyRemain) {
            JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("EscapeArtist"));
        }

        WingroveRoot.Instance.PostEvent("HYPERSPACE_ARRIVE");

        // Invoke to switch 
        AreaData exit = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
        // Change area first before pre-warping a hyperjump successful
        JalreFen.Singleton<AreaManager>.Instance.JumpToArea(m_targetArea);
        // Warp player ship to an incoming position after changing the area
        JalreFen.Singleton<AreaManager>.Instance.SetPlaceInformation(m_targetArea);

        // Force open the incoming hyperspace point (an entry into this new area)
        HyperspaceWaypoint hwp = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_targetArea).FindWaypoint(exit);
        // If the new area has no waypoint for the previous area, the ship is not warped and
        // nothing is opened; the rest of the arrival still runs.
        if (hwp != null) {
            // Passes the reverse of the waypoint's forward direction along with its incoming spawn
            // position.
            GetPlayerShip().GetMotionController().WarpToPosition(hwp.GetIncomingSpawnPosition(), -hwp.GetForwardDirection());

            // Now make the waypoint open
            hwp.SetState(HyperspaceWaypoint.State.Charged);
            hwp.InstantOpen();
        }


        // Reset ship navigation system
        GetPlayerShip().GetNavigationSystem().ClearAll();

        JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().StartAnim(1);

        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetJumpsCompleted().Increment();

        JalreFen.Singleton<SkyboxAnims>.Instance.PlayExitHyperspace();
    }

    public override void DoFinish() {
        GetPlayerShip().GetMotionController().FinishHyperspaceCharge();

        JalreFen.Singleton<TMPHyperSpaceFX>.Instance.SetAlpha(0f);
        JalreFen.Singleton<ContextControl>.Instance.SetHideUI(false);
        JalreFen.Singleton<ContextControl>.Instance.LockTaggingMode(false);
        JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(false);
        JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().EndAnim();
    }

    public override InstructionBaseRunResult Run() {
        // Finishes on the first call where the hyperjump rig is inactive, after which DoFinish
        // calls EndAnim on it.
        if (JalreFen.Singleton<PlayerShipAnims>.Instance.GetHyperjumpAnim().IsActive()) {
            return InstructionBaseRunResult.IsStillRunning;
        }

        return InstructionBaseRunResult.IsFinished;
    }
}
