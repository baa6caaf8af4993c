/*
 * Turns global fog off only while the attached camera renders, then restores the fog setting
 * captured at Start.
 */
using UnityEngine;

public class DisableFogForCamera : MonoBehaviour {
    
    bool m_isFogEnabled;

    void Start() {
        m_isFogEnabled = RenderSettings.fog;
    }

    private void OnPreRender() {
        RenderSettings.fog = false;
    }

    private void OnPostRender() {
        RenderSettings.fog = m_isFogEnabled;
    }
}
