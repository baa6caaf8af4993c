/*
 * Hair colour asset filed under HairColour. It holds a texture, a lookup index, other facial hair
 * colours that may be used with a given chance, and two per-skin arrays of import values.
 */
using Unity.Jobs.LowLevel.Unsafe;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Character Appearance Data/Hair Colour")]
public class CharacterAppearanceCatalogueItemHairColour : CharacterAppearanceCatalogueItem
{
    [SerializeField]
    private Texture2D m_hairColourTexture;
    [SerializeField]
    private int m_hairColourLookupIndex;
    [SerializeField]
    private int[] m_possibleOtherFacialHairColours;
    [SerializeField]
    private float m_chanceOfOtherFacialHairColour;

    [SerializeField]
    private int[] m_bomberCrewImportForSkin;
    [SerializeField]
    private int[] m_bomberCrewImportForSkinAlt;

    /// <summary>
    /// Both arrays are indexed by skin, so skin must be within their lengths. The alternate array
    /// is read only when the first does not match. Example: skin 1 with arrays [4, 6] and [0, 9]
    /// and importValue 9 matches through the alternate.
    /// </summary>
    public bool IsValidForSkin(int skin, int importValue)
    {
        return m_bomberCrewImportForSkin[skin] == importValue || m_bomberCrewImportForSkinAlt[skin] == importValue;
    }

    public float GetChanceOfOtherFacialHairColour()
    {
        return m_chanceOfOtherFacialHairColour;
    }

    public int[] GetLinkedFacialHairColours()
    {
        // Returns the serialized array itself, so changes made to it change the asset.
        return m_possibleOtherFacialHairColours;
    }

    public int GetHairColourLookupIndex()
    {
        return m_hairColourLookupIndex;
    }

    public Texture2D GetTexture()
    {
        return m_hairColourTexture;
    }

    public override CharacterAppearanceType GetAppearanceType()
    {
        return CharacterAppearanceType.HairColour;
    }
}
