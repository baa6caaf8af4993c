/*
 * Moves a ship freely along a heading at a ramped speed, without turning limits. Optionally, it
 * blends toward a moving target for one frame or eases into a parent's local space. Callers set a
 * speed target with Accelerate and a heading with RotateTowards. Per-frame blend and facing
 * requests must be set again before each Tick, because Tick clears them after use. Tick runs from
 * UpdateList's fixed-update list, either lerping toward a parent offset in parented mode or
 * integrating velocity in world space. Both paths record the measured velocity that GetVelocity
 * reports.
 */
using UnityEngine;

public class NonDirectionalShipMotionController : ShipMotionControllerBase, UpdateList.ManualUpdateable
{
    [SerializeField]
    private float m_maxSpeed;
    [SerializeField]
    private float m_accelerationRate;
    [SerializeField]
    private float m_idleRotationMaxSpeed = 90f;
    [SerializeField]
    private Transform m_alignmentFaceTransform;
    [SerializeField]
    private Vector3 m_alignmentFaceRotation;
    [SerializeField]
    private float m_parentedModeLerpSpeedMax = 10f;
    [SerializeField]
    private float m_parentedModeLerpSpeedIncreaseRate = 2f;

    /// <summary>
    /// Heading used for velocity. It is set instantly by RotateTowards, the Force methods and
    /// SetBlendStateForFrame, and persists between frames.
    /// </summary>
    private Quaternion m_activeAngle;

    private Vector3 m_currentVelocity;

    /// <summary>
    /// Speed target. Tick decays it, so Accelerate must keep being called to hold speed.
    /// </summary>
    private float m_currentSpeed;

    private IBlendableMotionTarget m_alignTo;
    /// <summary>
    /// Per-frame blend weight; zero means plain motion, and Tick resets it to zero.
    /// </summary>
    private float m_alignBlendFactor;
    private float m_regularMotionAmount;

    private Vector3 m_alignBlendOffsetting;
    private Quaternion m_targetBlendRotation;

    /// <summary>
    /// Velocity actually applied or measured on the last tick; it is returned by both velocity
    /// getters.
    /// </summary>
    private Vector3 m_lastVelocity;

    private bool m_inParentedMode;

    private float m_parentedModeLerpSpeed;
    private Vector3 m_lastPosition;

    private Vector3 m_parentedModeLocalPositionTarget;

    private Vector3 m_facingDirection;
    private bool m_hasFacingDirection;

    private void Awake()
    {
    }

    public override void Accelerate(float delta)
    {
        // The target stays within 0 and m_maxSpeed; the applied speed follows it through
        // m_currentSpeedTracker.
        m_currentSpeed = Mathf.Clamp(m_currentSpeed + delta, 0, m_maxSpeed);
    }

    public override void RotateTowards(Quaternion towards)
    {
        m_activeAngle = towards;
    }

    public override void RotateTowards(Quaternion towards, float maneuverMultiply)
    {
        // The heading changes at once, and maneuverMultiply has no effect here.
        m_activeAngle = towards;
    }

    public void ForceCurrentSpeedAndDirection(Vector3 speedDirection)
    {
        m_activeAngle = Quaternion.LookRotation(speedDirection.normalized);
        // Only the speed target is forced; the applied speed still ramps toward it at
        // m_accelerationRate.
        m_currentSpeed = Mathf.Clamp(speedDirection.magnitude, 0, m_maxSpeed);
    }

    public void ForceCurrentSpeedAndDirectionFromLast()
    {
        // Restores heading and speed target from the last measured velocity.
        m_activeAngle = Quaternion.LookRotation(m_lastVelocity.normalized);
        m_currentSpeed = Mathf.Clamp(m_lastVelocity.magnitude, 0, m_maxSpeed);
    }

    public override float GetMaxSpeed() {
        return m_maxSpeed;
    }

    /// <summary>
    /// Applied speed, which moves toward m_currentSpeed by at most m_accelerationRate per second.
    /// </summary>
    private float m_currentSpeedTracker;

    public override Vector3 GetVelocity() {
        return m_lastVelocity;
    }

    public override Vector3 GetPredictVelocity() {
        return m_lastVelocity;
    }

    public void EnterParentedMode(Transform parent, Vector3 targetLocalOffset)
    {
        if(!m_inParentedMode)
        {
            m_parentedModeLerpSpeed = 0f;
            transform.parent = parent;
            // Seeding m_lastPosition here makes the first parented velocity come from the real
            // displacement since entry.
            m_lastPosition = transform.position;
            m_inParentedMode = true;
            m_parentedModeLocalPositionTarget = targetLocalOffset;
        }
    }

    public void SetParentedModeOffset(Vector3 offset)
    {
        m_parentedModeLocalPositionTarget = offset;
    }

    public float GetParentedModeDelta()
    {
        // Distance still left to the target offset in parent space, which lets callers tell when
        // the ship has settled.
        return (transform.localPosition - m_parentedModeLocalPositionTarget).magnitude;
    }

    public void ExitParentedMode()
    {
        if(m_inParentedMode)
        {
            m_parentedModeLerpSpeed = 0f;
            // The ship returns to the current spawning hierarchy rather than to any earlier
            // parent.
            transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
            m_inParentedMode = false;
        }
    }

    public void SetFacingDirectionForFrame(Vector3 fd)
    {
        m_hasFacingDirection = true;
        m_facingDirection = fd;
    }

    private void DoParentedUpdate()
    {
        // Lerp speed ramps up from zero, clamped at the maximum, so the pull toward the offset
        // starts gently. With a rate of 2 it reaches 10 after 5 seconds.
        m_parentedModeLerpSpeed += Time.deltaTime * m_parentedModeLerpSpeedIncreaseRate;
        if(m_parentedModeLerpSpeed > m_parentedModeLerpSpeedMax)
        {
            m_parentedModeLerpSpeed = m_parentedModeLerpSpeedMax;
        }

        transform.localPosition = Vector3.Lerp(transform.localPosition, m_parentedModeLocalPositionTarget, Mathf.Clamp01(Time.deltaTime * m_parentedModeLerpSpeed));
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, Mathf.Clamp01(Time.deltaTime * m_parentedModeLerpSpeed));

        Vector3 d = transform.position - m_lastPosition;
        // Velocity is measured from world displacement, so it includes the parent's own motion.
        m_currentVelocity = d / Time.deltaTime;
        m_lastVelocity = m_currentVelocity;

        m_lastPosition = transform.position;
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
        // A paused frame would divide by zero below, so it is skipped; the per-frame state is left
        // for the next tick.
        if(Time.deltaTime == 0)
        {
            return;
        }

        if (m_inParentedMode)
        {
            DoParentedUpdate();
        }
        else
        { 
            float diff = m_currentSpeed - m_currentSpeedTracker;
            if (diff != 0f)
            {
                // Steps toward the target without overshoot. With a rate of 10 and a delta of
                // 0.02, it moves 0.2 per tick, or the remaining gap if that is smaller.
                m_currentSpeedTracker += Mathf.Sign(diff) * Mathf.Clamp(m_accelerationRate * Time.deltaTime, 0, Mathf.Abs(diff));
            }

            m_currentVelocity = m_currentSpeedTracker * (m_activeAngle*Vector3.forward);
            m_lastVelocity = m_currentVelocity;
            // Exponential decay of the target: at a delta of 0.02 it loses 10% per tick.
            m_currentSpeed -= m_currentSpeed * Time.deltaTime * 5;

            Vector3 position = transform.position;

            Vector3 deltaMotion;

            if(m_alignBlendFactor == 0f)
            {
                deltaMotion = FastVectors.Multiply(m_currentVelocity, Time.deltaTime);
                FastVectors.AddModify(ref position, in deltaMotion);
            }
            else
            {
                Vector3 worldSpaceTarget = m_alignTo.GetTransform().localToWorldMatrix.MultiplyPoint(m_alignBlendOffsetting);
                Vector3 posLast = position;

                // Velocity is blended between the ship's own and the target's by the blend factor.
                Vector3 s = FastVectors.Lerp(m_currentVelocity, m_alignTo.GetVelocity(), m_alignBlendFactor);
                Vector3 diffTarget = FastVectors.Subtract(worldSpaceTarget, position);
                float diffTargetMagnitude = diffTarget.magnitude;

                deltaMotion = FastVectors.Multiply(s, Time.deltaTime);
                FastVectors.AddModify(ref position, in deltaMotion);

                // Beyond 40 units, an extra pull at half max speed heads for the target point,
                // weakened as the blend factor rises.
                if (diffTargetMagnitude > 40f)
                {
                    deltaMotion = FastVectors.Multiply((diffTarget.normalized * m_maxSpeed * 0.5f), Time.deltaTime * (1f - m_alignBlendFactor));
                    FastVectors.AddModify(ref position, in deltaMotion);
                }

                // The snap weight is 0 at 40 units or more and rises to 1 at the target. At 10
                // units it is 0.75, which with a delta of 0.02 gives a lerp of 0.15.
                float blendToTarget = Mathf.Clamp01(1f - (diffTargetMagnitude / 40f));
                position = FastVectors.Lerp(position, worldSpaceTarget, Mathf.Clamp01(blendToTarget * Time.deltaTime * 10f));
                
                if (Time.deltaTime != 0f)
                {
                    // In blend mode, the reported velocity is the real displacement this tick, not
                    // the heading velocity.
                    m_lastVelocity = FastVectors.Divide(FastVectors.Subtract(position, posLast), Time.deltaTime);
                }
            }

            transform.position = position;

            if (m_hasFacingDirection)
            {
                // Turns toward the requested facing, or else toward the velocity, at no more than
                // m_idleRotationMaxSpeed degrees per second.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_facingDirection, transform.up), m_idleRotationMaxSpeed * Time.deltaTime);
            }
            else
            { 
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_currentVelocity, transform.up), m_idleRotationMaxSpeed*Time.deltaTime);
            }

            // The ship also rolls continuously around its own forward axis at the same rate.
            transform.Rotate(transform.forward, m_idleRotationMaxSpeed * Time.deltaTime, Space.World);
        }

        // Clearing the per-frame requests means blend and facing only apply on ticks where they
        // were set again beforehand.
        m_alignBlendFactor = 0f;
        m_regularMotionAmount = 1f;
        m_alignTo = null;
        m_alignBlendOffsetting = Vector3.zero;
        m_hasFacingDirection = false;
    }

    public override void SetBlendStateForFrame(IBlendableMotionTarget toBlendWith, float blendAmt, float regularMotionAmount, Vector3 blendTargetLocalSpacePosition, Quaternion targetRotation, float alignStrength)
    {
        m_alignTo = toBlendWith;
        m_alignBlendFactor = blendAmt;
        m_regularMotionAmount = regularMotionAmount;
        m_targetBlendRotation = targetRotation;
        m_alignBlendOffsetting = blendTargetLocalSpacePosition;
        // The target rotation also becomes the persistent heading, so it outlasts the frame's
        // blend.
        m_activeAngle = targetRotation;
    }
}
