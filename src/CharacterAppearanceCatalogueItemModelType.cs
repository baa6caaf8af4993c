/*
 * Base model asset filed under BaseModelType, holding a mesh, a model index, and lists of jabber
 * voice and yelp event names.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Character Appearance Data/Model Type")]
public class CharacterAppearanceCatalogueItemModelType : CharacterAppearanceCatalogueItem
{
    [SerializeField]
    private Mesh m_mesh;
    [SerializeField]
    private int m_modelTypeIndex;
    [SerializeField]
    private string[] m_jabberVoices;
    [SerializeField]
    private string[] m_jabberYelps;

    public override CharacterAppearanceType GetAppearanceType()
    {
        return CharacterAppearanceType.BaseModelType;
    }

    public Mesh GetMesh()
    {
        return m_mesh;
    }

    public int GetModelIndex()
    {
        return m_modelTypeIndex;
    }

    public int GetMaxJabbers()
    {
        return m_jabberVoices.Length;
    }

    public string GetJabberEvent(int index)
    {
        // Each list wraps by its own length, and GetMaxJabbers counts only the voices. With 3
        // voices, index 7 gives voice 1. An empty list throws on the modulo, and a negative index
        // falls outside the array.
        return m_jabberVoices[index % m_jabberVoices.Length];
    }

    public string GetYelpEvent(int index)
    {
        return m_jabberYelps[index % m_jabberYelps.Length];
    }
}
