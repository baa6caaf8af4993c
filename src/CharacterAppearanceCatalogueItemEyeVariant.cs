/*
 * Eye variant asset filed under EyeVariant, holding a grid of textures indexed first by eye colour
 * and then by skin colour.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Character Appearance Data/Eye Variant")]
public class CharacterAppearanceCatalogueItemEyeVariant : CharacterAppearanceCatalogueItem
{
    [Serializable]
    public class VariantColour
    {
        [SerializeField]
        public Texture2D[] m_skinColourTextures;
    }

    [SerializeField]
    private VariantColour[] m_colourVariants;

    public override CharacterAppearanceType GetAppearanceType()
    {
        return CharacterAppearanceType.EyeVariant;
    }

    public int GetNumColourVariants()
    {
        return m_colourVariants.Length;
    }

    /// <summary>
    /// Eye colour wraps: with 3 variants, eyeColour 4 gives variant 1. It must still be
    /// non-negative, and an empty variant array throws on the modulo. Skin colour is used as is and
    /// must be in range.
    /// </summary>
    public Texture2D GetTexture(int eyeColour, int skinColour)
    {
        return m_colourVariants[eyeColour % m_colourVariants.Length].m_skinColourTextures[skinColour];
    }
}
