/*
 * Registers its camera and raycast layer mask with the UIInteractionStack singleton while enabled,
 * and removes them when disabled.
 */
using UnityEngine;

public class UIInteractionCamera : MonoBehaviour 
{
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private LayerMask m_raycastLayers;

    public Camera GetCamera()
    {
        return m_camera;
    }

    private void OnEnable()
    {
        JalreFen.Singleton<UIInteractionStack>.Instance.RegisterCamera(this);
    }
    private void OnDisable()
    {
        JalreFen.Singleton<UIInteractionStack>.Instance.RemoveCamera(this);
    }

    public LayerMask GetLayerMask()
    {
        return m_raycastLayers;
    }
}
