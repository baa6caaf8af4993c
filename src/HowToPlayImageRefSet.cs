/*
 * Chooses the how-to-play texture that matches the current controller prompt type. It falls back
 * to the default or mouse-and-keyboard texture when that type has no texture assigned or is not
 * handled here. The Steam case also requires the UI interaction stack to be in controller mode.
 * Each case breaks out on a null texture instead of returning, so every fallback ends at the same
 * default return.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/How To Play Image Ref Set")]
public class HowToPlayImageRefSet : ScriptableObject
{
#pragma warning disable 0649
    [SerializeField]
    Texture2D m_defaultOrMouseKeyboardTexture;
    [SerializeField]
    Texture2D m_ps4ControllerTexture;
    [SerializeField]
    Texture2D m_ps4JapanOverrideControllerTexture;
    [SerializeField]
    Texture2D m_steamControllerTexture;
    [SerializeField]
    Texture2D m_switchControllerTexture;
    [SerializeField]
    Texture2D m_xboxControllerTexture;
#pragma warning restore 0649
    public Texture2D GetTexture()
    {
        ControlPromptDisplayHelpers.ControllerMapSpriteType cmst = ControlPromptDisplayHelpers.GetMapSpriteType();
        switch (cmst)
        {
            case ControlPromptDisplayHelpers.ControllerMapSpriteType.STEAM:
                // Without controller mode the Steam texture is passed over even when it is
                // assigned.
                if (m_steamControllerTexture != null && JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
                    return m_steamControllerTexture;
                break;
            case ControlPromptDisplayHelpers.ControllerMapSpriteType.PS4:
                if (m_ps4ControllerTexture != null)
                {
                    return m_ps4ControllerTexture;
                }
                break;
            case ControlPromptDisplayHelpers.ControllerMapSpriteType.XBOX:
                if (m_xboxControllerTexture != null)
                {
                    return m_xboxControllerTexture;
                }
                break;
            case ControlPromptDisplayHelpers.ControllerMapSpriteType.SWITCH:
                if (m_switchControllerTexture != null)
                {
                    return m_switchControllerTexture;
                }
                break;
        }
        // Reached for unhandled types, for null textures and for the Steam case without controller
        // mode.
        return m_defaultOrMouseKeyboardTexture;
    }
}
