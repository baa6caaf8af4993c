/*
 * Pulls a docked ship away from the player ship towards a point offset from it, then raises
 * OnDockRelease and finishes. The alignment booking in m_sharedDockingStatus is returned on
 * cancel, on finish and when the runner is disabled. The soft collider is turned back on only when
 * the undock finishes.
 */
using System;
using UnityEngine;

public class NonPlayerShipInstructionUndockFromPlayer : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private Vector3 m_alignVector;
    [SerializeField]
    private NonPlayerShipAlignmentBookingShare m_sharedDockingStatus;
    
    public event Action OnDockRelease;

    private float m_time;
    
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_time = 0f;
    }

    public override void OnRunnerDisabled()
    {
        m_sharedDockingStatus.ReturnCurrentAlignment();
    }

    public override void DoCancel()
    {
        m_sharedDockingStatus.ReturnCurrentAlignment();
    }

    public override void DoFinish()
    {
        m_ship.GetSoftCollider().SetSoftColliderEnabled(true);
        m_sharedDockingStatus.ReturnCurrentAlignment();
    }

    public override InstructionBaseRunResult Run()
    {
        TargetIdentifier player = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        // MultiplyVector rotates m_alignVector into the player's frame without moving it, so the
        // target stays at the same spot relative to the player as the player turns.
        Vector3 worldAlign = (player.GetPosition() + player.transform.localToWorldMatrix.MultiplyVector(m_alignVector));
        m_ship.GetMovementBehaviour().DoAlign(worldAlign, player.GetVelocity(), 25f, 0f, 100f, player.transform.forward, player, false, 2f);
        Vector3 toUs = worldAlign - transform.position;
        m_time += Time.deltaTime;
        // Either getting within 25 units or 2.5 seconds passing ends the undock, so it cannot
        // stall on a point it can't reach.
        if (toUs.magnitude < 25f || m_time > 2.5f)
        {
            if (OnDockRelease != null)
            {
                OnDockRelease();
            }
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
