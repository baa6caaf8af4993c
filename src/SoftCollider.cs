/*
 * Pushes objects apart when their inner radii overlap and pulls them together while they are
 * within the combined outer radius. It moves m_transformToMove, not this object's own transform.
 * Trigger enter and exit events keep the list of overlapping SoftColliders, but only on colliders
 * that are not fixed. Tick runs through UpdateList's fixed-update list while the component is
 * enabled. It prunes destroyed or inactive entries and skips any collider under an arranged truce.
 * For the rest it applies push-out and magnet velocity, may pull the object back toward where it
 * started, then integrates the velocity with a slowdown. Fixed colliders neither track nor move,
 * but other colliders are pushed fully off them.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class SoftCollider : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private float m_innerRadiusRatio = 0.5f;
    [SerializeField]
    private float m_collisionWeighting = 1f;
    [SerializeField]
    private float m_softWeightingStandaloneMultiplier = 1f;
    [SerializeField]
    private float m_slowdown = 30f;
    [SerializeField]
    private SphereCollider m_sphereCollider = null;
    [SerializeField]
    private float m_orbitRadius = 300f;
    [SerializeField]
    private Transform m_transformToMove = null;
    [SerializeField]
    private bool m_fixed = false;
    [SerializeField]
    private float m_magnetStrengthMaxVelocity = 0f;
    [SerializeField]
    private float m_magnetStrengthMinVelocity = 0f;
    [SerializeField]
    private bool m_returnWhenPossible = false;
    [SerializeField]
    private float m_returnSpeed = 0f;
    [SerializeField]
    private float m_damp = 0f;
    [SerializeField]
    private bool m_majorObstacle = false;
    [SerializeField]
    private Transform m_obstacleCentre = null;
    [SerializeField]
    private bool m_doNotAccelerateTowards = false;
    [SerializeField]
    private bool m_useAlternativeAvoid = false;
    [SerializeField]
    private TargetIdentifier m_targetIdentifier = null;

    /// <summary>
    /// SoftColliders whose triggers currently overlap this one; kept by the trigger callbacks and
    /// pruned in Tick.
    /// </summary>
    private List<SoftCollider> m_currentSoftCollisions = new List<SoftCollider>();
    /// <summary>
    /// Colliders that this one ignores in Tick even while they overlap; ArrangeTruce keeps the list
    /// free of duplicates.
    /// </summary>
    private List<SoftCollider> m_currentlyArrangedTruces = new List<SoftCollider>();

    private Vector3 m_velocity;
    /// <summary>
    /// Running total of how far the moved transform has been displaced by push-outs and velocity;
    /// the return-to-origin step steers against it.
    /// </summary>
    private Vector3 m_currentOffset;

    /// <summary>
    /// Reused buffer, because removing entries from m_currentSoftCollisions inside its own foreach
    /// would throw.
    /// </summary>
    private List<SoftCollider> c_toRemove = new List<SoftCollider>(8);

    void OnDrawGizmosSelected()
    {
        if (m_sphereCollider != null)
        {
            var originalColor = Gizmos.color;
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, m_innerRadiusRatio * m_sphereCollider.radius);
            Gizmos.color = originalColor;
        }
    }

    public void SetToMove(Transform target)
    {
        m_transformToMove = target;
    }

    /// <summary>
    /// Clears the overlap list so entries from before the toggle are not acted on after
    /// re-enabling.
    /// </summary>
    public void SetSoftColliderEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
        m_currentSoftCollisions.Clear();
    }

    public bool IsMajorObstacle()
    {
        return m_majorObstacle;
    }

    public Transform GetObstacleCentreTransform()
    {
        // Falls back to this object's own transform when no separate centre is assigned.
        if (m_obstacleCentre == null)
            return transform;

        return m_obstacleCentre;
    }

    public bool DoNotAccelerateTowards()
    {
        return m_doNotAccelerateTowards;
    }

    public float GetOrbitRadius()
    {
        return m_orbitRadius;
    }

    public bool GetUseAlternativeAvoid()
    {
        return m_useAlternativeAvoid;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!m_fixed)
        {
            if (other.attachedRigidbody != null)
            {
                var soft = other.attachedRigidbody.GetComponent<SoftCollider>();
                if (soft != null)
                {
                    m_currentSoftCollisions.Add(soft);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!m_fixed)
        {
            if (other.attachedRigidbody != null)
            {
                var soft = other.attachedRigidbody.GetComponent<SoftCollider>();
                if (soft != null)
                {
                    m_currentSoftCollisions.Remove(soft);
                }
            }
        }
    }

    public void ArrangeTruce(SoftCollider other)
    {
        if (!m_currentlyArrangedTruces.Contains(other))
        {
            m_currentlyArrangedTruces.Add(other);
        }
    }

    public void EndTruce(SoftCollider other)
    {
        m_currentlyArrangedTruces.Remove(other);
    }

    public float GetRadius()
    {
        return m_sphereCollider.radius;
    }

    public float GetInnerRatio()
    {
        return m_innerRadiusRatio;
    }

    /// <summary>
    /// Lerps from the min to the max strength: with min 2, max 10 and t 0.5 the result is 6.
    /// Mathf.Lerp clamps t to 0..1.
    /// </summary>
    public float GetMagnetStrength(float t)
    {
        return Mathf.Lerp(m_magnetStrengthMinVelocity, m_magnetStrengthMaxVelocity, t);
    }

    public bool IsFixed()
    {
        return m_fixed;
    }

    public float GetCollisionWeighting()
    {
        return m_collisionWeighting;
    }

    public Transform GetRelevantTransform()
    {
        return m_transformToMove;
    }

    void OnEnable()
    {
        UpdateList.RegisterFixedUpdate(this);
    }

    void OnDisable()
    {
        UpdateList.DeregisterFixedUpdate(this);
    }

    public void Tick()
    {
        c_toRemove.Clear();

        // First check whether anything is no longer known to exist, and remove it from the collision list if so
        var colCount = m_currentSoftCollisions.Count;
        // Decrementing both i and the count after RemoveAt keeps the loop from skipping the
        // element that shifts into slot i. Destroyed Unity objects compare equal to null here.
        for (int i = 0; i < colCount; i++)
        {
            if (m_currentSoftCollisions[i] == null)
            {
                m_currentSoftCollisions.RemoveAt(i);
                i--;
                colCount--;
            }
        }

        colCount = m_currentlyArrangedTruces.Count;
        for (int i = 0; i < colCount; i++)
        {
            if (m_currentlyArrangedTruces[i] == null)
            {
                m_currentlyArrangedTruces.RemoveAt(i);
                i--;
                colCount--;
            }
        }

        // Move this depending on the current soft colliders
        foreach (var col in m_currentSoftCollisions)
        {
            // Colliders with no transform to move, or inactive in the hierarchy, are queued for
            // removal after the loop rather than acted on.
            if (col.GetRelevantTransform() == null || !col.gameObject.activeInHierarchy)
            {
                c_toRemove.Add(col);
            }
            else
            {
                // Colliders under an arranged truce stay in the overlap list but exert no push or
                // pull.
                if (!m_currentlyArrangedTruces.Contains(col))
                {
                    MoveThisBasedOnSoftCollider(col);
                }
            }
        }

        // Remove the ones calling for removal
        foreach (var rem in c_toRemove)
        {
            m_currentSoftCollisions.Remove(rem);
        }

        // And move back if so desired
        if (m_returnWhenPossible)
        {
            if (m_currentSoftCollisions.Count == 0)
            {
                // The pull points back toward the start and grows with distance; the damp term
                // removes a share of the current velocity each tick.
                var normalVector = -m_currentOffset;
                m_velocity += normalVector * Time.deltaTime * m_returnSpeed - m_velocity * m_damp; // Tricky to make such that it's consistent, as displacement slows it beyond the returned value
            }
        }

        // And apply velocity if this isn't just a target object
        if (!m_fixed)
        {
            // Apply the velocity
            m_currentOffset += m_velocity * Time.deltaTime;
            // The offset and the transform are moved by the same step, so m_currentOffset keeps
            // matching the total displacement.
            m_transformToMove.position += m_velocity * Time.deltaTime;

            // And apply slow down
            m_velocity -= m_velocity * Mathf.Clamp01(Time.deltaTime * m_slowdown);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by the caller alter this collider's
    /// state.
    /// </summary>
    public List<SoftCollider> GetAllCurrentCollisions()
    {
        return m_currentSoftCollisions;
    }

    public bool HasMajorCollision()
    {
        foreach (var col in m_currentSoftCollisions)
        {
            if (col.IsMajorObstacle())
                return true;
        }
        return false;
    }

    public SoftCollider GetMajorCollision()
    {
        foreach (var col in m_currentSoftCollisions)
        {
            if (col.IsMajorObstacle())
                return col;
        }
        return null;
    }

    /// <summary>
    /// Reports the target identifier's velocity, not m_velocity, and zero when none is assigned.
    /// </summary>
    public Vector3 GetVelocity()
    {
        if (m_targetIdentifier == null)
            return Vector3.zero;
        return m_targetIdentifier.GetVelocity();
    }

    /// <summary>
    /// Example: this radius 2, other radius 4, both inner ratios 0.5 give minDist 3. At distance 2
    /// the overlap is 1. With weightings 1 (this) and 3 (other), scale is 3/4, so this object moves
    /// 0.75 directly away from the other. A fixed other collider gives scale 1, and the full
    /// overlap is removed here.
    /// </summary>
    void MoveThisBasedOnSoftCollider(SoftCollider other)
    {
        // Measured from the moved transform to the other collider's own transform.
        var diff = other.transform.position - m_transformToMove.position;
        var thisRad = m_sphereCollider.radius;
        var otherRad = other.GetRadius();
        var minDist = m_innerRadiusRatio * thisRad + other.GetInnerRatio() * otherRad;
        var actualDist = diff.magnitude;
        if (actualDist < minDist)
        {
            var scale = 1f;
            if (!other.IsFixed())
                scale = other.GetCollisionWeighting() / (m_collisionWeighting + other.GetCollisionWeighting());
            Vector3 newPos = m_transformToMove.position + (minDist - actualDist) * -diff.normalized * scale;
            m_currentOffset += (minDist - actualDist) * -diff.normalized * scale;
            m_transformToMove.position = newPos;
            actualDist = minDist * scale;
        }

        // Magnetically pulls towards the object. Strengthens as it gets closer.
        if (actualDist < otherRad + thisRad)
        {
            var magnetScale = m_softWeightingStandaloneMultiplier;

            // Runs from 0 at the outer edge (thisRad + otherRad) to 1 at minDist. With minDist 3
            // and an outer edge of 6, distance 4.5 gives 0.5. After a push-out actualDist becomes
            // minDist * scale, e.g. 2.25, which gives 1.25; the clamped Lerp then yields the full
            // strength.
            var pointInRange = 1f - (actualDist - minDist) / (thisRad + otherRad - minDist);
            var magnetStrength = other.GetMagnetStrength(pointInRange);

            // Accelerates toward the other collider; the damp term removes a share of the current
            // velocity each call, including once per overlapping collider.
            m_velocity += magnetStrength * Time.deltaTime * diff.normalized * magnetScale - m_velocity * m_damp;
        }
    }
}
