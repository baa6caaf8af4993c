/*
 * Sets the UI camera's zoom to 0.75 when the saved small-UI option is on and the screen is taller
 * than 720 pixels, and to 1 otherwise. It checks every frame but writes the zoom only when the
 * value changes.
 */
using UnityEngine;

public class UIViewSizeScaler : MonoBehaviour
{
    [SerializeField]
    private tk2dCamera m_uiCamera;
    /// <summary>
    /// Starting at MaxValue means the first check always differs, so the zoom is written once.
    /// </summary>
    private float m_lastScaleSet = float.MaxValue;
    private void Awake()
    {
        // Awake calls Update so the zoom is set before the first frame.
        Update();
    }

    public void Update()
    {
        float desiredScale = 1f;

        if(JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSmallUI() && Screen.height > 720)
        {
            desiredScale = 0.75f;
        }

        if(desiredScale != m_lastScaleSet)
        {
            m_uiCamera.ZoomFactor = desiredScale;
            m_lastScaleSet = desiredScale;
        }
    }
}
