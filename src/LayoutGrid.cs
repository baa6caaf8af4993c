using UnityEngine;

/// <summary>
/// Lays the active children out in rows from the top left, going right then down. A cell is
/// either the fixed spacing or, when that is off, the size of the child's BoxCollider.
/// </summary>
public class LayoutGrid : LayoutController
{
    [SerializeField]
    private int m_maxColumns = 1;

    [SerializeField]
    private bool m_useFixedSpacingX = true;
    [SerializeField]
    private float m_fixedSpacingX;

    [SerializeField]
    private bool m_useFixedSpacingY = true;
    [SerializeField]
    private float m_fixedSpacingY;

    [SerializeField]
    private Vector2 m_padding;

    public void SetFixedSpacingY(float spacing)
    {
        m_fixedSpacingY = spacing;
        RepositionChildren();
    }

    public override void RepositionChildren()
    {
        // A column count below 1 means everything goes in one row.
        int columns = m_maxColumns < 1 ? int.MaxValue : m_maxColumns;

        float x = 0f;
        float y = 0f;
        float rowHeight = 0f;
        int column = 0;

        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }

            if (column == columns)
            {
                column = 0;
                x = 0f;
                y -= rowHeight + m_padding.y;
                rowHeight = 0f;
            }

            Vector2 size = GetCellSize(child);
            child.localPosition = new Vector3(x, y, child.localPosition.z);

            x += size.x + m_padding.x;
            rowHeight = Mathf.Max(rowHeight, size.y);
            column++;
        }
    }

    private Vector2 GetCellSize(Transform child)
    {
        Vector2 size = new Vector2(m_fixedSpacingX, m_fixedSpacingY);
        if (!m_useFixedSpacingX || !m_useFixedSpacingY)
        {
            BoxCollider box = child.GetComponentInChildren<BoxCollider>();
            if (box != null)
            {
                if (!m_useFixedSpacingX)
                {
                    size.x = box.size.x;
                }
                if (!m_useFixedSpacingY)
                {
                    size.y = box.size.y;
                }
            }
        }
        return size;
    }
}
