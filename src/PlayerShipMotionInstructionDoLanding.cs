/*
 * Lands the ship at a station. DoBegin queues an orbit-to-alignment instruction around the related
 * object. Run pilots until navigation goes idle, and then either finishes (if not aligned) or
 * starts landing. Landing locks tagging off, may trigger music, switches to the Landing state and
 * plays gear and station animations at the nearest landing transform. Once started, the landing
 * cannot be cancelled and finishes when the station's animation stops. DoFinish then records the
 * landing and sets the Landed state.
 */
using UnityEngine;

public class PlayerShipMotionInstructionDoLanding : PlayerShipMotionInstructionBase {

    private Transform[] m_landingPositions;
    private Vector3[] m_alignments;
    private NavigationObject m_relatedObject;
    private LandableStation m_landingStation;

    /// <summary>
    /// Once true, CanCancel refuses and Run only waits for the station's landing animation to stop.
    /// </summary>
    private bool m_hasStartedAnimation;
    private float m_orbitSize;
    private MusicSelectionRuleTriggerName m_triggerName;


    public PlayerShipMotionInstructionDoLanding(ShipSystems shipSystems, Transform[] targetPositions, Vector3[] alignments, NavigationObject relatedObject, LandableStation ls, float orbitSize, MusicSelectionRuleTriggerName triggerName) : base (shipSystems) {
        m_triggerName = triggerName;
        m_landingStation = ls;
        m_relatedObject = relatedObject;
        m_alignments = alignments;
        m_landingPositions = targetPositions;
        m_orbitSize = orbitSize;
    }

    public override bool CanCancel() {
        return !m_hasStartedAnimation;
    }

    public override void DoCancel() {
        GetPlayerShip().GetNavigationSystem().ClearAll();
    }

    public override void DoBegin() {
        // The orbit band is 40 either side of orbitSize; for example, 200 gives 160 to 240, and
        // IsAligned uses the same 240 upper bound.
        GetPlayerShip().GetNavigationSystem().AddInstruction(new NavigationInstructionOrbitToAlignment(GetPlayerShip(), m_relatedObject, m_orbitSize - 40f, m_orbitSize + 40f, m_alignments),true);
    }

    public override void DoFinish() {
        // Landed is set only if the animation began; finishing earlier, as when misaligned, leaves
        // state and landing record unchanged. The landing camera is disabled unless the station is
        // a mission end.
        if (m_hasStartedAnimation) {
            GetPlayerShip().GetNavigationSystem().SetLandedAt(m_landingStation);
            // Note as navigation instruction... the Landed state is eternal until a track back to normal
            GetPlayerShip().GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.Landed);
            if (!m_landingStation.IsMissionEnd()) {
                m_landingStation.GetLandingAnimation().DisableLandingCamera();
            }
        }
    }

    /// <summary>
    /// True when the ship is inside orbitSize + 40 of the related object and the direction from
    /// object to ship is within about 5.7 degrees of one alignment (dot above 0.995). With no
    /// alignments, distance alone counts. Alignments should be unit vectors, since they are dotted
    /// with a normalised vector.
    /// </summary>
    private bool IsAligned() {
        Vector3 targetToShip = GetPlayerShip().transform.position - m_relatedObject.transform.position;
        if (targetToShip.magnitude < m_orbitSize + 40f) {
            if (m_alignments == null || m_alignments.Length == 0) {
                return true;
            }
            else {
                foreach (Vector3 alignment in m_alignments) {
                    if (Vector3.Dot(targetToShip.normalized, alignment) > 0.995f) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override InstructionBaseRunResult Run() {
        if (m_hasStartedAnimation) {
            if (!m_landingStation.GetLandingAnimation().IsActive()) {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else {
            // With the pilot station empty nothing is driven and the instruction just keeps
            // running.
            if (GetPlayerShip().GetShipStations().GetPilotStation().GetOccupiedBy() != null) {
                
                if (GetPlayerShip().GetNavigationSystem().IsIdle()) {
                    if (IsAligned()) {
                        
                        JalreFen.Singleton<ContextControl>.Instance.SetTaggingMode(false);
                        JalreFen.Singleton<ContextControl>.Instance.LockTaggingMode(true);
                        if (JalreFen.Singleton<ObjectiveManager>.Instance.HasReturnToBaseObjective()) {
                            JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_triggerName);
                        }

                        // Perform landing anim
                        GetPlayerShip().GetMotionController().SetState(PlayerShipMotionControl.CurrentShipState.Landing);
                        GetPlayerShip().GetLandingGearAnimationController().PlayLanding();

                        Transform target = null;
                        float smallest = float.MaxValue;
                        // Picks the landing transform nearest the ship; with an empty array,
                        // target stays null when passed to StartAnim.
                        foreach (Transform tr in m_landingPositions) {
                            float dist = (tr.position - GetPlayerShip().transform.position).magnitude;

                            if (dist < smallest) {
                                smallest = dist;
                                target = tr;
                            }
                        }

                        // For missions only start it up
                        m_landingStation.GetLandingAnimation().StartAnim(1, target);


                        m_hasStartedAnimation = true;
                    }
                    else {
                        // Probably disturbed...dont do this for now
                        return InstructionBaseRunResult.IsFinished;
                    }
                }
                else {
                    GetPlayerShip().GetNavigationSystem().PilotUsingInstructions();
                }
            }
        }


        return InstructionBaseRunResult.IsStillRunning;
    }
}
