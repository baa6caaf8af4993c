/*
 * Sets the transform's scale to 1.5 when the small-UI setting is on and the screen is over 720
 * pixels tall, and to 1 otherwise. The check runs in Awake and every frame.
 */
using UnityEngine;

public class InvertUIViewSizeScale : MonoBehaviour
{
    [SerializeField]
    Transform m_scaleTransform;
    /// <summary>
    /// Starting at MaxValue makes the first check always apply a scale.
    /// </summary>
    float m_lastScaleSet = float.MaxValue;

    // Use this for initialization
    void Awake()
    {
        Update();
    }
    
    // Update is called once per frame
    public void Update()
    {
        float scaleVal = 1f;
        if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSmallUI())
        {
            if (Screen.height > 720)
                scaleVal = 1.5f;
        }

        if(scaleVal != m_lastScaleSet)
        {
            m_scaleTransform.localScale = Vector3.one * scaleVal;
            m_lastScaleSet = scaleVal;
        }
    }
}
