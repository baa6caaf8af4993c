/*
 * Stretches a three-node beam each frame from a fixed start node to a tracked transform. All nodes
 * face the target, the end node sits on it, and the middle node is placed and scaled along the
 * gap. Tracking null hides the whole hierarchy.
 */
using UnityEngine;

public class SimpleTractorBeamEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject m_enableHierachy;
    [SerializeField]
    private Transform m_startNode;
    [SerializeField]
    private Transform m_midNode;
    [SerializeField]
    private Transform m_endNode;

    private Transform m_tracking;

    public void TrackTransform(Transform toTrack)
    {
        m_tracking = toTrack;
        m_enableHierachy.SetActive(m_tracking != null);
    }

    public void StopTracking()
    {
        TrackTransform(null);
    }

    void Update()
    {
        if (m_tracking != null)
        {
            Vector3 diff = m_tracking.position - m_startNode.position;
            float mag = diff.magnitude;
            diff.Normalize();

            m_startNode.rotation = Quaternion.LookRotation(diff);
            m_midNode.rotation = Quaternion.LookRotation(diff);
            m_endNode.rotation = Quaternion.LookRotation(diff);

            m_endNode.position = m_tracking.position;
            // With the target 10 units away, the middle node sits 4.5 units along the beam and is
            // scaled to 9.5 on z below.
            m_midNode.position = m_startNode.position + (mag * 0.5f - 0.5f) * diff;

            m_midNode.localScale = new Vector3(1f, 1f, mag - 0.5f);
        }
    }
}
