/*
 * Draws a straight line between two transforms' positions as they are at SetUp. Because the class
 * has ExecuteInEditMode, the line also starts hidden in the editor until SetUp runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CampaignMapJumpLaneDisplay : MonoBehaviour
{
    [SerializeField] private LineRenderer m_lineRenderer;

    private Vector3[] m_linePositions = new Vector3[2];

    private void Awake()
    {
        HideLines();
    }

    public void SetUp(Transform start, Transform end)
    {
        // Positions are copied once, so the line does not follow the transforms if they move
        // later.
        m_linePositions[0] = start.position;
        m_linePositions[1] = end.position;

        m_lineRenderer.SetPositions(m_linePositions);

        DrawLines();
    }

    public void HideLines()
    {
        m_lineRenderer.enabled = false;
    }

    public void DrawLines()
    {
        m_lineRenderer.enabled = true;
    }
}
