using UnityEngine;

/// <summary>
/// Ambient Idle, to be done whenever we dont have direct orders in missions
/// </summary>
public class NonPlayerShipInstructionAmbientInMission : NonPlayerShipInstructionBase
{
    //Varibles

    [SerializeField]
    private NonPlayerShip m_ship;

    //How close the player can get to us while any wings we're part of still exist 
    [SerializeField]
    private float m_minDistanceFromPlayer;

    //If part of a wing set this up. Used to coordinate things like joining back up after flying away.
    [SerializeField]
    private FighterWingMember m_fighterWingDetails;

    //The range for how close the wing needs to be to allow flying away again.
    [SerializeField]
    private float m_maxDistFromWingLeaderWhileJoining;

    //Because we dont have a simple orbit yet
    private bool m_setUp = false;

    /// <summary>
    /// Orbit height and radius are captured from the first DoBegin only, so later re-begins keep
    /// the original orbit.
    /// </summary>
    private float m_currentY;
    private float m_currentOrbitSize;
    private float m_flyAwayTime;
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        if(!m_setUp)
        {
            m_currentY = base.transform.position.y;

            Vector3 currentDelta = base.transform.position;
            currentDelta.y = 0.0f;
            // Radius is the horizontal distance from the world origin, e.g. position (300, 40,
            // 400) gives 500 and an orbit band of 450 to 550.
            m_currentOrbitSize = currentDelta.magnitude;

            m_setUp = true;
        }
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        ShipSystems playership = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        FighterWingMember lead = m_fighterWingDetails != null ? m_fighterWingDetails.GetFighterWing().GetLeadMember() : null;
        
        
        // Only the wing leader (or a ship with no wing) steers by the player; every other member just flocks to the leader.
        if (lead == m_fighterWingDetails)
        {
            //We are the leader, this is the idle form of this
            Vector3 deltaPlayerShip = playership.transform.position - base.transform.position;

            // While the timer runs the leader keeps fleeing even once it is past the minimum
            // distance, so it does not flip back to orbiting at the boundary.
            if (m_flyAwayTime > 0.0f)
            {
                m_ship.GetMovementBehaviour().DoFlyAway(playership.transform.position, 1.0f);

                m_flyAwayTime -= Time.deltaTime;
            }
            else if (deltaPlayerShip.magnitude < m_minDistanceFromPlayer)
            {
                m_ship.GetMovementBehaviour().DoFlyAway(playership.transform.position, 1.0f);

                // Entering too close starts a fixed five second fly-away.
                m_flyAwayTime = 5.0f;
            }
            else
            {
                //I do not have a nice spline controller yet so this is a poor bodge of flying 
                //where I get our 'height' then keep the average distance from the center within +/- 50
                m_ship.GetMovementBehaviour().DoOrbit(new Vector3(0.0f, m_currentY, 0.0f), Vector3.zero, m_currentOrbitSize - 50.0f, m_currentOrbitSize + 50.0f, 0.5f);
            }
            
        }
        else
        {
            //Join up back to our wing
            m_ship.GetMovementBehaviour().DoFlock(lead.transform.position, lead.transform.forward, lead.GetVelocity(), m_maxDistFromWingLeaderWhileJoining * 0.25f, m_maxDistFromWingLeaderWhileJoining);
        }
        


        return InstructionBaseRunResult.IsStillRunning;
    }
}
