/*
 * Circles the player ship at 50 to 150 units, passing the player's velocity to DoOrbit so the
 * orbit follows it. Finishes after m_maxTimeToOperate seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JalreFen;

public class NonPlayerShipInstructionOrbit : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private float m_maxTimeToOperate;

    private float m_time;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_time = 0f;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        var targetShip = TargetManager.Instance.GetPlayerShip();
        var getTargetDirection = targetShip.GetPosition() - this.transform.position;

        m_ship.GetMovementBehaviour().DoOrbit(targetShip.GetPosition(), targetShip.GetVelocity(), 50, 150, 1f);

        m_time += Time.deltaTime;

        // If m_maxTimeToOperate is left at 0, the instruction finishes on the first frame that
        // advances time.
        if(m_time > m_maxTimeToOperate)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
