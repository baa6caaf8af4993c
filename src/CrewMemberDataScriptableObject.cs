/*
 * Template asset, creatable from Unity's Create menu, that fixes a crew member's names, appearance
 * choices and equipment. The CrewMemberData constructor that takes this asset copies the names and
 * equipment items and passes the whole asset to CharacterAppearanceSetUp for appearance.
 */
using Newtonsoft.Json;
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Appearance Template")]
public class CrewMemberDataScriptableObject : ScriptableObject {
    [SerializeField]
    public string m_firstName;
    [SerializeField]
    public string m_surname;
    [SerializeField]
    public string m_modelType;
    [SerializeField]
    public string m_skinColourItem;
    [SerializeField]
    public string m_hairMeshItem;
    [SerializeField]
    public string m_hairColourItem;
    [SerializeField]
    public string m_facialHairMeshItem;
    [SerializeField]
    public string m_facialHairColourItem;
    [SerializeField]
    public string m_eyeVariantItem;
    [SerializeField]
    public int m_eyeColourIndex;
    [SerializeField]
    public string m_mouthVariantItem;

    /// <summary>
    /// Equipment item identifiers; only headgear and clothing carry a variant index.
    /// </summary>
    [SerializeField]
    public string m_headGear;
    [SerializeField]
    public int m_headGearVariantIndex;
    [SerializeField]
    public string m_gloves;
    [SerializeField]
    public string m_boots;
    [SerializeField]
    public string m_clothing;
    [SerializeField]
    public int m_clothingVariantIndex;
    [SerializeField]
    public string m_holster;
}
