/*
 * A MonoBehaviour that only stores per-camera view settings set in the inspector and returns each
 * through a getter. These are a layer setting, when to apply the settings, UI overlay and outline
 * visibility, and a shadow preset.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using JalreFen;

/*
 * Holds information about layers for cameras + UI
 * 
 * 
 * */

public class CameraLayerSettingsHolder : MonoBehaviour
{
    /// <summary>
    /// CopyCameraLayerSettingsFromCurrentTarget reads this: Instant applies the settings as soon as
    /// the camera activates, and BlendFinish waits until the camera blend ends.
    /// </summary>
    public enum ChangeOn
    {
        Instant,
        BlendFinish,
    }

    public enum ShadowSettings{
        Default,
        OverheadInternal,
        InternalCCTV,
        ExternalClose,
        ExternalFar,
        BattlestationExternal,
        BattlestationInternal
    }

    [SerializeField]
    private LayerSettings m_layerSettings;

    [SerializeField]
    private ChangeOn m_changeOn;

    [SerializeField]
    private bool m_showUIOverlays;

    [SerializeField]
    private bool m_showOutlines = true;

    [SerializeField]
    private ShadowSettings m_getShadowSettings;

    public ChangeOn GetChangeOnSetting()
    {
        return m_changeOn;
    }

    public LayerSettings GetLayerSettings()
    {
        return m_layerSettings;
    }

    public bool GetShowUIOverlays()
    {
        return m_showUIOverlays;
    }

    public bool GetShowOutlines(){
        return m_showOutlines;
    }

    public ShadowSettings GetShadowSettings(){
        return m_getShadowSettings;
    }
}
