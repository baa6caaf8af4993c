/*
 * Mouth variant asset filed under MouthVariant, holding one texture per skin colour.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Space Crew/Character Appearance Data/Mouth Variant")]
public class CharacterAppearanceCatalogueItemMouthVariant : CharacterAppearanceCatalogueItem
{
    [SerializeField]
    private Texture2D[] m_skinColourTextures;

    public override CharacterAppearanceType GetAppearanceType()
    {
        return CharacterAppearanceType.MouthVariant;
    }

    /// <summary>
    /// No wrapping is done, so skinColour must be a valid index into the texture array.
    /// </summary>
    public Texture2D GetTexture(int skinColour)
    {
        return m_skinColourTextures[skinColour];
    }
}
