// Stand-in for the Unity engine's LineRenderer: keeps its points, colours and widths. A new line has
// two points, (0,0,0) and (0,0,1), as in Unity; SetPositions fills at most positionCount points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private List<Vector3> m_positions = new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get { return m_positions.Count; }
            set
            {
                int count = Math.Max(0, value);
                while (m_positions.Count < count) m_positions.Add(new Vector3(0f, 0f, 0f));
                if (m_positions.Count > count) m_positions.RemoveRange(count, m_positions.Count - count);
            }
        }

        public int numPositions { get { return positionCount; } set { positionCount = value; } }

        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Color endColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public float widthMultiplier { get; set; } = 1f;

        public bool useWorldSpace { get; set; } = true;

        public bool loop { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_positions.Count)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return new Vector3(0f, 0f, 0f);
            }
            return m_positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            int count = Math.Min(positions.Length, m_positions.Count);
            for (int i = 0; i < count; ++i) m_positions[i] = positions[i];
        }

        internal override Bounds ComputeBounds()
        {
            // The bounds enclose the points only, with no room for the line's width. For example,
            // the default points (0,0,0) and (0,0,1) give centre (0,0,0.5) and size (0,0,1).
            // Unity's bounds also take in the width.
            if (!useWorldSpace || m_positions.Count == 0) return base.ComputeBounds();
            Bounds b = new Bounds(m_positions[0], Vector3.zero);
            foreach (Vector3 p in m_positions) b.Encapsulate(p);
            return b;
        }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            if (m_positions.Count == 0) return false;
            local = new Bounds(m_positions[0], Vector3.zero);
            foreach (Vector3 p in m_positions) local.Encapsulate(p);
            return true;
        }
    }
}
