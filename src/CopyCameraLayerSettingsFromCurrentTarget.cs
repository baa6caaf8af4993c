/*
 * Applies the settings of whichever virtual camera the CinemachineBrain activates to one target
 * Camera. These are its culling mask, optionally ContextControl's UI overlay and outline flags,
 * and a shadow preset mapped onto QualitySettings. OnEnable subscribes to the brain's
 * camera-activated event and OnDisable unsubscribes. Instant holders are applied inside the event,
 * while BlendFinish holders set a flag that Update polls until blending stops. m_lastCam remembers
 * the camera last applied so a repeat activation of it is skipped.
 */
using Cinemachine;
using UnityEngine;

public class CopyCameraLayerSettingsFromCurrentTarget : MonoBehaviour
{
    /// <summary>
    /// Maps one holder preset, or any preset when m_wildCard is set, to shadow values. SetShadows
    /// uses the first matching entry in array order.
    /// </summary>
    [System.Serializable]
    public class ShadowSetting{
        [SerializeField]
        public CameraLayerSettingsHolder.ShadowSettings m_forShadowSetting;

        [SerializeField]
        public bool m_wildCard;

        [SerializeField]
        public ShadowSettings m_shadowSettings;
    }

    [SerializeField]
    private Camera m_targetCamera;

    [SerializeField]
    private CinemachineBrain m_cinemachineBrain;

    [SerializeField]
    private bool m_setContextControl;

    [SerializeField]
    private bool m_doShadowChanges;

    [SerializeField]
    private ShadowSetting[] m_pcShadowSettings;

    [SerializeField]
    private ShadowSetting[] m_pcLowShadowSettings;

    [SerializeField]
    private ShadowSetting[] m_switchShadowSettings;

    [SerializeField]
    private ShadowSetting[] m_xboxShadowSettings;

    [SerializeField]
    private ShadowSetting[] m_ps4ShadowSettings;

    [SerializeField]
    private bool m_setDefaultOnEnable;

    private bool m_waitingForBlendFinish;
    private ICinemachineCamera m_lastCam;

    void OnEnable()
    {
        if (m_setDefaultOnEnable)
        {
            // Applied before the listener is added, so the Default preset is in place before any
            // camera event arrives.
            SetShadows(CameraLayerSettingsHolder.ShadowSettings.Default);
        }
        m_cinemachineBrain.m_CameraActivatedEvent.AddListener(OnCameraActivated);
    }

    void OnDisable()
    {
        m_cinemachineBrain.m_CameraActivatedEvent.RemoveListener(OnCameraActivated);
    }

    private void SetShadows(CameraLayerSettingsHolder.ShadowSettings setting)
    {
        ShadowSetting[] setWith;

        // Quality level 0 selects the low array; any other level uses m_pcShadowSettings.
        if (QualitySettings.GetQualityLevel() == 0)
        {
            setWith = m_pcLowShadowSettings;
        }
        else
        {
            setWith = m_pcShadowSettings;
        }

        // The first match wins, so a wildcard entry hides every later entry, and with no match
        // QualitySettings is left untouched. Example: entries [ExternalFar, wildcard] give
        // ExternalFar its own values and InternalCCTV the wildcard's.
        foreach (ShadowSetting s in setWith)
        {
            if (s.m_forShadowSetting == setting || s.m_wildCard == true)
            {
                if (s.m_shadowSettings.m_enableShadows)
                {
                    QualitySettings.shadows = UnityEngine.ShadowQuality.All;

                    QualitySettings.shadowCascades = s.m_shadowSettings.m_numCascades;
                    QualitySettings.shadowCascade2Split = s.m_shadowSettings.m_shadow2Split;
                    QualitySettings.shadowResolution = s.m_shadowSettings.m_shadowResolution;
                    QualitySettings.shadowCascade4Split = s.m_shadowSettings.m_shadow4Split;
                    QualitySettings.shadowDistance = s.m_shadowSettings.m_distances;
                }
                else
                {
                    // Disabling leaves cascades, resolution and distance as they were; the next
                    // enabled preset overwrites them all.
                    QualitySettings.shadows = UnityEngine.ShadowQuality.Disable;
                }

                return;
            }
        }
    }

    private void OnCameraActivated(ICinemachineCamera currentCam, ICinemachineCamera cam2)
    {
        // currentCam is the incoming camera. A camera without a CameraLayerSettingsHolder changes
        // nothing and is not recorded in m_lastCam.
        if (currentCam != m_lastCam)
        {
            CameraLayerSettingsHolder ls = currentCam.VirtualCameraGameObject.GetComponent<CameraLayerSettingsHolder>();

            if (ls != null)
            {
                if (ls.GetChangeOnSetting() == CameraLayerSettingsHolder.ChangeOn.BlendFinish)
                {
                    // m_lastCam is set only when Update applies the settings.
                    m_waitingForBlendFinish = true;
                }
                else
                {
                    m_targetCamera.cullingMask = (int)ls.GetLayerSettings().GetLayerMask();

                    if (m_setContextControl)
                    {
                        JalreFen.Singleton<ContextControl>.Instance.SetShouldShowUIOverlays(ls.GetShowUIOverlays());
                        JalreFen.Singleton<ContextControl>.Instance.SetShouldShowOutlines(ls.GetShowOutlines());
                    }

                    SetShadows(ls.GetShadowSettings());

                    // Clearing the flag stops a pending BlendFinish from overwriting these
                    // settings on a later Update.
                    m_waitingForBlendFinish = false;
                    m_lastCam = currentCam;
                }
            }
        }
    }

    void Update()
    {
        if (m_waitingForBlendFinish)
        {
            ICinemachineCamera camActive = m_cinemachineBrain.ActiveVirtualCamera;
            bool isBlendFinished = true;

            // For a state-driven camera, the settings come from its live child once IsBlending is
            // false. Any other camera counts as finished at once.
            if (camActive is CinemachineStateDrivenCamera)
            {
                CinemachineStateDrivenCamera cinSmc = (CinemachineStateDrivenCamera)camActive;
                camActive = cinSmc.LiveChild;
                isBlendFinished = cinSmc.IsBlending == false;
            }

            if (isBlendFinished)
            {

                // Reads whichever camera is live when the blend ends, which need not be the one
                // that set the flag.
                CameraLayerSettingsHolder ls = camActive.VirtualCameraGameObject.GetComponent<CameraLayerSettingsHolder>();

                m_targetCamera.cullingMask = (int)ls.GetLayerSettings().GetLayerMask();
                if (m_setContextControl)
                {
                    JalreFen.Singleton<ContextControl>.Instance.SetShouldShowUIOverlays(ls.GetShowUIOverlays());
                    JalreFen.Singleton<ContextControl>.Instance.SetShouldShowOutlines(ls.GetShowOutlines());

                }
                SetShadows(ls.GetShadowSettings());

                m_waitingForBlendFinish = false;
                m_lastCam = camActive;
            }
        }
    }
}
