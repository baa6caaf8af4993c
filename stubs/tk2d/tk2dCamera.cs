// Stand-in for the 2D Toolkit package's tk2dCamera: keeps its native resolution and zoom factor, and
// gives the visible area (ScreenExtents) as the native resolution centred on the camera, scaled by
// 1/zoom, unless a host sets it.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 1920;

    public int nativeResolutionHeight = 1080;

    [SerializeField]
    private float zoomFactor = 1f;

    private bool m_screenExtentsSet;
    private Rect m_screenExtents;

    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = value; }
    }

    public Rect ScreenExtents
    {
        get
        {
            if (m_screenExtentsSet)
            {
                return m_screenExtents;
            }
            float zoom = zoomFactor == 0f ? 1f : zoomFactor;
            float w = nativeResolutionWidth / zoom;
            float h = nativeResolutionHeight / zoom;
            return new Rect(-w * 0.5f, -h * 0.5f, w, h);
        }
        set
        {
            m_screenExtents = value;
            m_screenExtentsSet = true;
        }
    }
}
