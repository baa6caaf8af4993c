/*
 * Drone that rides docked on a host locator, can be released to fly freely, and can later rejoin.
 * The wing lead creates the formation data once and shares it by reference with the other members
 * through GetSwarmInfo, so rotating or resetting it on the lead moves the whole wing.
 * GetOffsetFromSwarmInfo turns that data and a member index into a rotated offset.
 */
using UnityEngine;

public class SwarmMember : MonoBehaviour {

    /// <summary>
    /// Reference type, so followers hold the lead's own instance rather than a copy.
    /// </summary>
    public class SwarmFormationInfo
    {
        public Vector3 m_swarmOffset;
        public Quaternion m_swarmRotation;
        public Vector3 m_rotAxis;       // Needed to preserve rotation axis
    }

    [SerializeField]
    FighterWingMember m_wingMember;

    [SerializeField]
    NonDirectionalShipMotionController m_shipMotionController;

    [SerializeField]
    Vector3[] m_allowedSwarmPositions = new Vector3[]
    {
        new Vector3(0, 0, 100),
        new Vector3(0, 0, -100),
        new Vector3(0, 100, 0),
        new Vector3(0, -100, 0),
        new Vector3(100, 0, 0),
        new Vector3(-100, 0, 0),
        new Vector3(100, 100, 0),
        new Vector3(-100, 100, 0),
        new Vector3(100, -100, 0),
        new Vector3(-100, -100, 0)
    };


    /// <summary>
    /// As initialised, this is parallel to m_columnIndex and indexed by member index, giving rows
    /// of 2, 3, 3 and 2 members. An index of 10 or more is out of range.
    /// </summary>
    [SerializeField]
    float[] m_rowIndex = new float[] { -1.5f, -1.5f, -0.5f, -0.5f, -0.5f, +0.5f, +0.5f, +0.5f, +1.5f, +1.5f };

    [SerializeField]
    float[] m_columnIndex = new float[] { -0.5f, +0.5f, -1.0f, +0.0f, +1.0f, -1.0f, +0.0f, +1.0f, -0.5f, +0.5f };

    [SerializeField]
    TaggableItem m_taggable;

    [SerializeField]
    SoftCollider m_softCollider;

    void Awake()
    {
        m_shipMotionController.EnterParentedMode(transform.parent, Vector3.zero);
        m_taggable.SetTaggable(false);
        m_softCollider.SetSoftColliderEnabled(false);
    }

    public NonDirectionalShipMotionController GetMovementController()
    {
        return m_shipMotionController;
    }

    SwarmFormationInfo m_swarmInfo;
    SwarmHostController m_swarmHost;
    bool m_released;

    public SwarmFormationInfo GetSwarmInfo()
    {
        if (m_swarmInfo == null)
        {
            if (m_wingMember.GetFighterWing().GetLeadMember() == m_wingMember)
            {
                m_swarmInfo = new SwarmFormationInfo();
                m_swarmInfo.m_swarmOffset = m_allowedSwarmPositions[Random.Range(0, m_allowedSwarmPositions.Length)];
                m_swarmInfo.m_swarmRotation = Quaternion.identity;
                m_swarmInfo.m_rotAxis = Random.onUnitSphere;
            }
            else
            {
                // Recurses into the lead, which creates the info if it has none yet.
                m_swarmInfo = m_wingMember.GetFighterWing().GetLeadMember().GetComponent<SwarmMember>().GetSwarmInfo();
            }
        }

        return m_swarmInfo;
    }

    /// <summary>
    /// Needs m_swarmInfo already set by GetSwarmInfo. Only the lead rerolls, and followers see the
    /// change through the shared instance.
    /// </summary>
    public void ResetSwarm()
    {
        if (m_wingMember.GetFighterWing().GetLeadMember() == m_wingMember)
        {
            m_swarmInfo.m_swarmOffset = m_allowedSwarmPositions[Random.Range(0, m_allowedSwarmPositions.Length)];
            m_swarmInfo.m_swarmRotation = Quaternion.identity;
            m_swarmInfo.m_rotAxis = Random.onUnitSphere;
        }
    }

    /// <summary>
    /// Also requires m_swarmInfo. Called on any member, it rotates the shared instance, compounding
    /// about the random axis.
    /// </summary>
    public void RotateSwarm(float amt)
    {
        m_swarmInfo.m_swarmRotation = m_swarmInfo.m_swarmRotation * Quaternion.AngleAxis(amt, m_swarmInfo.m_rotAxis);
    }

    public Vector3 GetOffsetFromSwarmInfo(SwarmFormationInfo sfi, int index, float spacing)
    {
        FighterWing wing = m_wingMember.GetFighterWing();
        int max = wing.GetNumInWing();

        Vector3 delta = sfi.m_swarmOffset;
        float column = m_columnIndex[index];
        float row = m_rowIndex[index];

        // Uses Vector3.right as the helper axis when the offset is within about 41 degrees of
        // vertical, where crossing with up would give a near-zero vector. Example: offset
        // (0,0,100) gives right (-1,0,0) and up (0,1,0), so index 0 with spacing 10 yields
        // (5,-15,100) before rotation.
        Vector3 right = Vector3.Cross(sfi.m_swarmOffset.normalized, Mathf.Abs(Vector3.Dot(sfi.m_swarmOffset.normalized, Vector3.up)) > 0.75f ? Vector3.right : Vector3.up);
        Vector3 up = Vector3.Cross(right, sfi.m_swarmOffset.normalized);
        // The rotation comes from this member's own m_swarmInfo, not from sfi.
        return m_swarmInfo.m_swarmRotation * (delta + right * column * spacing + up * row * spacing);
    }

    public void SetHost(SwarmHostController host)
    {
        m_swarmHost = host;
        m_swarmHost.GetSoftCollider().ArrangeTruce(m_softCollider);
    }

    public SwarmHostController GetSwarmHost()
    {
        return m_swarmHost;
    }

    public bool IsReleased()
    {
        return m_released;
    }

    public void SetReleased(Vector3 movement)
    {
        m_released = true;
        m_shipMotionController.ExitParentedMode();
        transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy(true);
        m_taggable.SetTaggable(true);
        m_softCollider.SetSoftColliderEnabled(true);

        m_shipMotionController.ForceCurrentSpeedAndDirection(movement);
    }

    public void Rejoin(Transform t)
    {
        m_released = false;
        m_shipMotionController.EnterParentedMode(t, Vector3.zero);
        // Clears any tag picked up while released before making the drone untaggable again,
        // restoring the docked state Awake sets up.
        m_taggable.ClearTag();
        m_taggable.SetTaggable(false);
        m_softCollider.SetSoftColliderEnabled(false);
    }
}
