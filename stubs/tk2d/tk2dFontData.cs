// Stand-in for the 2D Toolkit package's font data: the glyphs a font has, either as an array indexed
// by character or as a dictionary built from its key and value lists by InitDictionary.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dFontChar
{
    public Vector3 p0;
    public Vector3 p1;
    public Vector2 uv0;
    public Vector2 uv1;
    public float advance;
}

public class tk2dFontData : MonoBehaviour
{
    public float lineHeight;

    public tk2dFontChar[] chars = new tk2dFontChar[0];

    public bool useDictionary;

    public List<int> charDictKeys = new List<int>();

    public List<tk2dFontChar> charDictValues = new List<tk2dFontChar>();

    public Dictionary<int, tk2dFontChar> charDict;

    /// Builds charDict from charDictKeys and charDictValues (once).
    public void InitDictionary()
    {
        if (useDictionary && charDict == null)
        {
            charDict = new Dictionary<int, tk2dFontChar>();
            for (int i = 0; i < charDictKeys.Count && i < charDictValues.Count; i++)
            {
                charDict[charDictKeys[i]] = charDictValues[i];
            }
        }
    }
}
