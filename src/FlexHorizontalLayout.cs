using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the active children left to right, starting a new row whenever the next child would go
/// past m_maxWidth. Widths come from each child's renderer bounds in local units.
/// </summary>
public class FlexHorizontalLayout : LayoutController
{
    [SerializeField]
    private float m_maxWidth = 1000f;
    [SerializeField]
    private float m_rowHeight = 40f;
    [SerializeField]
    private float m_spacingX = 10f;
    [SerializeField]
    private bool m_centreRows = true;

    private class Row
    {
        public List<Transform> m_items = new List<Transform>();
        public List<float> m_widths = new List<float>();
        public float m_width;
    }

    /// <summary>
    /// Measured from the current children, so it is right even before RepositionChildren runs.
    /// </summary>
    public int NumberOfRows()
    {
        return BuildRows().Count;
    }

    public override void RepositionChildren()
    {
        List<Row> rows = BuildRows();
        for (int r = 0; r < rows.Count; r++)
        {
            Row row = rows[r];
            float x = m_centreRows ? -0.5f * row.m_width : 0f;
            for (int i = 0; i < row.m_items.Count; i++)
            {
                Transform t = row.m_items[i];
                t.localPosition = new Vector3(x, -r * m_rowHeight, t.localPosition.z);
                x += row.m_widths[i] + m_spacingX;
            }
        }
    }

    private List<Row> BuildRows()
    {
        List<Row> rows = new List<Row>();
        Row current = null;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float width = GetWidth(child);
            // A row always takes at least one item, even one wider than the maximum.
            if (current == null || (current.m_items.Count > 0 && current.m_width + m_spacingX + width > m_maxWidth))
            {
                current = new Row();
                rows.Add(current);
            }
            if (current.m_items.Count > 0)
            {
                current.m_width += m_spacingX;
            }
            current.m_items.Add(child);
            current.m_widths.Add(width);
            current.m_width += width;
        }
        return rows;
    }

    private float GetWidth(Transform child)
    {
        Renderer r = child.GetComponentInChildren<Renderer>();
        if (r == null || transform.lossyScale.x == 0f)
        {
            return 0f;
        }
        return r.bounds.size.x / transform.lossyScale.x;
    }
}
