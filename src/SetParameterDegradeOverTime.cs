using UnityEngine;
using WingroveAudio;

/// <summary>
/// Drives a global audio parameter: Refresh sets it to 1, and it then falls back to 0 over
/// m_degradeTime seconds.
/// </summary>
public class SetParameterDegradeOverTime : MonoBehaviour
{
    [SerializeField]
    [AudioParameterName]
    private string m_parameterName;
    [SerializeField]
    private float m_degradeTime = 1f;

    private GlobalParameter m_cachedParameter;
    private float m_value;

    public void Refresh()
    {
        m_value = 1f;
        Apply();
    }

    private void Update()
    {
        if (m_value > 0f)
        {
            m_value = m_degradeTime > 0f ? Mathf.MoveTowards(m_value, 0f, Time.deltaTime / m_degradeTime) : 0f;
            Apply();
        }
    }

    private void Apply()
    {
        if (m_cachedParameter == null)
        {
            m_cachedParameter = WingroveRoot.Instance.GetGlobalParameter(m_parameterName);
        }
        WingroveRoot.Instance.SetParameterGlobal(m_cachedParameter, m_value);
    }
}
