/*
 * Steers the player ship while it has no other destination, picking one of three idle behaviours
 * on each call to Run. Run uses the stored idle mode only in normal flight, uses the standard
 * behaviour in stealth, and ends the instruction in any other motion state. Every behaviour pulls
 * the ship back towards the nearest area centre once it strays too far. The m_shouldRecentreAim
 * latch keeps that recentring going across calls. Defensive and aggressive modes otherwise score
 * enemy clusters and head for the best one; aggressive mode first chases a tagged enemy if no
 * cluster qualifies, and both drop to StandardIdle as a last resort. Standard mode also backs away
 * from major collisions, using m_avoidObstacle and the facing stored when the collision began.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class NavigationInstructionSectorIdle : NavigationInstructionBase {

    /// <summary>
    /// Latch set when the ship passes a mode's boundary distance and kept across calls, so
    /// recentring continues over several frames. It is shared by all three modes, so changing the
    /// mode mid-recentre keeps it set. Standard mode also clears it when a collision avoidance
    /// starts.
    /// </summary>
    private bool m_shouldRecentreAim;
    /// <summary>
    /// True while standard mode is turning away from a major collision; set on the first call where
    /// HasMajorCollision is true, cleared on the first call where it is false.
    /// </summary>
    private bool m_avoidObstacle;
    /// <summary>
    /// Ship forward direction captured when avoidance starts; the ship turns towards its opposite
    /// until the collision clears.
    /// </summary>
    private Vector3 m_obstacleStartFace;
    private ShipNavigationSystem.CurrentIdleMode m_currentIdleMode;


    public NavigationInstructionSectorIdle(ShipSystems shipSystems, ShipNavigationSystem.CurrentIdleMode idleMode) : base(shipSystems, null) {
        m_currentIdleMode = idleMode;
    }

    /// <summary>
    /// Lets the caller change behaviour on a running instruction; Run reads the mode afresh on
    /// every call.
    /// </summary>
    public void SetIdleMode(ShipNavigationSystem.CurrentIdleMode idleMode) {
        m_currentIdleMode = idleMode;
    }

    public override bool CanCancel() {
        return true;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
        
    }

    public override void DoFinish() {
        
    }

    /// <summary>
    /// Heads for the best-scoring enemy cluster and turns the ship so that its healthiest shield
    /// faces that cluster.
    /// </summary>
    public void DefensiveIdle() {
        float highest = 0f;
        int currentHighest = -1;

        Vector3[] clustering = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClustering();
        int[] clusterCounts = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClusterCount();
        Vector3 targetToCenter = GetNearestCentre();


        // Set on every defensive call before any branch, so the bonus applies whether the ship is
        // recentring or facing a cluster.
        GetPlayerShip().GetMotionController().SetHiddenEvasivenessBonus(0.1f);
            

        Vector3 targetPosition = targetToCenter - GetPlayerShip().transform.position;
        // Beyond 1000 units from the nearest centre the latch is set, and it stays set until the
        // ship is within 600. The 400-unit band stops the ship flipping between recentring and
        // cluster-chasing at the edge.
        if (targetPosition.magnitude > 1000f) {
            m_shouldRecentreAim = true;
        }
        if (m_shouldRecentreAim) {
            GetPlayerShip().GetMotionController().RotateToDirection(targetPosition.normalized);
            GetPlayerShip().GetMotionController().JustAccelerate();

            // Keep rotating to centre so that you don't waste time
            if (targetPosition.magnitude < 600f) {
                m_shouldRecentreAim = false;
            }
        }
        else {
            
            // clusterCounts is indexed with the same i, so it must have at least as many entries
            // as clustering.
            for (int i = 0; i < clustering.Length; i++) {
                Vector3 diff = clustering[i] - GetPlayerShip().transform.position;
                Vector3 diffFromCenter = clustering[i] - targetToCenter;
                float proxFactor = 1f - Mathf.Clamp01(diff.magnitude / 800f);
                float proxFactorAlt = 1f - Mathf.Clamp01(diffFromCenter.magnitude / 800f);
                // Each proximity falls linearly from 1 at distance 0 to 0 at 800 or more. For
                // example, 4 enemies 200 from the ship and 400 from the centre score 4 × 0.75 ×
                // 0.5 = 1.5.
                float combinedScore = clusterCounts[i] * proxFactor * proxFactorAlt;

                // Strict > against a starting value of 0 means only a positive score can win, so
                // zero-count clusters and clusters 800 or more from the ship or the centre are
                // never picked. The 75-unit minimum ignores a cluster the ship is already on top
                // of.
                if (combinedScore > highest && diff.magnitude > 75f) {
                    highest = combinedScore;
                    currentHighest = i;
                }
            }

            if (currentHighest == -1) {
                // Revert to Standard mode
                StandardIdle();
                return;
            }
            else {
                // Find out which shield is highest
                Vector3 dirToTarget = clustering[currentHighest] - GetPlayerShip().transform.position;


                // Ties keep the lowest shield index. If every shield is at zero health, shieldId
                // stays -1 and the default facing below is used.
                ShipShieldDamageable[] shields = GetPlayerShip().GetShields();
                int shieldId = -1;
                float shieldHighest = 0f;
                for (int i = 0; i < shields.Length; i++) {
                    float health = shields[i].GetNormalisedHealth();
                    if (health > shieldHighest) {
                        shieldHighest = health;
                        shieldId = i;
                    }
                }
                Vector3 dir = dirToTarget.normalized;
                // Default heading points directly away from the cluster; it is kept when no shield
                // was found or the best shield is none of the three directions checked below.
                Vector3 finalDir = -dir;
                    
                // Rotate to the direction so that the largest shield faces the clustering
                if (shieldId != -1) {
                    // Shield indexes are compared with the Direction enum's integer values, so the
                    // shields array order must match that enum.
                    if (shieldId == (int)ShipShieldDamageable.Direction.Strongpoint) {
                        // Closest
                        finalDir = dir;
                    }
                    else if (shieldId == (int)ShipShieldDamageable.Direction.Port) {
                        // Sideways
                        if (Vector3.Dot(GetPlayerShip().transform.right,dir.normalized) < Vector3.Dot(GetPlayerShip().transform.up,dir.normalized)) {
                            // Crossing the cluster direction with the ship's right or up axis
                            // gives a heading perpendicular to the cluster, turning a flank
                            // towards it. Which axis is used depends on comparing the two dot
                            // products.
                            finalDir = Vector3.Cross(dir,GetPlayerShip().transform.right);
                        }
                        else {
                            finalDir = Vector3.Cross(dir,GetPlayerShip().transform.up);
                        }

                    }
                    else if (shieldId == (int)ShipShieldDamageable.Direction.Starboard) {
                        // Sideways
                        if (Vector3.Dot(-GetPlayerShip().transform.right,dir.normalized) < Vector3.Dot(-GetPlayerShip().transform.up,dir.normalized)) {
                            finalDir = Vector3.Cross(dir,-GetPlayerShip().transform.right);
                        }
                        else {
                            finalDir = Vector3.Cross(dir,-GetPlayerShip().transform.up);
                        }

                    }
                }

                // Rotation is only requested while the heading is more than about 41 degrees off
                // forward (dot below 0.75), so small misalignments do not cause constant
                // re-steering.
                if (Vector3.Dot(finalDir.normalized,GetPlayerShip().transform.forward) < 0.75f) {
                    GetPlayerShip().GetMotionController().RotateToDirection(finalDir.normalized);
                }

                // We are ready to roll!
                GetPlayerShip().GetMotionController().JustAccelerate();


                Debug.DrawLine(GetPlayerShip().transform.position,clustering[currentHighest],Color.yellow);
                Debug.DrawLine(GetPlayerShip().transform.position,GetPlayerShip().transform.position + finalDir * 500f,new Color(1f,0.5f,0f));

            }

        }
    }

    /// <summary>
    /// Like the defensive mode, but points the nose straight at the chosen cluster and returns
    /// straight after a recentring step.
    /// </summary>
    public void AggressiveIdle() {
        float highest = 0f;
        int currentHighest = -1;

        Vector3[] clustering = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClustering();
        int[] clusterCounts = JalreFen.Singleton<TargetManager>.Instance.GetEnemyClusterCount();
        Vector3 targetToCenter = GetNearestCentre();

        // The speed check runs on every call; below 2, this method leaves the stations' accuracy
        // boosts as they are.
        if (GetPlayerShip().GetMotionController().GetVelocity().magnitude > 2f) {
            // Moving, donchano. Small aiming bonus. Should offset any penalty
            GetPlayerShip().GetShipStations().GetFrontWeaponStation().SetHiddenAccuracyBoost(0.075f);
            GetPlayerShip().GetShipStations().GetRearWeaponStation().SetHiddenAccuracyBoost(0.075f);
            GetPlayerShip().GetShipStations().GetRightWeaponStation().SetHiddenAccuracyBoost(0.075f);
            GetPlayerShip().GetShipStations().GetLeftWeaponStation().SetHiddenAccuracyBoost(0.075f);
        }


        // Try keeping the player towards the centre of the area
        Vector3 targetPosition = targetToCenter - GetPlayerShip().transform.position;
        // Same 1000/600 band as the defensive mode; the early return below means no cluster is
        // considered on a frame spent recentring.
        if (targetPosition.magnitude > 1000f) {
            m_shouldRecentreAim = true;
        }

        if (m_shouldRecentreAim) {
            GetPlayerShip().GetMotionController().RotateToDirection(targetPosition.normalized);
            GetPlayerShip().GetMotionController().JustAccelerate();

            // Keep rotating to centre so that you don't waste time
            if (targetPosition.magnitude < 600f) {
                m_shouldRecentreAim = false;
            }
            return;
        }
            
        // Try to aim at the greatest concentration of enemies nearest to the player
        for (int i = 0; i < clustering.Length; i++) {
            Vector3 diff = clustering[i] - GetPlayerShip().transform.position;
            Vector3 diffFromCenter = clustering[i] - targetToCenter;
            float proxFactor = 1f - Mathf.Clamp01(diff.magnitude / 800f);
            float proxFactorAlt = 1f - Mathf.Clamp01(diffFromCenter.magnitude / 800f);
            float combinedScore = clusterCounts[i] * proxFactor * proxFactorAlt;

            // A cluster within 150 units is ignored, twice the defensive minimum, so another
            // cluster or the fallback below takes over once the ship closes in.
            if (combinedScore > highest && diff.magnitude > 150f) {
                highest = combinedScore;
                currentHighest = i;
            }
        }
            
        // If there are no clusters, just aim:
        // 1) At a target - in order to hunt something down
        // 2) at the centre - in order to stay in the action
        if (currentHighest == -1) {
            List<TargetIdentifier> targets = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);
            // Find tagged target and go there
            TargetIdentifier taggedTarget = null;
            // Takes the first tagged enemy in list order; an empty list skips the search and goes
            // to StandardIdle.
            if (targets.Count != 0) {
                foreach (TargetIdentifier ti in targets) {
                    if (ti.IsTagged()) {
                        taggedTarget = ti;
                        break;
                    }
                }
            }
                
            if (taggedTarget != null) {
                Vector3 diff = taggedTarget.GetPosition() - GetPlayerShip().transform.position;
                // Turns only while the target is more than 60 degrees off forward (dot below 0.5),
                // but accelerates every call.
                if (Vector3.Dot(diff.normalized,GetPlayerShip().transform.forward) < 0.5f) {
                    GetPlayerShip().GetMotionController().RotateToDirection(diff.normalized);
                }
                GetPlayerShip().GetMotionController().JustAccelerate();
            }
            else {
                StandardIdle();
            }
            return;
        }
        else {
            // We have a concentration center, aim at it
            Vector3 diff = clustering[currentHighest] - GetPlayerShip().transform.position;
            if (Vector3.Dot(diff.normalized,GetPlayerShip().transform.forward) < 0.5f) {
                GetPlayerShip().GetMotionController().RotateToDirection(diff.normalized);
            }
            GetPlayerShip().GetMotionController().JustAccelerate();

            Debug.DrawLine(GetPlayerShip().transform.position,clustering[currentHighest],Color.yellow);
        }

    }


    /// <summary>
    /// Returns the central point closest to the ship as a position; ties keep the earlier point,
    /// and with no central points it returns the world origin.
    /// </summary>
    private Vector3 GetNearestCentre() {
        Vector3[] possibleCentres = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetCentralPoint();

        float smallest = float.MaxValue;
        Vector3 dir = Vector3.zero;
        foreach (Vector3 pos in possibleCentres) {
            Vector3 shipToCenter = pos - GetPlayerShip().transform.position;
            if (shipToCenter.magnitude < smallest) {
                dir = pos;
                smallest = shipToCenter.magnitude;
            }
        }


        return dir;
    }

    /// <summary>
    /// Repeats the nearest-centre search inline, then layers recentring, collision avoidance and
    /// constant acceleration.
    /// </summary>
    public void StandardIdle() {


        // Try keeping the player towards the centre of the area
        Vector3[] possibleCentres = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetCentralPoint();

        // Find closest centre
        float smallest = float.MaxValue;
        Vector3 dir = Vector3.zero;
        foreach (Vector3 pos in possibleCentres) {
            Vector3 shipToCenter = pos - GetPlayerShip().transform.position;
            if (shipToCenter.magnitude < smallest) {
                dir = pos;
                smallest = shipToCenter.magnitude;
            }
        }

        Vector3 targetPositionX = dir - GetPlayerShip().transform.position;
        float boundaryDist = 750f;
        // With exactly two central points the boundary shrinks from 750 to 500, so the ship turns
        // back sooner.
        if (possibleCentres.Length == 2) {
            boundaryDist = 500f;
        }
        if (targetPositionX.magnitude > boundaryDist) {
            m_shouldRecentreAim = true;
        }

        // Recentring is suspended while avoiding an obstacle. The latch clears once the ship's
        // forward is within about 37 degrees of pointing directly away from the centre (dot below
        // -0.8).
        if (m_shouldRecentreAim && !m_avoidObstacle) {
            GetPlayerShip().GetMotionController().RotateToDirection(targetPositionX.normalized);
            if (Vector3.Dot(GetPlayerShip().transform.forward,targetPositionX.normalized) < -0.8f) {
                m_shouldRecentreAim = false;
            }
        }

        // Collision handling runs after the recentring step. Starting an avoidance clears the
        // recentring latch and records the facing; while the collision lasts, the ship turns
        // towards the opposite of that facing.
        bool majorCollision = GetPlayerShip().GetSoftCollider().HasMajorCollision();
        if (!m_avoidObstacle) {
            if (majorCollision) {
                m_shouldRecentreAim = false;
                m_avoidObstacle = true;
                m_obstacleStartFace = GetPlayerShip().transform.forward;
            }
        }
        else {
            if (majorCollision) {
                GetPlayerShip().GetMotionController().RotateToDirection(-m_obstacleStartFace.normalized);
            }
            else {
                m_avoidObstacle = false;
            }
        }

        // Accelerates on every call, whichever branch ran.
        GetPlayerShip().GetMotionController().JustAccelerate();


    }

    /// <summary>
    /// Only normal flight and stealth keep the instruction alive. Stealth ignores the idle mode. A
    /// mode matching none of the three cases steers nothing but still reports running.
    /// </summary>
    public override InstructionBaseRunResult Run() {
        if (GetPlayerShip().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight) {
            switch (m_currentIdleMode) {
            case ShipNavigationSystem.CurrentIdleMode.Standard:
                StandardIdle();
                break;
            case ShipNavigationSystem.CurrentIdleMode.Defensive:
                DefensiveIdle();
                break;
            case ShipNavigationSystem.CurrentIdleMode.Aggressive:
                AggressiveIdle();
                break;
            }

            return InstructionBaseRunResult.IsStillRunning;
        }
        else if (GetPlayerShip().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.Stealth) {
            // Default to old behaviour for now
            StandardIdle();

            return InstructionBaseRunResult.IsStillRunning;
        }


        return InstructionBaseRunResult.IsFinished;

    }
}
