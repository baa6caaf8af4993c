/*
 * Steers the player ship by turning high-level requests (fly towards, orbit, align, brake near,
 * evade) into acceleration, rotation and strafe calls on a GenericShipMotionController. Most of
 * these requests first let DidAvoidOrbitOfSoftCollider take over whenever a major soft-collider
 * obstacle lies ahead. Each Tick rebuilds speed and turn limits from the two engine upgrades and
 * their damage, keeps the instruction runner fed with an idle or navigation instruction, advances
 * any hyperspace charge, switches the soft collider by flight state and smooths the evasiveness
 * value. Hyperspace runs in order: SetCurrentHyperspaceWaypoint books a request,
 * StartHyperspaceCharge locks reactor power, ChargeHyperspace reaches Charged, InitiateHyperSpace
 * queues the jump instructions, and CancelHyperspaceCharge or FinishHyperspaceCharge release the
 * power and return to Off.
 */
using UnityEngine;

public class PlayerShipMotionControl : MonoBehaviour, UpdateList.ManualUpdateable
{
    /// <summary>
    /// Passes the cached, smoothed evasiveness to the controller's avoidance, but only in
    /// NormalFlight or EvasiveMan. In every other state, such as Landed, Stealth or TakingOff, it
    /// returns false without asking the controller.
    /// </summary>
    public bool DoAvoidIfNecessary()
    {
        if (m_currentShipState == CurrentShipState.NormalFlight ||
            m_currentShipState == CurrentShipState.EvasiveMan)
        {
            return m_controller.DoAvoidIfNecessary(GetEvasiveness());
        }
        return false;
    }

    /// <summary>
    /// Within this class, ChargeRequested is set by SetChargeRequested, Charging by
    /// StartHyperspaceCharge, Charged by ChargeHyperspace, JumpRequested by InitiateHyperSpace and
    /// Jumping by SetHyperspaceRunning. CancelHyperspaceCharge and FinishHyperspaceCharge are the
    /// only paths back to Off.
    /// </summary>
    public enum HyperspaceState
    {
        Off,
        ChargeRequested,
        Charging,
        Charged,
        JumpRequested,
        Jumping
    }

    [SerializeField]
    private PilotStation m_pilotStation;
    [SerializeField]
    private ShipNavigationSystem m_navigationSystem;
    [SerializeField]
    private GenericShipMotionController m_controller;
    /// <summary>
    /// Maps the ship's normalised position inside an orbit band (0 at orbitMin, 1 at orbitMax) to a
    /// satisfaction value. In AimTowardsOrbit, values below 0.5 steer away from or round the
    /// target, and values above 0.5 blend back towards it.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_orbitSatisfactionCurve;
    /// <summary>
    /// These three values set how far sideways the orbit heading point is placed. The offset runs
    /// from the max distance down to the min distance as the target rises up to
    /// m_yDistForMinOrbitAlign above the ship. For example, a target 10 units higher gives 0.5 and
    /// so an offset of 115.
    /// </summary>
    [SerializeField]
    private float m_orbitYAlignDistanceMax = 200f;
    [SerializeField]
    private float m_orbitYAlignDistanceMin = 30f;
    [SerializeField]
    private float m_yDistForMinOrbitAlign = 20f;
    /// <summary>
    /// Charge rates are progress per second, and progress runs from 0 to 1. With no non-drone
    /// enemies the rate is 0.33, so a charge takes about 3 s. One fighter gives 0.033 (about 30 s),
    /// and m_fightersRequiredForMinChargeRate or more give 0.017 (about 59 s).
    /// </summary>
    [SerializeField]
    private float m_hyperspaceChargeRateMax = 0.33f;
    [SerializeField]
    private float m_hyperspaceChargeRateMaxOneFighter = 0.033f;
    [SerializeField]
    private float m_hyperspaceChargeRateMin = 0.017f;

    [SerializeField]
    private int m_fightersRequiredForMinChargeRate = 3;

    [SerializeField]
    private SoftCollider m_softCollider;
    [SerializeField]
    private ShipSystems m_shipSystems;
    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_engineVoiceTMP;

    [SerializeField]
    private InstructionRunner m_shipMotionInstructionRunner;
    [SerializeField]
    private ReactorDrivenSystem m_shipMovementReactorSetting;

    [SerializeField]
    private CrewSkillAbilityFloat m_evasionSkill;

    [SerializeField]
    private ReactorDrivenSystem m_hyperspaceReactorSystem;

    [SerializeField]
    private ShipCameraController m_cameraController;
    [SerializeField]
    private ShipUpgradeSystemReference[] m_engineUpgrades;
    [SerializeField]
    private ShipEngineNacelle[] m_engines;
    [SerializeField]
    private AnimationCurve m_hyperjumpRumbleRamp;

    /// <summary>
    /// Starts as Landed, because that is the enum's first value.
    /// </summary>
    private CurrentShipState m_currentShipState;
    /// <summary>
    /// Holds the last value pushed to the soft collider, so SetSoftColliderEnable forwards only
    /// changes. It starts false, which matches Start deactivating the collider object.
    /// </summary>
    private bool m_softColliderEnabled;
    private HyperspaceWaypoint m_currentHyperspaceWaypoint;
    /// <summary>
    /// Runs from 0 to 1 and is held at 1 once the charge completes. Cancel and finish reset it to
    /// 0.
    /// </summary>
    private float m_hyperspaceChargeProgress;
    /// <summary>
    /// True from StartHyperspaceCharge until the charge is cancelled or finished. Tick advances the
    /// charge only while this is set.
    /// </summary>
    private bool m_hasAllocatedHyperspacePower;
    private HyperspaceState m_hyperspaceState;
    /// <summary>
    /// The booking taken from the waypoint's queue. StartHyperspaceCharge, ChargeHyperspace,
    /// CancelHyperspaceCharge and FinishHyperspaceCharge all signal through it, and it is null
    /// after a cancel or finish.
    /// </summary>
    private HyperspaceWaypointQueue.HyperspaceRequest m_activeHyperspaceRequest;
    public enum CurrentShipState
    {
        Landed,
        TakingOff,
        NormalFlight,
        EvasiveMan,
        Stealth,
        Landing

    }

    public HyperspaceState GetHyperspaceState()
    {
        return m_hyperspaceState;
    }
    public HyperspaceWaypoint GetChargedHyperspaceWaypoint()
    {
        return m_currentHyperspaceWaypoint;
    }

    public HyperspaceWaypointQueue.HyperspaceRequest GetHyperspaceWaypointRequest()
    {
        return m_activeHyperspaceRequest;
    }

    private void Start()
    {
        m_softCollider.gameObject.SetActive(false);
    }
    /// <summary>
    /// Forwards to the soft collider only when the value actually changes, so the per-tick calls in
    /// Tick stay cheap.
    /// </summary>
    private void SetSoftColliderEnable(bool enabled)
    {
        if (m_softColliderEnabled != enabled)
        {
            m_softColliderEnabled = enabled;
            m_softCollider.SetSoftColliderEnabled(enabled);
        }
    }

    /// <summary>
    /// Books a slot on the waypoint's queue and keeps the returned request. This must happen before
    /// StartHyperspaceCharge, which signals through that request.
    /// </summary>
    public void SetCurrentHyperspaceWaypoint(HyperspaceWaypoint from)
    {
        m_currentHyperspaceWaypoint = from;
        m_activeHyperspaceRequest = from.GetQueue().BookWaypoint();
    }
    public float GetHyperspaceProgress()
    {
        return m_hyperspaceChargeProgress;
    }
    public void SetChargeRequested()
    {
        m_hyperspaceState = HyperspaceState.ChargeRequested;
    }
    /// <summary>
    /// Allowed only when the tagged navigation object is a HyperspaceWaypoint that is currently
    /// being orbited, and the hyperdrive reactor can take full power. AimTowardsOrbit marks
    /// orbiting while satisfaction is below 0.75. A null tag returns false.
    /// </summary>
    public bool CanStartHyperspaceCharge()
    {
        NavigationObject tagged = m_navigationSystem.GetCurrentlyTaggedNavigationOption();
        bool isValid = false;
        if (tagged != null)
        {
            if (tagged.IsBeingOrbited() && tagged is HyperspaceWaypoint)
            {
                isValid = true;
            }
        }
        
        if (isValid && m_hyperspaceReactorSystem.CanAllocateFull())
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Scales the RCS move by distance to the target, reaching full strength at 45 units and
    /// beyond. For example, 22.5 units away gives half strength. The direction is not normalised
    /// here.
    /// </summary>
    public void DoRCSMoveTowards(Vector3 direction, Vector3 target)
    {
        Vector3 diff = target - transform.position;
        float mag = Mathf.Clamp01(diff.magnitude / 45f);
        m_controller.SetRCSMove(direction * mag);
    }

    /// <summary>
    /// Same test as the overload above, but it reports which condition held. isOrbiting can be true
    /// while power fails. canAllocatePower is set only when both conditions pass, so it stays false
    /// whenever the ship isn't orbiting, whatever the reactor state.
    /// </summary>
    public bool CanStartHyperspaceCharge(out bool isOrbiting, out bool canAllocatePower)
    {
        canAllocatePower = false;
        isOrbiting = false;
        NavigationObject tagged = m_navigationSystem.GetCurrentlyTaggedNavigationOption();
        bool isValid = false;
        if (tagged != null)
        {
            if (tagged.IsBeingOrbited() && tagged is HyperspaceWaypoint)
            {
                isOrbiting = true;
                isValid = true;
            }
        }

        if (isValid && m_hyperspaceReactorSystem.CanAllocateFull())
        {
            canAllocatePower = true;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Does not re-check CanStartHyperspaceCharge and needs the request booked by
    /// SetCurrentHyperspaceWaypoint. It locks the hyperdrive reactor at full allocation, borrowing
    /// power if needed, and resets the global audio progress parameter to 0 so the charge sound
    /// starts from the beginning.
    /// </summary>
    public void StartHyperspaceCharge()
    {
        m_activeHyperspaceRequest.SignalCharging();
        m_hasAllocatedHyperspacePower = true;
        m_hyperspaceReactorSystem.SetLocked(true);
        m_hyperspaceReactorSystem.AllocateFullWithBorrowing();
        m_hyperspaceState = HyperspaceState.Charging;
        WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERJUMP_CHARGE_START");
        WingroveAudio.WingroveRoot.Instance.SetParameterGlobal(AudioNames.GameSFXAudioEvents.GlobalParameters.CacheVal_HyperjumpProgress(), 0f);
    }

    public ReactorDrivenSystem GetHyperdriveReactorSystem()
    {
        return m_hyperspaceReactorSystem;
    }

    /// <summary>
    /// Evasion can start only from NormalFlight. The evasive instruction is queued with clear-all,
    /// so it replaces whatever the runner was doing.
    /// </summary>
    public void StartEvasive()
    {
        if (m_currentShipState == CurrentShipState.NormalFlight)
        {
            m_shipMotionInstructionRunner.QueueAction(new PlayerShipMotionInstructionDoEvasive(m_shipSystems), true);
            m_currentShipState = CurrentShipState.EvasiveMan;
        }
    }
    /// <summary>
    /// Cancels every queued instruction. The next Tick sees the runner idle and queues an idle or
    /// navigation instruction again.
    /// </summary>
    public void StopEvasive()
    {
        if (m_currentShipState == CurrentShipState.EvasiveMan)
        {
            m_shipMotionInstructionRunner.CancelAll();
            m_currentShipState = CurrentShipState.NormalFlight;
        }
    }

    /// <summary>
    /// A strafe offset kept across frames. DoEvasive eases it so that amt plus this offset moves
    /// towards the lane chosen from the side sphere casts.
    /// </summary>
    private float m_evasiveMovementPush;
    /// <summary>
    /// Sphere casts of radius 20 on the CollisionBasedDamage layer. One goes forward from the ship
    /// to measure the space ahead. Two start 40 units behind the ship, offset 30 units along +right
    /// (clearing leftFree) and -right (clearing rightFree), and run 140 units to test the side
    /// lanes.
    /// </summary>
    public void DoEvasive(float amtPre, float amt)
    {
        int layer = (1 << LayerMask.NameToLayer("CollisionBasedDamage"));
        RaycastHit hit;
        float rayDist = 100f;
        float sphereCastDist = 20f;
        float distanceToHit = float.MaxValue;
        bool leftFree = true;
        bool rightFree = true;
        Vector3 startPos = transform.position + transform.forward * -40f;
        if (Physics.SphereCast(transform.position, sphereCastDist, transform.forward, out hit, rayDist, layer))
        {
            distanceToHit = hit.distance;
        }
        if (Physics.SphereCast(startPos + transform.right * 30f, sphereCastDist, transform.forward, out hit, rayDist + 40f, layer))
        {
            leftFree = false;
        }
        if (Physics.SphereCast(startPos - transform.right * 30f, sphereCastDist, transform.forward, out hit, rayDist + 40f, layer))
        {
            rightFree = false;
        }


        // When soft-collider avoidance takes over, it has already set speed and heading, so the
        // throttle step is skipped. Otherwise the ship runs at full speed if nothing is within 100
        // units, or slows in proportion to the hit: a hit at 40 units gives 40% of max speed.
        bool isSafety = DidAvoidOrbitOfSoftCollider(transform.forward);
        if (!isSafety)
        {
            if (distanceToHit > 100f)
            {
                m_controller.Accelerate(m_controller.GetMaxSpeed());
            }
            else
            {
                float multiplier = distanceToHit / 100f;
                m_controller.Accelerate(m_controller.GetMaxSpeed() * multiplier);
            }
        }
        m_controller.IgnoreRealign();

        Vector3 dirFlat = transform.forward;
        dirFlat.y = 0f;

        // A ship pointing straight up or down has a zero flattened forward. Falling back to the
        // real forward keeps LookRotation from getting a zero vector.
        if (dirFlat.magnitude == 0f)
        {
            dirFlat = transform.forward;
        }

        float tilt = 35f;
        float remainder = amt;
        remainder = amt;
        // With both lanes blocked the target strafe is 0. If only the +right-offset cast hit, the
        // target is 1; if only the -right one hit, it is -1; otherwise it is the requested amt.
        if (!(leftFree || rightFree))
        {
            remainder = 0f;
        }
        else if (!leftFree)
        {
            remainder = 1f;
        }
        else if (!rightFree)
        {
            remainder = -1f;
        }

        // Exponential easing. For example, amt 0.3 with the +right lane blocked gives a target of
        // 1 and a gap of 0.7. At a deltaTime of 0.02 the offset grows by 0.07, so strafe is
        // clamp(0.37) × 4 = 1.48. With both lanes free the target equals amt, so the offset decays
        // back to 0.
        float push = (remainder - (amt + m_evasiveMovementPush)) ;
        m_evasiveMovementPush += push * Mathf.Clamp01(Time.deltaTime * 5f);
        float strafe = ((Mathf.Clamp(amt + m_evasiveMovementPush, -1f, 1f))) * 4f;
        // Looks along the flattened forward and rolls about it by 35 degrees times amtPre, so
        // amtPre drives the bank while amt drives the strafe.
        Quaternion rotateTo = Quaternion.LookRotation(dirFlat.normalized) * Quaternion.AngleAxis(tilt * amtPre, Vector3.forward);
        m_controller.RotateTowards(rotateTo, 2.0f);
        m_controller.SetStrafeSpeedForFrame(strafe);
    }

    /// <summary>
    /// Needs an active request. It signals cancellation, unlocks and returns the borrowed reactor
    /// power, zeroes progress, returns the state to Off and posts the charge-stop sound.
    /// </summary>
    public void CancelHyperspaceCharge()
    {
        m_activeHyperspaceRequest.SignalCancelled();
        m_activeHyperspaceRequest = null;
        m_hyperspaceReactorSystem.SetLocked(false);
        m_hyperspaceReactorSystem.ReturnFullUnborrow();
        m_hasAllocatedHyperspacePower = false;
        m_hyperspaceChargeProgress = 0f;
        m_hyperspaceState = HyperspaceState.Off;
        WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERJUMP_CHARGE_STOP");
    }
    /// <summary>
    /// Does the same release and reset as CancelHyperspaceCharge, but it signals jump completion
    /// and posts no sound.
    /// </summary>
    public void FinishHyperspaceCharge()
    {
        m_activeHyperspaceRequest.SignalJumpComplete();
        m_activeHyperspaceRequest = null;
        m_hyperspaceReactorSystem.SetLocked(false);
        m_hyperspaceReactorSystem.ReturnFullUnborrow();
        m_hasAllocatedHyperspacePower = false;
        m_hyperspaceChargeProgress = 0f;
        m_hyperspaceState = HyperspaceState.Off;
    }
    public void SetHyperspaceRunning()
    {
        m_hyperspaceState = HyperspaceState.Jumping;
    }
    public void DoFinishHyperspace()
    {
    }
    /// <summary>
    /// Progress advances only while the hyperdrive reactor is at full power, so a power shortage
    /// pauses the charge instead of resetting it. An overshoot past 1 is clamped back to 1. The
    /// state check makes the completion sound and SignalCharged fire once. After that, Tick stops
    /// calling this because the state is no longer Charging.
    /// </summary>
    private void ChargeHyperspace()
    {
        if (m_hyperspaceReactorSystem.IsFullReallocateIfPossible())
        {
            m_hyperspaceChargeProgress += GetChargeRate() * Time.deltaTime;
            WingroveAudio.WingroveRoot.Instance.SetParameterGlobal(AudioNames.GameSFXAudioEvents.GlobalParameters.CacheVal_HyperjumpProgress(), Mathf.Clamp01(m_hyperspaceChargeProgress));

            if (m_hyperspaceChargeProgress > 1f)
            {
                m_hyperspaceChargeProgress = 1f;
                if (m_hyperspaceState != HyperspaceState.Charged)
                {
                    WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERJUMP_CHARGE_COMPLETE");
                    m_activeHyperspaceRequest.SignalCharged();
                    m_hyperspaceState = HyperspaceState.Charged;
                }
            }
        }
    }

    public bool IsHyperspaceChargePowerMissing()
    {
        return !m_hyperspaceReactorSystem.IsFullReallocateIfPossible();
    }
    /// <summary>
    /// Index 0 is treated as the left engine and index 1 as the right, so both arrays need at least
    /// two entries. An undamaged engine counts fully; a damaged one uses its upgrade's damaged
    /// effectiveness.
    /// </summary>
    private float GetLeftEngineEffectiveness()
    {
        if (m_engines[0].IsDamaged())
        {
            return m_engineUpgrades[0].GetUpgrade().GetDamagedEffectiveness();
        }
        return 1f;
    }
    private float GetRightEngineEffectiveness()
    {
        if (m_engines[1].IsDamaged())
        {
            return m_engineUpgrades[1].GetUpgrade().GetDamagedEffectiveness();
        }
        return 1f;
    }

    /// <summary>
    /// Counts non-drone enemies. For example, with m_fightersRequiredForMinChargeRate = 3, one
    /// enemy gives mag 0 and a rate of 0.033. Two enemies give mag 0.5, its square root 0.707, and
    /// 0.033 + (0.017 − 0.033) × 0.707 ≈ 0.0217. Three or more give 0.017. The square root makes
    /// the first extra fighter cost the most.
    /// </summary>
    private float GetChargeRate()
    {
        int enemyCount = JalreFen.Singleton<TargetManager>.Instance.GetNumNonDroneEnemies();
        if (enemyCount == 0)
        {
            return m_hyperspaceChargeRateMax;
        }
        else
        {
            float mag = Mathf.Clamp01(((float)(enemyCount - 1) )/ (float)(m_fightersRequiredForMinChargeRate - 1));
            float res =  Mathf.Lerp(m_hyperspaceChargeRateMaxOneFighter, m_hyperspaceChargeRateMin, Mathf.Pow(mag, 0.5f));
            // A running fast-charge skill raises the rate to at least 0.05. This applies only when
            // enemies are present, because the enemy-free rate is already higher.
            if (m_pilotStation.GetFastChargeSkill().GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                res = Mathf.Max(res, 0.05f);
            }
            return res;
        }
    }
    /// <summary>
    /// Returns seconds at the current rate, for example progress 0.5 at 0.033 gives about 15.2 s.
    /// It returns -1 when the rate is zero. Pauses for missing power are not included.
    /// </summary>
    public float GetEstimatedJumpChargeTimeRemaining()
    {
        float chargeRate = GetChargeRate();
        if (chargeRate == 0f)
        {
            return -1f;
        }
        return ((1f - m_hyperspaceChargeProgress) / chargeRate);
    }

    /// <summary>
    /// Works only while the pilot station is occupied. Unless the call itself comes from avoidance
    /// (isAvoidOrbit), the soft-collider check gets the first chance to steer, and if it does, this
    /// method does nothing more. Passing isAvoidOrbit true from DidAvoidOrbitOfSoftCollider stops
    /// the two methods from calling each other endlessly.
    /// </summary>
    public void AimTowardsOrbit(Vector3 target, float orbitMin, float orbitMax, NavigationObject noToOrbit, bool strictY,
                                Vector3 directionalHint, bool isAvoidOrbit)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            bool didAvoid = false;
            if (!isAvoidOrbit)
            {
                Vector3 oldTarget = target - this.transform.position;
                didAvoid = DidAvoidOrbitOfSoftCollider(oldTarget);
            }
            if (!didAvoid)
            {
                Vector3 diff = target - this.transform.position;
                Vector3 forwardDir = diff.normalized;
                Vector3 leftRight;
                Vector3 up = Vector3.up;
                {
                    // The sideways direction is forward × up, flipped to the opposite side when a
                    // non-zero directionalHint points against it. It is then replaced by the
                    // direction to a point useDistance to that side but at the target's height,
                    // which also pulls the ship towards the target's altitude.
                    leftRight = Vector3.Cross(forwardDir, up);
                    if (directionalHint.magnitude > 0f && Vector3.Dot(directionalHint, leftRight) < 0f)
                    {
                        leftRight = Vector3.Cross(forwardDir, -up);
                    }
                    float useMax = Mathf.Clamp01(diff.y / m_yDistForMinOrbitAlign);
                    float useDistance = Mathf.Lerp(m_orbitYAlignDistanceMax, m_orbitYAlignDistanceMin, useMax);
                    Vector3 useCurrent = this.transform.position + leftRight * useDistance;
                    useCurrent.y = target.y;
                    leftRight = (useCurrent - this.transform.position).normalized;
                }
                Vector3 newForward;
                Vector3 diffB = diff;
                // For example, with a linear curve, orbitMin 100 and orbitMax 300, a target 150
                // away gives 0.25. That heading is halfway between fleeing the target and moving
                // sideways. Beyond 300 the value clamps to 1, which heads straight in.
                float satisfaction = m_orbitSatisfactionCurve.Evaluate(Mathf.Clamp01((diffB.magnitude - orbitMin) / (orbitMax - orbitMin)));

                Vector3 newUp = this.transform.up;

                if (satisfaction < 0.5f)
                {
                    // Too close to the target, the ship blends from directly away to sideways.
                    // strictY keeps the target direction's vertical component instead of negating
                    // it, so fleeing does not flip climb into dive.
                    Vector3 adjustedForward = -forwardDir;
                    if (strictY)
                    {
                        adjustedForward.y = forwardDir.y;
                    }
                    newForward = Vector3.Lerp(adjustedForward, leftRight, satisfaction * 2f);
                    newUp = up;
                }
                else
                {
                    // In the outer half of the band, the ship blends from sideways to straight at
                    // the target. The up vector blends from world up back to the ship's current
                    // up.
                    newForward = Vector3.Lerp(leftRight, forwardDir, (satisfaction - 0.5f) * 2f);
                    newUp = Vector3.Lerp(up, newUp, (satisfaction - 0.5f) * 2f);
                }
                
                // This mark is what CanStartHyperspaceCharge checks through IsBeingOrbited. A ship
                // still far outside the band (satisfaction 0.75 or more) does not count as
                // orbiting.
                if (satisfaction < 0.75f && noToOrbit != null)
                {
                    noToOrbit.SetIsBeingOrbited();
                }
                {
                    Quaternion quaternionForward = this.transform.rotation;
                    quaternionForward = Quaternion.LookRotation(newForward, newUp);
                    m_controller.Accelerate(m_controller.GetMaxSpeed());
                    m_controller.RotateTowards(quaternionForward);
                }
            }
        }
    }

    /// <summary>
    /// Sets any state directly, without the from-state checks that StartEvasive and SetStealthMode
    /// apply.
    /// </summary>
    public void SetState(CurrentShipState state)
    {
        m_currentShipState = state;
    }

    /// <summary>
    /// Only NormalFlight, Stealth and EvasiveMan count as flight; TakingOff and Landing do not.
    /// </summary>
    public bool IsInFlight()
    {
        return (m_currentShipState == CurrentShipState.NormalFlight
            || m_currentShipState == CurrentShipState.Stealth
            || m_currentShipState == CurrentShipState.EvasiveMan);
    }

    public CurrentShipState GetCurrentState()
    {
        return m_currentShipState;
    }
    public void RotateToDirection(Vector3 forwardDir)
    {
        Quaternion quaternionForward = Quaternion.LookRotation(forwardDir.normalized, Vector3.up);
        m_controller.RotateTowards(quaternionForward);
    }

    /// <summary>
    /// The desired speed is clamp(distance / 30) × max speed × alignment, where alignment is 1 when
    /// facing the target, 0.5 when perpendicular and 0 when facing away. The gap between desired
    /// and current speed is passed to Accelerate, and Stop shows that negative values are used to
    /// slow. For example, a target 15 units ahead asks for half max speed.
    /// </summary>
    public void FlyTowards(Vector3 pos)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            Vector3 checkDir = pos - this.transform.position;
            bool didAvoid = DidAvoidOrbitOfSoftCollider(checkDir);
            if (!didAvoid)
            {
                Vector3 diff = pos - this.transform.position;
                float dotDist = 0.5f + Vector3.Dot(this.transform.forward.normalized, diff.normalized) * 0.5f;
                float mag = Mathf.Clamp01(diff.magnitude / 30f) * m_controller.GetMaxSpeed() * dotDist;
                m_controller.Accelerate(mag - m_controller.GetVelocity().magnitude);

                Quaternion quaternionForward = Quaternion.LookRotation(diff.normalized, Vector3.up);
                m_controller.RotateTowards(quaternionForward);
            }
        }
    }

    /// <summary>
    /// Same steering and avoidance as FlyTowards, but the throttle is always full, with no slowing
    /// near the target or when misaligned.
    /// </summary>
    public void FlyTowardsReckless(Vector3 pos)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            Vector3 checkDir = pos - this.transform.position;
            bool didAvoid = DidAvoidOrbitOfSoftCollider(checkDir);
            if (!didAvoid)
            {
                Vector3 diff = pos - this.transform.position;
                float dotDist = 0.5f + Vector3.Dot(this.transform.forward.normalized, diff.normalized) * 0.5f;
                m_controller.Accelerate(m_controller.GetMaxSpeed());

                Quaternion quaternionForward = Quaternion.LookRotation(diff.normalized, Vector3.up);
                m_controller.RotateTowards(quaternionForward);
            }
        }
    }

    /// <summary>
    /// Returns true only when a major collision exists and its obstacle centre lies in the forward
    /// half-space of the given direction (positive dot). In that case this method sets the steering
    /// for the frame, and callers skip their own.
    /// </summary>
    private bool DidAvoidOrbitOfSoftCollider(Vector3 forward)
    {
        bool didAvoid = false;
        if (m_softCollider.HasMajorCollision())
        {
            SoftCollider sc = m_softCollider.GetMajorCollision();
            Vector3 posDiff = sc.GetObstacleCentreTransform().position - this.transform.position;
            if (Vector3.Dot(posDiff.normalized, forward.normalized) > 0f)
            {
                Vector3 targetfwd = sc.transform.position - this.transform.position;

                float fwdDot = Vector3.Dot(targetfwd.normalized, forward.normalized);
                didAvoid = true;
                // Alternative avoidance removes the part of the heading that points at the
                // obstacle, keeping the perpendicular remainder. If the heading points exactly at
                // the obstacle (dot 1), that remainder would be zero, so forward × up is used
                // instead. Any positive share of the obstacle's velocity along the new heading is
                // added. The ship throttles up only once it faces within 60 degrees of the new
                // heading.
                if (sc.GetUseAlternativeAvoid())
                {
                    float dot = Vector3.Dot(forward.normalized, posDiff.normalized);
                    Vector3 newFwd = Vector3.Cross(forward.normalized, this.transform.up);
                    if (dot != 1f)
                    {
                        newFwd = (forward.normalized - posDiff.normalized * dot).normalized;
                    }
                    Vector3 movement = sc.GetVelocity();
                    Vector3 movementDir = m_controller.GetMaxSpeed() * newFwd;
                    if (movement.sqrMagnitude > 0f)
                    {
                        float n = Mathf.Clamp01(Vector3.Dot(newFwd, movement.normalized));

                        movementDir += movement * n;
                    }

                    Quaternion quat = Quaternion.LookRotation(movementDir.normalized, this.transform.up);
                    m_controller.RotateTowards(quat);
                    if (Vector3.Dot(this.transform.forward, newFwd.normalized) > 0.5f)
                    {
                        m_controller.Accelerate(m_controller.GetMaxSpeed());
                    }
                }
                else
                {
                    // Standard avoidance orbits the obstacle centre within a band of its orbit
                    // radius ±50, using the given direction as the side hint. No navigation object
                    // is passed, so nothing is marked as orbited.
                    if (!(sc.DoNotAccelerateTowards()))
                    {
                        m_controller.Accelerate(m_controller.GetMaxSpeed());
                    }
                    Vector3 pos = sc.GetObstacleCentreTransform().position;
                    // The target height is the ship's own height plus the direction's small
                    // vertical component (at most 1 unit), so the avoidance orbit stays roughly
                    // level.
                    pos.y = this.transform.position.y + forward.normalized.y;

                    AimTowardsOrbit(pos, sc.GetOrbitRadius() - 50f,
                                        sc.GetOrbitRadius() + 50f, null, false, forward.normalized, true);
                }
            }
        }

        return didAvoid;
    }

    /// <summary>
    /// Alignment with dir is raised to the 16th power, so speed falls off sharply when not aligned.
    /// An alignment of 0.95 keeps about 44% of speed, and 90 degrees off leaves almost none. The
    /// distance factor reaches full at 95 units and never drops below 5%, so the ship keeps
    /// creeping in at the destination.
    /// </summary>
    public void FlyDirectionBrakeNear(Vector3 dir, Vector3 pos)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            Vector3 checkDir = pos - this.transform.position;
            bool didAvoid = DidAvoidOrbitOfSoftCollider(checkDir);
            if (!didAvoid)
            {
                Vector3 diff = pos - this.transform.position;
                float dotDist = Mathf.Pow((0.5f + Vector3.Dot(this.transform.forward.normalized, dir.normalized) * 0.5f), 16f);
                float mag = Mathf.Clamp01(diff.magnitude / 100f + 0.05f) * m_controller.GetMaxSpeed() * dotDist;
                m_controller.Accelerate(mag - m_controller.GetVelocity().magnitude);

                Quaternion quaternionForward = Quaternion.LookRotation(dir.normalized, Vector3.up);
                m_controller.RotateTowards(quaternionForward);
            }
        }
    }

    /// <summary>
    /// There is no distance term. Speed is zero until the ship faces within 60 degrees of dir (dot
    /// above 0.5), then rises linearly to full at perfect alignment. For example, a dot of 0.75
    /// asks for half max speed.
    /// </summary>
    public void FlyDirectionBrakeNearUltraStrict(Vector3 dir, Vector3 pos)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            Vector3 checkDir = pos - this.transform.position;
            bool didAvoid = DidAvoidOrbitOfSoftCollider(checkDir);
            if (!didAvoid)
            {
                Vector3 diff = pos - this.transform.position;
                float dotDist = Mathf.Clamp01((Vector3.Dot(this.transform.forward.normalized, dir.normalized) - 0.5f) * 2f);
                float mag = dotDist * m_controller.GetMaxSpeed();
                m_controller.Accelerate(mag - m_controller.GetVelocity().magnitude);

                Quaternion quaternionForward = Quaternion.LookRotation(dir.normalized, Vector3.up);
                m_controller.RotateTowards(quaternionForward);
            }
        }
    }
    /// <summary>
    /// Aims at a point behind pos along forward. The point is 0 units back when the ship already
    /// faces along forward, 140 back when perpendicular and 280 back when opposite, so the ship
    /// swings round before closing in. forward is not normalised, so its length scales that offset.
    /// Avoidance here checks forward rather than the direction to pos.
    /// </summary>
    public void FlyTowards(Vector3 pos, Vector3 up, Vector3 forward)
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            bool didAvoid = DidAvoidOrbitOfSoftCollider(forward);
            if (!didAvoid)
            {
                float dDot = Vector3.Dot(forward, this.transform.forward.normalized);
                float lerpDist = 0.5f - dDot * 0.5f;
                Vector3 target = pos - forward * lerpDist * 280f;

                Vector3 diff = target - this.transform.position;
                float dotDist = 0.5f + Vector3.Dot(this.transform.forward.normalized, diff.normalized) * 0.5f;
                // Full speed is kept until within 10 units of the staging point, scaled by how
                // well the ship faces it.
                float mag = Mathf.Clamp01(diff.magnitude / 10f) * m_controller.GetMaxSpeed() * dotDist;
                m_controller.Accelerate(mag - m_controller.GetVelocity().magnitude);

                Quaternion quaternionForward = Quaternion.LookRotation(diff.normalized, up);
                m_controller.RotateTowards(quaternionForward);
            }
        }
    }

    public void JustAccelerate()
    {
        bool didAvoid = DidAvoidOrbitOfSoftCollider(this.transform.forward);
        if (!didAvoid)
        {
            m_controller.Accelerate(m_controller.GetMaxSpeed());
        }
    }
    /// <summary>
    /// Applies full reverse acceleration unless soft-collider avoidance takes over this frame.
    /// </summary>
    public void Stop()
    {
        bool didAvoid = DidAvoidOrbitOfSoftCollider(this.transform.forward);
        if (!didAvoid)
        {
            m_controller.Accelerate(-m_controller.GetMaxSpeed());
        }
    }

    /// <summary>
    /// Brakes without any avoidance check. amt scales the reverse acceleration, so 1 equals Stop's
    /// braking.
    /// </summary>
    public void StopHyperspace(float amt)
    {
        m_controller.Accelerate(-m_controller.GetMaxSpeed()*amt);
    }

    public Vector3 GetVelocity()
    {
        return m_controller.GetVelocity();
    }

    /// <summary>
    /// Stealth can be entered only from NormalFlight and leaves only back to NormalFlight. Requests
    /// in other states, such as during evasion, change nothing.
    /// </summary>
    public void SetStealthMode(bool stealthMode)
    {
        if (stealthMode)
        {
            if (m_currentShipState == CurrentShipState.NormalFlight)
            {
                m_currentShipState = CurrentShipState.Stealth;
            }
        }
        else
        {
            if (m_currentShipState == CurrentShipState.Stealth)
            {
                m_currentShipState = CurrentShipState.NormalFlight;
            }
        }
    }

    public bool IsStealthed()
    {
        return m_currentShipState == CurrentShipState.Stealth;
    }

    /// <summary>
    /// Updated in Tick. The display copy is taken before the hidden bonus is added, so the UI value
    /// leaves the bonus out.
    /// </summary>
    private float m_cachedEvasiveness;
    private float m_cachedEvasivenessDisplay;
    public float GetEvasiveness()
    {
        return m_cachedEvasiveness;
    }
    public float GetEvasivenessForDisplay()
    {
        return m_cachedEvasivenessDisplay;
    }

    /// <summary>
    /// Tick adds this bonus once and then zeroes it, so a caller must set it every tick to keep it
    /// in effect.
    /// </summary>
    private float m_hiddenEvasivenessBonus;
    public void SetHiddenEvasivenessBonus(float hiddenBonus)
    {
        m_hiddenEvasivenessBonus = hiddenBonus;
    }
    /// <summary>
    /// True only during an evasive manoeuvre while the movement reactor supplies a non-zero number
    /// of functional power units.
    /// </summary>
    public bool IsEffectiveEvasiveManoeuvre()
    {
        if (m_currentShipState == CurrentShipState.EvasiveMan)
        {
            if (m_shipMovementReactorSetting.GetCurrentFunctionalPowerUnits() == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns 0 when max speed is 0, which also guards the speed ratio below. An evasive manoeuvre
    /// scores 1 when powered and 0 otherwise, and stealth always scores 1.
    /// </summary>
    private float CalculateEvasiveness()
    {
        if (m_controller.GetMaxSpeed() == 0f)
        {
            return 0f;
        }
        if (m_currentShipState == CurrentShipState.EvasiveMan)
        {
            if (m_shipMovementReactorSetting.GetCurrentFunctionalPowerUnits() == 0)
            {
                return 0f;
            }
            return 1f;
        }


        if (m_currentShipState == CurrentShipState.Stealth)
        {
            return 1f;
        }
        // Moving is a step, not a ratio: above 10% of max speed counts fully, below counts as
        // zero. For example, 2 of 4 power units with engine evasiveness 0.4 and 0.6 gives an
        // average of 0.5; a crew boost of 0.2 raises it to 0.6, for a result of 0.3.
        Vector3 vel = m_controller.GetVelocity();
        float moving = (vel.magnitude / m_controller.GetMaxSpeed()) > 0.1f ? 1f : 0f;
        int powerUnits = m_shipMovementReactorSetting.GetCurrentFunctionalPowerUnits();
        int maxPowerUnits = m_shipMovementReactorSetting.GetMaxUnits();
        float power = (float)powerUnits / (float)maxPowerUnits;

        float extraBaseEvasiveness = (m_engineUpgrades[0].GetUpgrade().GetEvasivenessMax()
                                      + m_engineUpgrades[1].GetUpgrade().GetEvasivenessMax()) / 2f;
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            extraBaseEvasiveness *= (1f + JalreFen.Singleton<CrewRoleCatalogue>.Instance.
                        GetBoostForSkill(m_evasionSkill, m_pilotStation.GetOccupiedBy()));
        }

        return (Mathf.Clamp01(moving) * Mathf.Clamp01(power) * (extraBaseEvasiveness));
    }

    /// <summary>
    /// Sets the transform directly, bypassing the motion controller.
    /// </summary>
    public void WarpToPosition(Vector3 pos, Vector3 forward)
    {
        this.transform.SetPositionAndRotation(pos, Quaternion.LookRotation(forward, Vector3.up));
    }
    public void WarpToPosition(Transform node)
    {
        this.transform.SetPositionAndRotation(node.position, node.rotation);
    }

    /// <summary>
    /// Acts only when Landed and leaves this component's state unchanged; the take-off itself is
    /// handed to the object the ship is landed at.
    /// </summary>
    public void StartTakeOff()
    {
        if (m_currentShipState == CurrentShipState.Landed)
        {
            m_navigationSystem.GetLandedAt().DoTakeOff();
        }
    }
    /// <summary>
    /// With andClearAll true, the instruction replaces everything queued; with false, it is
    /// appended.
    /// </summary>
    public void AddInstruction(PlayerShipMotionInstructionBase nib, bool andClearAll)
    {
        m_shipMotionInstructionRunner.QueueAction(nib, andClearAll);
    }

    /// <summary>
    /// Needs a current waypoint and an active request. Navigation to the waypoint restarts before
    /// the charge is released.
    /// </summary>
    public void CancelHyperSpace()
    {
        m_currentHyperspaceWaypoint.StartNavigateUsing(m_shipSystems);
        CancelHyperspaceCharge();
    }

    public void Kick(Vector3 worldDir, Vector3 worldPos)
    {
        m_controller.Kick(worldDir, worldPos);
        JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerShock().Kick();
    }

    /// <summary>
    /// Each call pushes every crew member with a velocity change along -z of 80 units per second,
    /// scaled by deltaTime. The return value becomes true once speed exceeds 15 times max speed.
    /// </summary>
    public bool DoHyperSpaceAccelerate()
    {
        m_controller.AccelerateBeyond();
        foreach (CharacterAvatar c in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            c.GetMovementController().AddMotionVelocityVacuum (new Vector3(0f, 0f, -80f) * Time.deltaTime);
        }

        if ((m_controller.GetVelocity().magnitude) > (m_controller.GetMaxSpeed() * 15f))
        {
            return true;
        }
        return false;
    }

    public void EnterParentedMode(Transform parent)
    {
        m_controller.EnterParentedMode(parent, Vector3.zero);
    }
    public void ExitParentedMode()
    {
        m_controller.ExitParentedModePlayerShip();
    }

    /// <summary>
    /// Applies full thrust until 200 units from the landing site. It then switches navigation to
    /// that site's standard orbit and moves to NormalFlight, after which Tick's state switch
    /// enables the soft collider.
    /// </summary>
    private void TakeOffFlightUpdate()
    {
        if (m_pilotStation.GetOccupiedBy() != null)
        {
            float dist = (m_navigationSystem.GetLandedAt().transform.position - this.transform.position).magnitude;
            if (dist < 200f)
            {
                m_controller.Accelerate(m_controller.GetMaxSpeed());
            }
            else
            {
                m_navigationSystem.SetNavigationObject(m_navigationSystem
                    .GetLandedAt().GetNavigationStandardOrbit());
                m_currentShipState = CurrentShipState.NormalFlight;
            }
        }
    }

    public void Tick()
    {
        // Averages the two engines after weighting each by its effectiveness. For example, max
        // speeds of 100 and 80 with the right engine damaged to 0.5 give (100 + 40) / 2 = 70.
        float speedActual = ((m_engineUpgrades[0].GetUpgrade().GetMaxSpeed() * GetLeftEngineEffectiveness()) +
                          (m_engineUpgrades[1].GetUpgrade().GetMaxSpeed() * GetRightEngineEffectiveness())) / 2f;
        float rotateActual = ((m_engineUpgrades[0].GetUpgrade().GetRotateAcceleration() * GetLeftEngineEffectiveness()) +
                          (m_engineUpgrades[1].GetUpgrade().GetRotateAcceleration() * GetRightEngineEffectiveness())) / 2f;
        m_controller.SetManeuverValues(speedActual, rotateActual);
        // Keeps the runner busy: with no pilot an idle instruction is queued, and with a pilot the
        // current-navigation instruction. Clear-all is harmless here because the runner is idle.
        if (m_shipMotionInstructionRunner.IsIdle())
        {
            if (m_pilotStation.GetOccupiedBy() == null)
            {
                m_shipMotionInstructionRunner.QueueAction(
                    new PlayerShipMotionInstructionDoIdle(m_shipSystems), true);
            }
            else
            {
                m_shipMotionInstructionRunner.QueueAction(
                    new PlayerShipMotionInstructionDoCurrentNavigation(m_shipSystems), true);
            }
        }


        m_shipMotionInstructionRunner.DoUpdate();


        // The charge advances only after StartHyperspaceCharge has allocated power and while the
        // state is still Charging. ChargeRequested alone does nothing here.
        if (m_hasAllocatedHyperspacePower)
        {
            if (m_hyperspaceState == HyperspaceState.Charging)
            {
                ChargeHyperspace();
            }
        }
            
        
        // EvasiveMan and Stealth have no case here, so the soft collider keeps whatever it had on
        // entering those states.
        switch (m_currentShipState) {
            case CurrentShipState.Landed:
                SetSoftColliderEnable(false);
                break;
            case CurrentShipState.TakingOff:
                SetSoftColliderEnable(false);
                break;
            case CurrentShipState.NormalFlight:
                SetSoftColliderEnable(true);
                break;
            case CurrentShipState.Landing:
                SetSoftColliderEnable(false);
                break;
        }

        // Averages the new value with the previous one each tick, so a jump from 0 to 1 goes 0.5,
        // 0.75, 0.875 and so on. The previous value already includes the last hidden bonus, so a
        // bonus also feeds into the next average.
        m_cachedEvasiveness = (CalculateEvasiveness() + m_cachedEvasiveness) / 2f;
        m_cachedEvasivenessDisplay = m_cachedEvasiveness;

        Vector3 vel = m_controller.GetVelocity();
        // The hidden bonus applies only above 10% of max speed, and the final value is clamped to
        // 0–1.
        float moving = (vel.magnitude / m_controller.GetMaxSpeed()) > 0.1f ? 1f : 0f;
        m_cachedEvasiveness = Mathf.Clamp01(m_cachedEvasiveness + (m_hiddenEvasivenessBonus * moving));
        m_hiddenEvasivenessBonus = 0f;
    }

    /// <summary>
    /// Beyond getNearDist this hands off to FlyTowards, with its pilot and avoidance checks. Inside
    /// it, the ship blends from matching the target's velocity (mag 0, at toleranceDistance) to
    /// heading for a lead point at full speed (mag 1, at getNearDist). For example, tolerance 10
    /// and near 50 at 30 units gives mag 0.5. The lead point lies ahead of the target when the ship
    /// faces the same way as the target and behind it when opposite.
    /// </summary>
    public void DoAlign(Vector3 target, Vector3 velocityOfTarget, float toleranceDistance, float getNearDist, Vector3 fwdOfTarget)
    {
        Vector3 cur = (target - this.transform.position);
        if (cur.magnitude > getNearDist)
        {
            FlyTowards(target);
        }
        else
        {
            Vector3 nextStage = target + fwdOfTarget.normalized * getNearDist * Vector3.Dot(this.transform.forward, fwdOfTarget.normalized)
                                - this.transform.position;
            float mag = Mathf.Clamp01((cur.magnitude - toleranceDistance) / (getNearDist - toleranceDistance));
            Vector3 lerpVel = Vector3.Lerp(velocityOfTarget, nextStage.normalized * m_controller.GetMaxSpeed(), mag);
            Vector3 lerpFwd = Vector3.Lerp(fwdOfTarget, nextStage.normalized * m_controller.GetMaxSpeed(), mag);
            m_controller.Accelerate(lerpVel.magnitude - m_controller.GetVelocity().magnitude);

            Quaternion quaternionForward = Quaternion.LookRotation(lerpFwd.normalized, Vector3.up);
            m_controller.RotateTowards(quaternionForward);
        }
    }
    /// <summary>
    /// Acts only when Charged. Ship systems come from the spawner singleton rather than this
    /// component's field. The start instruction is queued with clear-all before the finish
    /// instruction is appended; in the reverse order the clear would drop the finish step.
    /// </summary>
    public void InitiateHyperSpace()
    {
        if (m_hyperspaceState == HyperspaceState.Charged)
        {
            m_hyperspaceState = HyperspaceState.JumpRequested;
            {
                ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
                shipSystems.GetNavigationSystem().ClearAll();
                shipSystems.GetMotionController().AddInstruction(
                            new PlayerShipMotionInstructionStartHyperSpace(shipSystems, shipSystems.GetMotionController().GetChargedHyperspaceWaypoint(), m_hyperjumpRumbleRamp), true);
                shipSystems.GetMotionController().AddInstruction(
                            new PlayerShipMotionInstructionFinishHyperSpace(shipSystems, 
                            shipSystems.GetMotionController().GetChargedHyperspaceWaypoint().GetTargetArea()), false);
                m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Standard);
            }
        }
    }
    /// <summary>
    /// Registers this component with UpdateList's fixed-update list while enabled and removes it on
    /// disable.
    /// </summary>
    private void OnEnable()
    {
        UpdateList.RegisterFixedUpdate(this);
    }
    private void OnDisable()
    {
        UpdateList.DeregisterFixedUpdate(this);
    }
}
