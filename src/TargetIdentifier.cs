/*
 * Describes one targetable ship or object for aiming code: its team, sub-targets, tag requirement,
 * motion source, and an egg-shaped spread used for random aim points and inaccuracy size. Most
 * members are plain accessors over inspector fields. The computed ones are the facing filter, the
 * random point inside the egg, and the velocity getters, which fall back to zero without a
 * movement controller. Subclasses can override evasiveness, stealth, velocity and position.
 */
using System;
using UnityEngine;

public class TargetIdentifier : MonoBehaviour
{
    [SerializeField]
    private TargetManager.TargetType m_targetType;
    [SerializeField]
    private SubTarget[] m_subTargets;
    [SerializeField]
    private bool m_requiresTag;
    [SerializeField]
    private TaggableItem m_taggableItem;
    [SerializeField]
    private ShipMotionControllerBase m_movementController;
    /// <summary>
    /// Per-axis extent of the egg-shaped region used by GetRandomPositionWithin and
    /// GetInaccuracySize, paired with m_eggScaleCentre.
    /// </summary>
    [SerializeField]
    private Vector3 m_eggScale;
    [SerializeField]
    private Vector3 m_eggScaleCentre;
    [SerializeField]
    private Transform m_mainTargetTransform;
    [SerializeField]
    private bool m_facingFilterForAim;
    [SerializeField]
    private Transform m_facingNormal;
    [SerializeField]
    private bool m_highPriorityTarget;
    [SerializeField]
    private bool m_isNonStandard;
    [SerializeField]
    private bool m_ignore;
    [SerializeField]
    private bool m_isDrone;
    [SerializeField]
    private bool m_isMothership;
    [SerializeField]
    private TargetManager.CountableShipTypeRegister m_shipRegisterType;
    private bool m_isDisabledFromEMP;
    private bool m_isFleeingAndMidDistance;

    private void Awake()
    {
        // Leaving m_mainTargetTransform unset makes GetPosition report this object's own position.
        if (m_mainTargetTransform == null)
        {
            m_mainTargetTransform = transform;
        }
    }

    public bool ShouldIgnore()
    {
        return m_ignore;
    }

    public TargetManager.CountableShipTypeRegister GetRegisterType()
    {
        return m_shipRegisterType;
    }

    public bool IsNonStandard()
    {
        return m_isNonStandard;
    }

    public bool IsDrone()
    {
        return m_isDrone;
    }

    public bool IsMothership()
    {
        return m_isMothership;
    }

    /// <summary>
    /// With the filter on, the position must give a strictly positive dot product against
    /// m_facingNormal's forward. For example, forward +z at the origin accepts (0,0,5), rejects
    /// (0,0,-5), and rejects points exactly on the plane.
    /// </summary>
    public bool CanTargetFromPosition(Vector3 worldPosition)
    {
        if (!m_facingFilterForAim)
        {
            return true;
        }
        Vector3 fromPosition = worldPosition;
        Vector3 facingPosition = m_facingNormal.position;
        if (Vector3.Dot(FastVectors.Subtract(fromPosition, in facingPosition), m_facingNormal.forward) > 0f)
        {
            return true;
        }
        return false;
    }

    public bool IsDisabledFromEMP()
    {
        return m_isDisabledFromEMP;
    }

    public void SetDisabledFromEMP(bool isDisabled)
    {
        m_isDisabledFromEMP = isDisabled;
    }

    public void SetTagged()
    {
        m_taggableItem.InstantTag();
    }

    public void SetFleeingMidDistance(bool fleeingMidDistance)
    {
        m_isFleeingAndMidDistance = fleeingMidDistance;
    }

    public bool IsFleeingMidDistance()
    {
        return m_isFleeingAndMidDistance;
    }

    public virtual float GetEvasiveness()
    {
        return 0f;
    }

    /// <summary>
    /// Scales from ctr toward +extent for positive t and toward -extent for negative t, not ctr
    /// plus or minus extent. With ctr 2 and extent 10, t 0.5 gives 6 but t -0.5 gives -4;
    /// Mathf.Lerp clamps the fraction to 0..1.
    /// </summary>
    private float WonkyLerp(float ctr, float extent, float t)
    {
        if (t > 0f)
        {
            return Mathf.Lerp(ctr, extent, t);
        }
        if (t < 0f)
        {
            return Mathf.Lerp(ctr, -extent, -t);
        }
        return ctr;
    }

    private Vector3 WonkyLerp(Vector3 ctr, Vector3 size, Vector3 r)
    {
        return new Vector3(WonkyLerp(ctr.x, size.x, r.x), WonkyLerp(ctr.y, size.y, r.y), WonkyLerp(ctr.z, size.z, r.z));
    }

    /// <summary>
    /// insideUnitSphere components lie in -1..1, so each axis lands between the centre and plus or
    /// minus the egg scale as WonkyLerp maps it.
    /// </summary>
    public Vector3 GetRandomPositionWithin()
    {
        Vector3 randomPoint = UnityEngine.Random.insideUnitSphere;
        return WonkyLerp(m_eggScaleCentre, m_eggScale, randomPoint);
    }

    /// <summary>
    /// Full egg width plus 32 on each axis; for example, scale (10,5,10) gives (52,42,52).
    /// </summary>
    public Vector3 GetInaccuracySize()
    {
        return m_eggScale * 2f + new Vector3(32f, 32f, 32f);
    }

    public SubTarget[] GetSubTargets()
    {
        return m_subTargets;
    }

    public ShipMotionControllerBase GetMovementController()
    {
        return m_movementController;
    }

    /// <summary>
    /// Needs at least one sub-target; with an empty array, index 0 is out of range.
    /// </summary>
    public SubTarget GetRandomSubTarget()
    {
        return m_subTargets[UnityEngine.Random.Range(0, m_subTargets.Length)];
    }

    public TargetManager.TargetType GetTargetType()
    {
        return m_targetType;
    }

    public virtual bool IsStealthed()
    {
        return false;
    }

    /// <summary>
    /// A target without a movement controller is treated as stationary here and in
    /// GetPredictVelocity.
    /// </summary>
    public virtual Vector3 GetVelocity()
    {
        if (m_movementController == null)
        {
            return Vector3.zero;
        }
        return m_movementController.GetVelocity();
    }

    public virtual Vector3 GetPredictVelocity()
    {
        if (m_movementController == null)
        {
            return Vector3.zero;
        }
        return m_movementController.GetPredictVelocity();
    }

    public virtual Vector3 GetPosition()
    {
        return m_mainTargetTransform.position;
    }

    public void SetScannerOff()
    {
        m_taggableItem.SetScannerOff();
    }

    /// <summary>
    /// Only targets that require a tag can report as taggable.
    /// </summary>
    public bool IsTaggable()
    {
        return m_requiresTag && m_taggableItem.IsTaggable();
    }

    /// <summary>
    /// Targets that don't require a tag always count as tagged, which is how TargetManager includes
    /// them when clustering.
    /// </summary>
    public bool IsTagged()
    {
        if (m_requiresTag)
        {
            if (m_taggableItem.IsTagComplete())
            {
                return true;
            }
            return false;
        }
        return true;
    }

    public TaggableItem GetTaggableItem()
    {
        return m_taggableItem;
    }

    public bool IsHighPriority()
    {
        return m_highPriorityTarget;
    }
}
