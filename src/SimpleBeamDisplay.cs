/*
 * Stretches a beam between two world points. It places and scales the length transform at the
 * midpoint, sets the thickness, and optionally turns the ends, scales them or copies a scale. It
 * then moves the end markers and shows the hierarchy.
 */
using UnityEngine;

public class SimpleBeamDisplay : MonoBehaviour
{
    [SerializeField]
    private Transform m_beamLengthTransform;

    [SerializeField]
    private Transform m_endTransform;

    [SerializeField]
    private Transform m_startTransform;

    [SerializeField]
    private GameObject m_showHieararchy;

    [SerializeField]
    private Transform m_thicknessScale;

    [SerializeField]
    private Transform m_thicknessScaleEnds;

    [SerializeField]
    private bool m_rotateBeamEnds;

    [SerializeField]
    private bool m_doThicknessScaleEnds;

    [SerializeField]
    private bool m_doThicknessCopyScale;

    [SerializeField]
    private Transform m_extraScaleCopyFrom;

    [SerializeField]
    private Transform m_extraScaleCopyTo;

    public void SetUp(Vector3 start, Vector3 end, float thickness)
    {
        // Example: from (0,0,0) to (0,0,10) the length transform sits at (0,0,5) facing +z with z
        // scale 10, so anything one unit long along local z spans the beam.
        Quaternion rotation = Quaternion.LookRotation(end - start);
        m_beamLengthTransform.SetPositionAndRotation((start + end) / 2f, rotation);
        m_beamLengthTransform.localScale = new Vector3(1f, 1f, (start - end).magnitude);
        m_thicknessScale.localScale = new Vector3(thickness, thickness, 1f);

        if (m_rotateBeamEnds)
        {
            m_startTransform.rotation = rotation;
            // The end marker faces back toward the start, the opposite way to the start marker.
            m_endTransform.rotation = Quaternion.LookRotation(start - end);
        }

        if (m_doThicknessScaleEnds)
        {
            m_thicknessScaleEnds.localScale = new Vector3(thickness, thickness, 1f);
        }

        if (m_doThicknessCopyScale)
        {
            m_extraScaleCopyTo.localScale = m_extraScaleCopyFrom.localScale;
        }

        // The end positions are set after the length transform, so they are not affected by the
        // scaling above.
        m_startTransform.position = start;
        m_endTransform.position = end;
        m_showHieararchy.SetActive(true);
    }

    public void Hide()
    {
        m_showHieararchy.SetActive(false);
    }
}
