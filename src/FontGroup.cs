using System;
using UnityEngine;

/// <summary>
/// The fonts text is drawn with, in search order, with an optional different list for each kind
/// of controller (for the controller button glyphs).
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Font Group")]
public class FontGroup : ScriptableObject
{
    [Serializable]
    public class ControllerFontList
    {
        public ControlPromptDisplayHelpers.ControllerMapSpriteType m_controllerType;
        public tk2dFontData[] m_fonts;
    }

    [SerializeField]
    private tk2dFontData[] m_defaultFonts;

    [SerializeField]
    private ControllerFontList[] m_controllerFonts;

    /// <summary>
    /// A controller type with no list of its own uses the default list.
    /// </summary>
    public tk2dFontData[] GetFontList(ControlPromptDisplayHelpers.ControllerMapSpriteType type)
    {
        if (m_controllerFonts != null)
        {
            foreach (ControllerFontList list in m_controllerFonts)
            {
                if (list.m_controllerType == type)
                {
                    return list.m_fonts;
                }
            }
        }
        return m_defaultFonts;
    }
}
