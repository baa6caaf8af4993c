/*
 * Skin colour asset filed under SkinColour. It holds a plain texture, a hairline texture, a colour
 * lookup index and the hair colour lookups allowed with this skin.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Character Appearance Data/Skin")]
public class CharacterAppearanceCatalogueItemSkin : CharacterAppearanceCatalogueItem
{   
    [SerializeField]
    private Texture2D m_texture;
    [SerializeField]
    private Texture2D m_hairlineTexture;
    [SerializeField]
    private int m_skinColourLookUp;
    [SerializeField]
    private int[] m_potentialHairColours;

    public override CharacterAppearanceType GetAppearanceType()
    {
        return CharacterAppearanceType.SkinColour;
    }

    /// <summary>
    /// A true withHairline picks the hairline texture, and false picks the plain one.
    /// </summary>
    public Texture2D GetTexture(bool withHairline)
    {
        if(withHairline)
        {
            return m_hairlineTexture;
        }

        return m_texture;
    }

    /// <summary>
    /// Returns the serialized array itself, not a copy.
    /// </summary>
    public int[] GetPotentialHairColoursLookup()
    {
        return m_potentialHairColours;
    }

    public int GetSkinColourLookUp()
    {
        return m_skinColourLookUp;
    }
}
