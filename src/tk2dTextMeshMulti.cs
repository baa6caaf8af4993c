using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text mesh that draws each character in the font its processed string picks, from the font
/// group for the current controller type, and in the string's own colours where it has them.
/// </summary>
public class tk2dTextMeshMulti : tk2dTextMesh
{
    /// <summary>
    /// A string with the character indices at which lines break.
    /// </summary>
    public class FormattedString
    {
        public ProcessedLanguageData.ProcessedString _string;
        public List<int> m_linebreaks;
    }

    /// <summary>
    /// Without a group here, the processed strings' reference font group is used.
    /// </summary>
    [SerializeField]
    private FontGroup m_fontGroup;

    /// <summary>
    /// Measures a string without changing the mesh. The string's own line breaks are used; no
    /// wrapping is added.
    /// </summary>
    public Bounds GetEstimatedMeshBoundsForString(FormattedString formatted)
    {
        return GetBounds(Layout(formatted._string, formatted.m_linebreaks));
    }

    protected override tk2dFontChar GetCharacter(ProcessedLanguageData.ProcessedString text, int index, out tk2dFontData font, out Color charColor)
    {
        int fontIndex;
        ProcessedLanguageData.FontColor fontColor;
        char c = text.GetCharacter(index, out fontIndex, out fontColor);

        tk2dFontData[] fonts = GetFonts();
        font = (fonts != null && fontIndex >= 0 && fontIndex < fonts.Length) ? fonts[fontIndex] : m_font;

        charColor = (fontColor.HasOverrideColor() && !fontColor.IsReturnToDefault()) ? fontColor.GetColor() : m_color;

        return FindChar(font, c);
    }

    private tk2dFontData[] GetFonts()
    {
        FontGroup group = m_fontGroup != null ? m_fontGroup : ProcessedLanguageData.ProcessedString.GetReferenceFontGroup();
        if (group == null)
        {
            return null;
        }
        return group.GetFontList(ControlPromptDisplayHelpers.GetMapSpriteType());
    }
}
