/*
 * Steers a cruiser each frame and never finishes on its own. It takes the area central point
 * nearest the player as home and flies back toward it when it is over 700 units away. Otherwise it
 * heads for the enemy cluster scored by size and closeness to both itself and home. When no
 * cluster scores, it orbits the player for ten seconds before choosing again.
 */
using UnityEngine;

/// <summary>
/// Cruiser Booster and Racer logic
/// </summary>
public class NonPlayerShipInstructionCruiserPositioning : NonPlayerShipInstructionBase
{
    // Fields

    [SerializeField]
    private NonPlayerShip m_ship;
  
    //Private variables
    private bool m_shouldRecentreAim;
    private float m_orbitTime;

    //Methods Public
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
    }

    /// <summary>
    /// Picks the central point closest to the player's ship; an empty array gives Vector3.zero.
    /// </summary>
    private Vector3 GetNearestCentre()
    {
        Vector3[] optionsPositions = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetCentralPoint();

        float distBest = float.MaxValue;
        Vector3 positionBest = Vector3.zero;

        foreach(Vector3 opt in optionsPositions)
        {
            Vector3 deltaOpt = opt - JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
            if(deltaOpt.magnitude < distBest)
            {
                positionBest = opt;
                distBest = deltaOpt.magnitude;
            }
        }

        return positionBest;
    }

    private void DoAggressivePositioning()
    {
        float bestVal = 0.0f;
        int bestIndex = -1;
        Vector3[] cc = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClustering();
        //Receive the integers of how many are in each of the above options
        int[] counts = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClusterCount();

        Vector3 homePos = GetNearestCentre();

        Vector3 deltaHome = homePos - base.transform.position;

        // Recentring starts beyond 700 units and stops only within 400, so the ship does not flip
        // modes around one threshold.
        if(deltaHome.magnitude > 700.0f)
        {
            m_shouldRecentreAim = true;
        }

        if(m_shouldRecentreAim)
        {
            m_ship.GetMovementBehaviour().DoFlyInDirection(deltaHome.normalized, 1.0f);
            if(deltaHome.magnitude < 400.0f)
            {
                m_shouldRecentreAim = false;
            }
        }
        else
        { 
            for (int i = 0; i < cc.Length; ++i)
            {
                Vector3 deltaPos = cc[i] - base.transform.position;
                Vector3 deltaSubPos = cc[i] - homePos;

                // Each factor falls linearly from 1 at distance 0 to 0 at 800 or more; a 10-ship
                // cluster 400 from us and 200 from home scores 10 × 0.5 × 0.75 = 3.75.
                float distAttenuateHome = 1.0f - Mathf.Clamp01(deltaPos.magnitude / 800.0f);
                float distAttenuateSub = 1.0f - Mathf.Clamp01(deltaSubPos.magnitude / 800.0f);
                float val = counts[i] * distAttenuateHome * distAttenuateSub;

                // Since bestVal starts at 0, a cluster needs a positive score to win.
                if(val > bestVal && deltaPos.magnitude > 300.0f)//ignore clusters that are already up close to us
                {
                    bestVal = val;
                    bestIndex = i;
                }
            }

            // The orbit timer is checked after scoring, so clusters are ignored until its ten
            // seconds run out.
            if(m_orbitTime > 0.0f)
            {
                m_orbitTime -= Time.deltaTime;
                m_ship.GetMovementBehaviour().DoOrbit(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position,
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity(), 300.0f, 400.0f, 0.5f);
                return;
            }


            if (bestIndex == -1)
            {
                m_orbitTime = 10.0f;
                m_ship.GetMovementBehaviour().DoOrbit(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position,
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity(), 300.0f, 400.0f, 0.5f);
                return;
            }
            
            Vector3 delta0 = cc[bestIndex] - base.transform.position;
            // Turns only when the cluster is more than 60 degrees off the nose; otherwise no
            // movement call is made this frame.
            if (Vector3.Dot(delta0.normalized, base.transform.forward) < 0.5f)
            {
                m_ship.GetMovementBehaviour().DoFlyInDirection(delta0, 0.5f);
            }
        }
    }

    public override InstructionBaseRunResult Run()
    {        
        DoAggressivePositioning();

        return InstructionBaseRunResult.IsStillRunning;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }
}
