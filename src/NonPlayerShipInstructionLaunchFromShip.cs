/*
 * Pushes the ship straight along its forward axis at full speed for m_launchTime seconds with its
 * soft collider disabled. DoFinish and DoCancel turn the collider back on. CanCancel returns
 * false, so this launch is meant to run to completion.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionLaunchFromShip : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private float m_launchTime = 2f;

    private float m_timer;

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoBegin()
    {
        m_timer = m_launchTime;
        m_ship.GetSoftCollider().SetSoftColliderEnabled(false);
    }

    public override void DoCancel()
    {
        m_ship.GetSoftCollider().SetSoftColliderEnabled(true);
    }

    public override void DoFinish()
    {
        m_ship.GetSoftCollider().SetSoftColliderEnabled(true);
    }

    public override InstructionBaseRunResult Run()
    {        
        m_ship.GetMovementBehaviour().DoFlyInDirection(this.transform.forward, 1f);

        m_timer -= Time.deltaTime;

        // Finishes only when the countdown goes strictly below zero. With the 2-second default at
        // 60 frames per second, that is about 120 frames.
        if (m_timer < 0)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
