using UnityEngine;

/// <summary>
/// Handles the movement functionality of NPCs - enable / disable as necessary
/// </summary>
public class NonPlayerShipMovementBehaviour : MonoBehaviour, UpdateList.ManualUpdateable
{
    /// <summary>
    /// The Do* methods only set these two targets; Tick turns them into rotation and acceleration
    /// each fixed update.
    /// </summary>
    Vector3 m_targetVelocity;
    Vector3 m_targetHeading;
    Vector3 m_softColliderAway;
    /// <summary>
    /// Seconds left to keep fleeing a soft collider after the major collision ends; set to 5 on
    /// each colliding tick.
    /// </summary>
    float m_softColliderAwayDelay = 0f;

    /// <summary>
    /// Fly in the direction of the target position, lerping velocity and heading as it gets closer.
    /// </summary>
    public void DoFlyTowards(Vector3 target, float speedMultiplier = 1f)
    {
        Vector3 delta = (target - transform.position);
        // A target at the ship's own position gives a zero delta, so velocity and heading come out
        // zero and Tick keeps the current facing.
        m_targetVelocity = delta.normalized * m_controller.GetMaxSpeed() * speedMultiplier;
        m_targetHeading = m_targetVelocity.normalized;
    }

    /// <summary>
    /// Rotate to face direction
    /// </summary>
    public void DoFace(Vector3 direction)
    {
        m_targetVelocity = Vector3.zero;
        m_targetHeading = direction.normalized;
    }

    /// <summary>
    /// Flock with the target
    /// </summary>
    public void DoFlock(Vector3 target, Vector3 targetDir, float targetVelocity, float thresholdMin, float thresholdMax)
    {
        Vector3 delta = target - transform.position;
        float distance = delta.magnitude;
        // Alpha is 0 at or inside thresholdMin and 1 at or beyond thresholdMax, e.g. min 10, max
        // 30, distance 20 gives 0.5.
        float alpha = Mathf.Clamp01(Mathf.InverseLerp(thresholdMin, thresholdMax, distance));

        // Near the target it matches the target's direction and speed; far away it steers straight
        // at the target at full speed.
        m_targetVelocity = Vector3.Lerp(targetDir.normalized, delta.normalized, alpha) * Mathf.Lerp(targetVelocity, m_controller.GetMaxSpeed(), alpha);
        m_targetHeading = m_targetVelocity.normalized;
    }

    /// <summary>
    /// Fly in a direction
    /// </summary>
    public void DoFlyInDirection(Vector3 delta, float speedMultiplier)
    {
        m_targetVelocity = delta.normalized * m_controller.GetMaxSpeed() * speedMultiplier;
        m_targetHeading = m_targetVelocity.normalized;
    }

    /// <summary>
    /// Fly away from a specified position
    /// </summary>
    public void DoFlyAway(Vector3 awayFrom, float speedMultiplier)
    {
        // Fleeing from the point two seconds ahead along the current velocity keeps the ship
        // turning away from where it is heading, not only from where it is.
        Vector3 delta = (transform.position + m_controller.GetVelocity() * 2.0f - awayFrom);
        m_targetVelocity = delta.normalized * m_controller.GetMaxSpeed() * speedMultiplier;
        m_targetHeading = m_targetVelocity.normalized;
    }

    /// <summary>
    /// Align with the target
    /// </summary>
    public void DoAlign(Vector3 target, Vector3 velocityOfTarget, float toleranceDistance, float toleranceAngle, float getNearDist, Vector3 fwdOfTarget, TargetIdentifier targetIdentifier, bool pushToPlayerAtTheEnd, float alignStrength)
    {
        Vector3 dockPos = target;
        Vector3 delta = dockPos - transform.position;
        // With pushToPlayerAtTheEnd the value is 0, so destination collapses to dockPos and the late
        // position correction is never applied.
        float initialAlignmentWithTarget = pushToPlayerAtTheEnd ? 0.0f : Vector3.Dot(transform.forward, fwdOfTarget.normalized);

        // Outside getNearDist the ship simply approaches; blending starts only once inside that
        // radius.
        if (delta.magnitude > getNearDist)
        {
            DoFlyTowards(dockPos, 1.0f);
            return;
        }

        if (targetIdentifier.GetEvasiveness() >= 1.0f)
        { 
            // Evasive ships are like, totally wise to whats going on and wont let you do this
            DoFlyAway(dockPos, 1.0f);
            return;
        }

        // Calculate the target near destination.
        Vector3 destination = dockPos + fwdOfTarget.normalized * getNearDist * initialAlignmentWithTarget;
        Vector3 nearDelta = destination - transform.position;

        // posAlpha is 1 at getNearDist and 0 at toleranceDistance, e.g. tolerance 5, near 25,
        // distance 15 gives 0.5; getNearDist must exceed toleranceDistance.
        float posAlpha = Mathf.Clamp01((delta.magnitude - toleranceDistance) / (getNearDist - toleranceDistance));

        // Blend between delta (to the target) and the forward direction of the target.
        m_targetVelocity = Vector3.Lerp(velocityOfTarget, nearDelta.normalized * m_controller.GetMaxSpeed(), posAlpha);
        m_targetHeading = Vector3.Lerp(fwdOfTarget, nearDelta.normalized * m_controller.GetMaxSpeed(), posAlpha);

        // Only orient if we're facing the target
        float orientationAlpha = Vector3.Dot(transform.forward, targetIdentifier.transform.forward) > 0.0f ? (1.0f - posAlpha) : 0.0f;
        // Squaring keeps the rotation blend weak until orientationAlpha is large, and the 1.4
        // scale lets it reach full strength at about 0.71.
        float finalSwayToBlend = Mathf.Pow(Mathf.Clamp01(orientationAlpha * 1.4f), 2.0f);   // 1.4f Allow for some leeway
        float finalPosToBlend = Mathf.Clamp01((1.0f - orientationAlpha) * 1.5f);            // Slowly peter off the positioning

        // When the ship is already aligned with the target but the target point is behind it,
        // positional blending is reduced so it does not pull backwards.
        if (initialAlignmentWithTarget > 0.0f && Vector3.Dot(delta.normalized, transform.forward) < 0)
            finalPosToBlend = Mathf.Clamp01(finalPosToBlend - initialAlignmentWithTarget * 0.5f);

        float evasive = 1.0f - targetIdentifier.GetEvasiveness();
        // Fourth power makes alignment fall off fast with evasiveness: 0.5 evasiveness leaves
        // 0.0625 of alignStrength.
        evasive = Mathf.Pow(evasive, 4);

        m_controller.SetBlendStateForFrame(targetIdentifier.GetMovementController(), finalSwayToBlend, finalPosToBlend, targetIdentifier.transform.worldToLocalMatrix.MultiplyPoint(target), targetIdentifier.transform.rotation, alignStrength * evasive);
    }

    /// <summary>
    /// Orbit the target position
    /// </summary>
    public void DoOrbit(Vector3 target, Vector3 velocityOfOrbitPoint, float orbitMin, float orbitMax, float speedNormalised)
    {
        Vector3 delta = target - transform.position;
        Vector3 normal = delta.normalized;
        Vector3 cp;
        Vector3 axis = Vector3.up;

        cp = Vector3.Cross(normal, axis);
        // A point sideways from the ship at the target's height, so orbiting also pulls the ship
        // level with the target.
        Vector3 adjustedTarget = transform.position + cp * m_orbitYAlignDistance;
        adjustedTarget.y = target.y;

        cp = (adjustedTarget - transform.position).normalized;

        Vector3 resultantDirection;
        Vector3 positionalVector = delta;

        // Maps distance into 0..1 across the orbit band before the curve; orbitMax must exceed
        // orbitMin.
        float factor = m_orbitSatisfactionCurve.Evaluate(Mathf.Clamp01((positionalVector.magnitude - orbitMin) / (orbitMax - orbitMin)));
        Vector3 facingDirection = transform.up;

        if (factor < 0.5f)
        {
            // Low factor (too close) blends from flying directly away toward the tangent; high
            // factor blends from the tangent toward the target.
            resultantDirection = Vector3.Lerp(-normal, cp, factor * 2.0f);
            facingDirection = axis;
        }
        else
        {
            resultantDirection = Vector3.Lerp(cp, normal, (factor - 0.5f) * 2.0f);
            facingDirection = Vector3.Lerp(axis, facingDirection, (factor - 0.5f) * 2.0f);
        }

        // Speed is added on top of the orbit point's velocity so the circle keeps pace with a
        // moving target; if that velocity exceeds the ship's speed the tangential part reverses.
        m_targetVelocity = resultantDirection.normalized * (m_controller.GetMaxSpeed() * speedNormalised - velocityOfOrbitPoint.magnitude) + velocityOfOrbitPoint;
        m_targetHeading = m_targetVelocity.normalized;
    }

    /// <summary>
    /// Stop all movement, if this function is not invoked the movement behaviour will keep trying to move somewhere
    /// as if this function were a do not nothing call.
    /// </summary>
    public void Stop()
    {
        m_targetVelocity = Vector3.zero;
    }

    /// <summary>
    /// Grab the motion controller being used by this component.
    /// </summary>
    public ShipMotionControllerBase GetMotionController()
    {
        return m_controller;
    }

    /// <summary>
    /// Grab the motion controller being used by this component.
    /// </summary>
    public GenericShipMotionController GetGenericMotionController()
    {
        // Throws InvalidCastException if the assigned controller is not a
        // GenericShipMotionController.
        return (GenericShipMotionController)m_controller;
    }

    private void AimInDirection(Vector3 delta)
    {
        var normal = delta.normalized;
        var binormal = transform.up;

        Quaternion q = Quaternion.LookRotation(normal, binormal);
        m_controller.RotateTowards(q);
    }

    private void OnEnable()
    {
        UpdateList.RegisterFixedUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterFixedUpdate(this);
    }

    public void Tick()
    {
        // While parented the ship is carried by its parent, so no steering is applied.
        if (m_controller.IsInParentedMode())
            return;

        if (m_isAffectedByEMP && m_selfTarget.IsDisabledFromEMP())
            return;

        if (!m_skipSoftColliderChecks && m_softCollider.HasMajorCollision())
        {
            // IN LAVA
            Vector3 heading = (m_softCollider.GetMajorCollision().GetObstacleCentreTransform().transform.position - transform.position).normalized;
            m_softColliderAwayDelay = 5.0f;
            m_softColliderAway = -heading;
            AimInDirection(m_softColliderAway);
            // Thrust scales with how well the nose faces the escape direction, so it brakes while
            // still facing the obstacle.
            m_controller.Accelerate(Vector3.Dot(transform.forward, m_softColliderAway) * m_controller.GetMaxSpeed());
            return;
        }

        if (!m_skipSoftColliderChecks && m_softColliderAwayDelay > 0.0f)
        {
            m_softColliderAwayDelay -= Time.deltaTime;
            AimInDirection(m_softColliderAway);
            m_controller.Accelerate(Vector3.Dot(transform.forward, m_softColliderAway) * m_controller.GetMaxSpeed());
            return;
        }

        // A zero heading would give LookRotation a zero vector, so rotation is skipped and the
        // last facing kept.
        if (m_targetHeading.sqrMagnitude > 0.0f)
        {
            AimInDirection(m_targetHeading);
        }

        // Acceleration is the speed difference only; direction comes from the aim, so velocity is
        // steered by rotating.
        m_controller.Accelerate((m_targetVelocity.magnitude - m_controller.GetVelocity().magnitude));
    }

    [SerializeField]
    float m_orbitYAlignDistance;
    [SerializeField]
    AnimationCurve m_orbitSatisfactionCurve;
    [SerializeField]
    ShipMotionControllerBase m_controller;
    [SerializeField]
    TargetIdentifier m_selfTarget;
    [SerializeField]
    SoftCollider m_softCollider;
    [SerializeField]
    bool m_skipSoftColliderChecks = false;
    [SerializeField]
    bool m_isAffectedByEMP = true;
}
