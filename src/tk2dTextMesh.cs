/*
 * Layout turns the text into positioned glyphs and takes each character's font and colour from
 * GetCharacter, so subclasses can vary them. ForceBuild turns those glyphs into quads in a mesh
 * that this component creates, reuses and destroys. GetBounds measures a glyph list that Layout
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text drawn as one quad per character from a 2D Toolkit font into this object's MeshFilter.
/// Setting text only marks the mesh dirty; it is rebuilt in LateUpdate, or at once by ForceBuild.
/// Lines break at '\n' and, when wordWrapWidth is above zero, before a word that would pass it.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : TextSetter
{
    [SerializeField]
    protected tk2dFontData m_font;
    [SerializeField]
    protected Color m_color = Color.white;
    [SerializeField]
    protected Vector3 m_scale = Vector3.one;
    [SerializeField]
    protected int m_maxChars = 256;
    [SerializeField]
    protected int m_wordWrapWidth = 0;
    [SerializeField]
    protected float m_lineSpacing = 0f;

    protected ProcessedLanguageData.ProcessedString m_text = ProcessedLanguageData.ProcessedString.Empty;

    private bool m_isDirty;
    private Mesh m_mesh;

    /// <summary>
    /// One placed character: its font glyph, its unscaled origin, and the colour that all four of
    /// its vertices get.
    /// </summary>
    protected struct Glyph
    {
        public tk2dFontChar m_char;
        public Vector3 m_origin;
        public Color m_color;
    }

    public int maxChars
    {
        get { return m_maxChars; }
        set { m_maxChars = value; m_isDirty = true; }
    }

    public int wordWrapWidth
    {
        get { return m_wordWrapWidth; }
        set { m_wordWrapWidth = value; m_isDirty = true; }
    }

    public Color color
    {
        get { return m_color; }
        set { m_color = value; m_isDirty = true; }
    }

    public override void SetText(ProcessedLanguageData.ProcessedString text)
    {
        m_text = text;
        m_isDirty = true;
    }

    public override void SetColor(Color c)
    {
        color = c;
    }

    private void LateUpdate()
    {
        if (m_isDirty)
        {
            ForceBuild();
        }
    }

    public void ForceBuild()
    {
        // The flag is cleared here, so an explicit ForceBuild also makes the next LateUpdate skip
        // its rebuild, unless a setter runs in between.
        m_isDirty = false;

        List<Glyph> glyphs = Layout(m_text);

        Vector3[] vertices = new Vector3[glyphs.Count * 4];
        Vector2[] uvs = new Vector2[glyphs.Count * 4];
        Color[] colors = new Color[glyphs.Count * 4];
        int[] triangles = new int[glyphs.Count * 6];
        for (int i = 0; i < glyphs.Count; i++)
        {
            tk2dFontChar fc = glyphs[i].m_char;
            Vector3 o = glyphs[i].m_origin;
            int v = i * 4;
            // Corners go (p0.x,p0.y), (p1.x,p0.y), (p0.x,p1.y), (p1.x,p1.y), and the UVs follow
            // the same pattern. The origin is added before scaling, so m_scale also scales the
            // spacing between characters.
            vertices[v] = Vector3.Scale(o + new Vector3(fc.p0.x, fc.p0.y, 0f), m_scale);
            vertices[v + 1] = Vector3.Scale(o + new Vector3(fc.p1.x, fc.p0.y, 0f), m_scale);
            vertices[v + 2] = Vector3.Scale(o + new Vector3(fc.p0.x, fc.p1.y, 0f), m_scale);
            vertices[v + 3] = Vector3.Scale(o + new Vector3(fc.p1.x, fc.p1.y, 0f), m_scale);
            uvs[v] = new Vector2(fc.uv0.x, fc.uv0.y);
            uvs[v + 1] = new Vector2(fc.uv1.x, fc.uv0.y);
            uvs[v + 2] = new Vector2(fc.uv0.x, fc.uv1.y);
            uvs[v + 3] = new Vector2(fc.uv1.x, fc.uv1.y);
            for (int c = 0; c < 4; c++)
            {
                colors[v + c] = glyphs[i].m_color;
            }
            // Each quad gets two triangles, (v, v+1, v+2) and (v+2, v+1, v+3). For glyph 2 these
            // are 8,9,10 and 10,9,11.
            int t = i * 6;
            triangles[t] = v;
            triangles[t + 1] = v + 1;
            triangles[t + 2] = v + 2;
            triangles[t + 3] = v + 2;
            triangles[t + 4] = v + 1;
            triangles[t + 5] = v + 3;
        }

        if (m_mesh == null)
        {
            m_mesh = new Mesh();
        }
        // Clear runs first so that assigning fewer vertices than before does not clash with the
        // old triangle indices.
        m_mesh.Clear();
        m_mesh.vertices = vertices;
        m_mesh.uv = uvs;
        m_mesh.colors = colors;
        m_mesh.triangles = triangles;
        m_mesh.RecalculateBounds();
        GetComponent<MeshFilter>().sharedMesh = m_mesh;
    }

    private void OnDestroy()
    {
        // A mesh created in code is not freed with the component, so it is destroyed here.
        if (m_mesh != null)
        {
            Destroy(m_mesh);
        }
    }

    /// <summary>
    /// Font and colour of one character; the plain mesh draws everything in its one font.
    /// </summary>
    protected virtual tk2dFontChar GetCharacter(ProcessedLanguageData.ProcessedString text, int index, out tk2dFontData font, out Color charColor)
    {
        font = m_font;
        charColor = m_color;
        return FindChar(m_font, text.GetCharacterSimple(index));
    }

    protected static tk2dFontChar FindChar(tk2dFontData font, int c)
    {
        // A missing font or a code with no glyph gives null, and Layout then skips that character.
        // An array font is indexed directly by the code, so any code at or past its length gives
        // null.
        if (font == null)
        {
            return null;
        }
        if (font.useDictionary)
        {
            font.InitDictionary();
            tk2dFontChar found;
            return font.charDict.TryGetValue(c, out found) ? found : null;
        }
        return c < font.chars.Length ? font.chars[c] : null;
    }

    protected float GetLineHeight()
    {
        return (m_font != null ? m_font.lineHeight : 0f) + m_lineSpacing;
    }

    /// <summary>
    /// Where each character goes, line breaks included. The list of break indices is filled with
    /// the characters that start a new line because of wrapping.
    /// </summary>
    protected List<Glyph> Layout(ProcessedLanguageData.ProcessedString text, List<int> forcedBreaks = null, List<int> wrapBreaksOut = null)
    {
        List<Glyph> glyphs = new List<Glyph>();
        // With the default of 256, a 300-character text lays out only its first 256 characters.
        int length = Mathf.Min(text.GetLength(), m_maxChars);
        float x = 0f;
        float y = 0f;
        float lineHeight = GetLineHeight();
        int lineStartGlyph = 0;
        int lastSpaceGlyph = -1;

        for (int i = 0; i < length; i++)
        {
            char ch = text.GetCharacterSimple(i);
            // The newline itself gets no glyph. A forced-break character is still placed, as the
            // first glyph on the new line.
            if (ch == '\n' || (forcedBreaks != null && forcedBreaks.Contains(i)))
            {
                x = 0f;
                y -= lineHeight;
                lineStartGlyph = glyphs.Count;
                lastSpaceGlyph = -1;
                if (ch == '\n')
                {
                    continue;
                }
            }

            tk2dFontData font;
            Color charColor;
            tk2dFontChar fc = GetCharacter(text, i, out font, out charColor);
            // wrapBreaksOut records glyph indices. These match character indices only while every
            // earlier character made a glyph.
            if (fc == null)
            {
                continue;
            }

            // Wrapping needs a positive width, no forced breaks, and a space that is not the
            // line's first glyph, so a lone over-long word is never split. Example: width 100,
            // every advance 10, text "aaaa bbbbbb". The sixth b would end at 110, so the five b's
            // shift left by 50 onto a new line, and the sixth b lands at x 50.
            if (m_wordWrapWidth > 0 && forcedBreaks == null && x + fc.advance > m_wordWrapWidth && lastSpaceGlyph > lineStartGlyph)
            {
                // The word after the last space moves down to a new line.
                int firstMoved = lastSpaceGlyph + 1;
                float shift = glyphs[firstMoved].m_origin.x;
                y -= lineHeight;
                for (int g = firstMoved; g < glyphs.Count; g++)
                {
                    Glyph moved = glyphs[g];
                    moved.m_origin = new Vector3(moved.m_origin.x - shift, y, 0f);
                    glyphs[g] = moved;
                }
                x -= shift;
                lineStartGlyph = firstMoved;
                lastSpaceGlyph = -1;
                if (wrapBreaksOut != null)
                {
                    wrapBreaksOut.Add(firstMoved);
                }
            }

            Glyph glyph = new Glyph();
            glyph.m_char = fc;
            glyph.m_origin = new Vector3(x, y, 0f);
            glyph.m_color = charColor;
            if (ch == ' ')
            {
                lastSpaceGlyph = glyphs.Count;
            }
            glyphs.Add(glyph);
            x += fc.advance;
        }
        return glyphs;
    }

    /// <summary>
    /// Bounds of the laid-out glyphs in local units, scale included.
    /// </summary>
    protected Bounds GetBounds(List<Glyph> glyphs)
    {
        // An empty layout returns a zero-size box at the origin instead of the MaxValue and
        // MinValue seeds.
        if (glyphs.Count == 0)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
        foreach (Glyph g in glyphs)
        {
            // Taking the Min and Max of both corners keeps the box right even when m_scale is
            // negative.
            Vector3 a = Vector3.Scale(g.m_origin + g.m_char.p0, m_scale);
            Vector3 b = Vector3.Scale(g.m_origin + g.m_char.p1, m_scale);
            min = Vector3.Min(min, Vector3.Min(a, b));
            max = Vector3.Max(max, Vector3.Max(a, b));
        }
        min.z = 0f;
        max.z = 0f;
        Bounds bounds = new Bounds();
        bounds.SetMinMax(min, max);
        return bounds;
    }
}
