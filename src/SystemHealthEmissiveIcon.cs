/*
 * Switches an icon's material colour between three HDR colours for standard, damaged and
 * destroyed. Start replaces the shared material with a copy, so colour writes affect only this
 * renderer and not others using the original material. Calls made before Start write to that
 * original shared material.
 */
using UnityEngine;

public class SystemHealthEmissiveIcon : MonoBehaviour
{
    public enum CurrentSetting
    {
        Unset,
        Standard,
        Damaged,
        Destroyed
    }

    [SerializeField]
    private Renderer m_renderer = null;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_colorStandard;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_colorDamaged;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color m_colorDestroyed;

    /// <summary>
    /// Starts as Unset so the first call to any setter always writes a colour; later calls for the
    /// same setting skip the write.
    /// </summary>
    private CurrentSetting m_currentSetting = CurrentSetting.Unset;

    private void Start()
    {
        m_renderer.sharedMaterial = Instantiate(m_renderer.sharedMaterial);
    }

    public void SetColorStandard()
    {
        if (m_currentSetting != CurrentSetting.Standard)
        {
            m_currentSetting = CurrentSetting.Standard;
            m_renderer.sharedMaterial.color = m_colorStandard;
        }
    }

    public void SetColorDamaged()
    {
        if (m_currentSetting != CurrentSetting.Damaged)
        {
            m_currentSetting = CurrentSetting.Damaged;
            m_renderer.sharedMaterial.color = m_colorDamaged;
        }
    }

    public void SetColorDestroyed()
    {
        if (m_currentSetting != CurrentSetting.Destroyed)
        {
            m_currentSetting = CurrentSetting.Destroyed;
            m_renderer.sharedMaterial.color = m_colorDestroyed;
        }
    }
}
