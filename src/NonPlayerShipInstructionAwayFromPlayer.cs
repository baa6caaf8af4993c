using UnityEngine;

/// <summary>
/// Flying Away from Player 
/// </summary>
public class NonPlayerShipInstructionAwayFromPlayer : NonPlayerShipInstructionBase
{
    //Variables

    [SerializeField]
    private NonPlayerShip m_ship;

    //If we are further than this after the wait time we finish and go back to idle
    [SerializeField]
    private float m_minRangeToReach;

    //If we get further than this we finish regardless of the time
    [SerializeField]
    private float m_maxRangeToReach = 800.0f;

    //Minimum time before we can finish by reaching the min range
    [SerializeField]
    private float m_maxTimeToOperate;

    //How much we bias the flight direction towards straight up/down. 1.0 == fully up/down, 0.0 == no vertical bias
    [SerializeField]
    private float m_verticalBalance = 0.75f;

    [SerializeField]
    private bool m_useWingLogic;

    [SerializeField]
    private FighterWingMember m_wingDetails;

    [SerializeField]
    private float m_preFlockTime = 3.0f;

    //Chance that we base our direction on the player's facing instead of the direction to the player
    [SerializeField]
    private float m_biasInFrontOfPlayerChance;

    private float m_time;
    private Vector3 m_targetDirection;

    //Public Methods
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        // Picks between steering off the player's facing or off the line towards the player.
        bool goHorizontal = Random.Range(0.0f, 1.0f) < m_biasInFrontOfPlayerChance;

        m_time = 0.0f;
        TargetIdentifier playership = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        if (!goHorizontal)
        {

            Vector3 position1 = playership.GetPosition() - base.transform.position;
            float random1 = Random.Range(0.0f, m_verticalBalance);
            // The lerp tilts the direction toward vertical by a random amount up to the vertical
            // balance; scaling by 2000 places the target point far beyond the player.
            Vector3 Y_axisOrbitPlus1000 = Vector3.Lerp(position1.normalized, Vector3.up, random1) * 2000.0f;
            Vector3 Y_axisOrbitMinus1000 = Vector3.Lerp(position1.normalized, -Vector3.up, random1) * 2000.0f;

            //Use whichever one is further from the direction to the player
            if (Vector3.Dot(Y_axisOrbitPlus1000.normalized, position1.normalized) > Vector3.Dot(Y_axisOrbitMinus1000.normalized, position1.normalized))
                m_targetDirection = playership.GetPosition() + Y_axisOrbitMinus1000 - m_ship.transform.position;
            else
                m_targetDirection = playership.GetPosition() + Y_axisOrbitPlus1000 - m_ship.transform.position;
        }
        else
        {
            Vector3 forward1 = playership.transform.forward;
            // Sideways offset of at most 0.2 of the player's right vector.
            float random1 = Random.Range(-0.2f, 0.2f);
            //Shift slightly to the left or right of the player's facing
            forward1 += playership.transform.right * random1;

            // Vertical tilt in this branch is limited to a quarter of the vertical balance.
            float random2 = Random.Range(0.0f, m_verticalBalance * 0.25f);
            Vector3 Y_axisOrbitPlus1000 = Vector3.Lerp(forward1.normalized, Vector3.up, random2) * 2000.0f;
            Vector3 Y_axisOrbitMinus1000 = Vector3.Lerp(forward1.normalized, -Vector3.up, random2) * 2000.0f;


            //Use whichever one is further from the player's facing
            if (Vector3.Dot(Y_axisOrbitPlus1000.normalized, forward1.normalized) > Vector3.Dot(Y_axisOrbitMinus1000.normalized, forward1.normalized))
                m_targetDirection = playership.GetPosition() + Y_axisOrbitMinus1000 - m_ship.transform.position;
            else
                m_targetDirection = playership.GetPosition() + Y_axisOrbitPlus1000 - m_ship.transform.position;

        }
        // Marks the wing as formed, so members can later detect when the formation has broken.
        if (m_useWingLogic)
        {
            m_wingDetails.SetStateIfLeader(FighterWing.WingFormationState.Formed);
        }

    }

    public override void DoCancel()
    {

    }

    //Nothing needs to happen here
    public override void DoFinish()
    {

    }

    //If we've arrived return InstructionBaseRunResult.IsFinished;
    public override InstructionBaseRunResult Run()
    {

        TargetIdentifier playership = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        Vector3 deltaPlayerShip = playership.GetPosition() - base.transform.position;
        // Inside 150 units, the ship always flies straight away, and none of the finish checks
        // below run.
        if (deltaPlayerShip.magnitude < 150.0f)
        {
            m_ship.GetMovementBehaviour().DoFlyAway(playership.GetPosition(), 1.0f);
        }
        else
        {
            bool canDoInstructionLogic = true;

            // Wing checks wait for the pre-flock time so the wing gets a chance to form before it
            // is judged.
            if (m_useWingLogic && m_time > m_preFlockTime)
            {
                FighterWing wing = m_wingDetails.GetFighterWing();
                FighterWingMember leader = wing.GetLeadMember();

                if (wing.GetFormationState() != FighterWing.WingFormationState.Formed)
                {
                    // A broken formation ends the instruction for every member.
                    return InstructionBaseRunResult.IsFinished;
                }
                else if (leader != m_wingDetails)
                {
                    // Followers flock to the leader and skip their own direction and finish tests.
                    canDoInstructionLogic = false;

                    m_ship.GetMovementBehaviour().DoFlock(leader.transform.position, leader.transform.forward, leader.GetVelocity(), 50.0f, 150.0f);
                }
            }

            // Time only advances while outside 150 units of the player.
            m_time += Time.deltaTime;

            if (canDoInstructionLogic)
            {
                //Go to the target for a bit

                //If the target direction is almost straight at the player,
                //the cross product turns it aside to give us a rotation
                if (Vector3.Dot(m_targetDirection.normalized, deltaPlayerShip.normalized) > 0.95f)
                {
                    // Crossing with up would give a near-zero vector when the direction is almost
                    // vertical, so right is used then instead.
                    if (Vector3.Dot(m_targetDirection.normalized, Vector3.up) < 0.95f)
                        m_targetDirection = Vector3.Cross(m_targetDirection, Vector3.up);
                    //else already almost straight up
                    else
                        m_targetDirection = Vector3.Cross(m_targetDirection, Vector3.right);

                }

                m_ship.GetMovementBehaviour().DoFlyInDirection(m_targetDirection, 1.0f);

                // Finish once past the minimum range after the wait time, or past the maximum
                // range at any time.
                if ((deltaPlayerShip.magnitude > m_minRangeToReach && m_time > m_maxTimeToOperate) || deltaPlayerShip.magnitude > m_maxRangeToReach)
                {
                    return InstructionBaseRunResult.IsFinished;
                }
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
