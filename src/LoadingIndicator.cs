using UnityEngine;

/// <summary>
/// The loading screen: SetLoading fades it in over the scene, DoneLoading fades it out again.
/// </summary>
public class LoadingIndicator : JalreFen.Singleton<LoadingIndicator>
{
    [SerializeField]
    private float m_fadeTime = 0.25f;
    [SerializeField]
    private GameObject m_display;

    private int m_loadingCount;
    private float m_fade;

    public void SetLoading()
    {
        m_loadingCount++;
    }

    public void DoneLoading()
    {
        m_loadingCount = Mathf.Max(0, m_loadingCount - 1);
    }

    /// <summary>
    /// Ends a save's display; saves show nothing beyond the loading fade.
    /// </summary>
    public void DoneSaving()
    {
    }

    public bool IsFullyFaded()
    {
        return m_fade >= 1.0f;
    }

    void Update()
    {
        bool showing = m_loadingCount > 0;
        float step = m_fadeTime > 0.0f ? Time.unscaledDeltaTime / m_fadeTime : 1.0f;
        m_fade = Mathf.Clamp01(m_fade + (showing ? step : -step));
        if (m_display != null)
        {
            m_display.SetActive(m_fade > 0.0f);
        }
    }
}
