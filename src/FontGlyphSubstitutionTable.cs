using System;
using UnityEngine;

/// <summary>
/// The markers language text may contain: glyph markers that become text drawn in a given font
/// (such as button icons), and colour markers that change the colour from the next character on.
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Font Glyph Substitution Table")]
public class FontGlyphSubstitutionTable : ScriptableObject
{
    [Serializable]
    public class FontGlyphSubstitution
    {
        [SerializeField]
        private string m_humanReadable;
        [SerializeField]
        private string m_finalText;
        [SerializeField]
        private int m_fontReference;

        public string GetHumanReadable()
        {
            return m_humanReadable;
        }

        public string GetFinalText()
        {
            return m_finalText;
        }

        public int GetFontReference()
        {
            return m_fontReference;
        }
    }

    [Serializable]
    public class FontColorSubstitution
    {
        [SerializeField]
        private string m_humanReadable;
        [SerializeField]
        private Color m_color = Color.white;
        /// <summary>
        /// When set, the marker puts the text back to its default colour instead.
        /// </summary>
        [SerializeField]
        private bool m_returnToDefault;

        public string GetHumanReadable()
        {
            return m_humanReadable;
        }

        public Color GetColor()
        {
            return m_color;
        }

        public bool IsReturnToDefault()
        {
            return m_returnToDefault;
        }
    }

    [SerializeField]
    private FontGlyphSubstitution[] m_substitutions = new FontGlyphSubstitution[0];

    [SerializeField]
    private FontColorSubstitution[] m_colorSubstitutions = new FontColorSubstitution[0];

    public FontGlyphSubstitution[] GetAllSubstitutions()
    {
        return m_substitutions;
    }

    public FontColorSubstitution[] GetAllColorSubstitutions()
    {
        return m_colorSubstitutions;
    }
}
