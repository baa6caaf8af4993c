/*
 * On Awake, when the override flag is set and quality level 0 is active, swaps the Cinemachine
 * post-processing profile for m_switchProfile; other cases keep the assigned profile.
 */
using Rendering = UnityEngine.Rendering;
using PostFX = Cinemachine.PostFX;
using UnityEngine;

public class PlatformPostProcessOverride : MonoBehaviour
{
    [SerializeField]
    private bool m_overrideForSwitch;
    
    [SerializeField]
    private Rendering.PostProcessing.PostProcessProfile m_switchProfile = null;

    [SerializeField]
    private PostFX.CinemachinePostProcessing m_postProcessSetting;

    void Awake()
    {
        if (m_overrideForSwitch && QualitySettings.GetQualityLevel() == 0)
        {
            m_postProcessSetting.m_Profile = m_switchProfile;
        }
    }
}
