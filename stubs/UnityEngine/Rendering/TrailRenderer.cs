// Stand-in for the Unity engine's TrailRenderer: keeps its settings and whether it is emitting; no
// trail points are made, so positionCount is always 0.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        public float time { get; set; } = 5f;

        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Color endColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public float widthMultiplier { get; set; } = 1f;

        public int positionCount { get { return 0; } }

        public void Clear() { }
    }
}
