/*
 * Keeps an idle fighter cruising near the nearest central point of the current area, or flocking
 * on its wing lead when it is a non-lead wing member. It also times how long it has been idle and
 * calls the playlist's Flee once a limit passes. The limit depends on the target finder's state.
 * Other states never trigger a flee here. m_idleTime is never reset to zero; DoBegin only cuts it
 * to a third, so idle time carries over between runs.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;
using JalreFen;

public class NonPlayerShipInstructionIdle : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private TargetFinderFighter m_targetFinder;

    [SerializeField]
    private float m_fleeAfterNeverTargeted = 35f;

    [SerializeField]
    private float m_fleeAfterTargeted = 80f;

    [SerializeField]
    private NonPlayerShipStandardAIPlaylist m_playlist;

    [SerializeField]
    private FighterWingMember m_fighterWing;

    [SerializeField]
    private bool m_useWingFormation;
    [SerializeField]
    private bool m_canFlee = true;

    private float m_idleTime;

    private Vector3 m_centre;

    /// <summary>
    /// Latched on when the ship drifts beyond the buffer distance. It stays on until the facing
    /// test clears it, so the ship keeps heading back even after re-entering the buffer.
    /// </summary>
    private bool m_shouldRecentreAim;

    /// <summary>
    /// Linear scan for the closest central point. Ties keep the first point found, and an empty
    /// array returns Vector3.zero.
    /// </summary>
    private Vector3 GetNearestCentre()
    {
        var centralPoints = AreaManager.Instance.GetCurrentAreaInformation().GetCentralPoint();
        float currentNearest = float.MaxValue;
        Vector3 nearestCentre = Vector3.zero;

        foreach (var eachCentre in centralPoints)
        {
            var dif = eachCentre - m_ship.transform.position;
            if (dif.magnitude < currentNearest)
            {
                nearestCentre = eachCentre;
                currentNearest = dif.magnitude;
            }
        }

        return nearestCentre;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_centre = GetNearestCentre();
        // For example, 60 seconds of accumulated idle time becomes 19.8 when the instruction
        // begins again.
        m_idleTime *= 0.33f;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public void StandardIdle()
    {
        var centralPoints = AreaManager.Instance.GetCurrentAreaInformation().GetCentralPoint();
        var dif = GetNearestCentre() - m_ship.transform.position;
        // The buffer is 750 units, shrinking to 500 when the area has exactly two central points.
        float bufferSize = 750;

        if (centralPoints.Length == 2)
        {
            bufferSize = 500;
        }

        if (dif.magnitude > bufferSize)
        {
            m_shouldRecentreAim = true;
        }

        if (m_shouldRecentreAim)
        {
            m_ship.GetMovementBehaviour().DoFlyInDirection(dif.normalized, .5f);

            // Clears the latch once the ship's forward and the direction to the centre are more
            // than about 143 degrees apart (dot below -.8).
            if (Vector3.Dot(this.transform.forward, dif.normalized) < -.8f)
            {
                m_shouldRecentreAim = false;
            }
        }
        else
        {
            var getTargetShip = TargetManager.Instance.GetPlayerShip();
            var dot = Vector3.Dot((getTargetShip.transform.position - this.transform.position).normalized, this.transform.forward);

            // If the player ship is within about 26 degrees ahead (dot above .9), the ship flies
            // in its reverse direction instead of forward.
            if(dot > 0.9f)
            {
                m_ship.GetMovementBehaviour().DoFlyInDirection(-this.transform.forward, .5f);
                return;
            }

            m_ship.GetMovementBehaviour().DoFlyInDirection(this.transform.forward, .5f);
        }

    }

    public override InstructionBaseRunResult Run()
    {
        m_idleTime += Time.deltaTime;

        // Only non-lead members of a wing flock to the lead, passing 75 and 150 to DoFlock. The
        // lead and wingless setups use StandardIdle.
        if (m_useWingFormation && m_fighterWing.GetFighterWing().GetLeadMember() != m_fighterWing)
        {
            var leadMember = m_fighterWing.GetFighterWing().GetLeadMember();
            m_ship.GetMovementBehaviour().DoFlock(leadMember.transform.position, leadMember.transform.forward, leadMember.GetVelocity(), 75f, 150f);
        }
        else
        {
            StandardIdle();
        }

        if (m_canFlee)
        {
            // FoundPreviously uses the longer targeted limit and NeverSeen the shorter one. Flee
            // is called again on every later frame while the limit is exceeded.
            if (m_targetFinder.GetTargetState() == TargetFinderFighter.CurrentState.FoundPreviously)
            {
                if (m_idleTime > m_fleeAfterTargeted)
                {
                    m_playlist.Flee();
                }
            }

            if (m_targetFinder.GetTargetState() == TargetFinderFighter.CurrentState.NeverSeen)
            {
                if (m_idleTime > m_fleeAfterNeverTargeted)
                {
                    m_playlist.Flee();
                }
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
