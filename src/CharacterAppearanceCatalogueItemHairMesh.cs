/*
 * Hair mesh asset whose catalogue type depends on a flag: facial hair meshes go under FacialHair,
 * and the rest go under HairModelType.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Character Appearance Data/Hair Mesh")]
public class CharacterAppearanceCatalogueItemHairMesh : CharacterAppearanceCatalogueItem
{
    [SerializeField]
    private Mesh m_hairMesh;
    [SerializeField]
    private bool m_requiresHairline;
    [SerializeField]
    private bool m_isFacialHair;

    public override CharacterAppearanceType GetAppearanceType()
    {
        // AddItem reads this when the asset registers, so changing the flag later does not move an
        // item already in the catalogue.
        if (m_isFacialHair)
        {
            return CharacterAppearanceType.FacialHair;
        }

        return CharacterAppearanceType.HairModelType;
    }

    public Mesh GetMesh()
    {
        return m_hairMesh;
    }

    public bool GetRequiresHairline()
    {
        return m_requiresHairline;
    }
}
