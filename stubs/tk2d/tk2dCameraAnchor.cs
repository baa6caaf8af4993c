// Stand-in for the 2D Toolkit package's tk2dCameraAnchor: keeps the camera it anchors to; it does
// not move anything.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField]
    private Camera _anchorCamera;

    public Camera AnchorCamera
    {
        get { return _anchorCamera; }
        set { _anchorCamera = value; }
    }
}
