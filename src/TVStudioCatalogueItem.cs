/*
 * A scriptable asset describing one news item: the named text key, which formatting to apply, two
 * textures and a middle texture layout, all read back through getters. AddToCatalogue files it in
 * the TV studio catalogue under the asset's own name.
 */
using UnityEngine;

/// <summary>
/// One news story for the TV studio ticker: its named text, which names are filled into it, and
/// the pictures shown with it.
/// </summary>
[CreateAssetMenu(menuName = "Space Crew/TV Studio Catalogue Item")]
public class TVStudioCatalogueItem : CatalogueScriptableObject
{
    /// <summary>
    /// Only stored and returned by GetFormatting; nothing in this class acts on the value.
    /// </summary>
    public enum Formatting
    {
        None,
        ShipName,
        ChampionName,
        ChampionNameShipName,
        CrewMemberName,
        CrewMemberNameRole,
        CrewMemberNameRoleShipName,
        CrewMemberShipName
    }

    public enum MiddleTextureFormat
    {
        None,
        CrewPortrait,
        ShipPortrait,
        Champion,
        ShipAndCrewPortrait
    }

    [SerializeField]
    [NamedText]
    private string m_namedText;

    [SerializeField]
    private Formatting m_formatting;

    [SerializeField]
    private Texture m_imageTexture;

    [SerializeField]
    private Texture m_imageTextureBackground;

    [SerializeField]
    private MiddleTextureFormat m_textureFormat;

    public string GetNamedText()
    {
        return m_namedText;
    }

    public Formatting GetFormatting()
    {
        return m_formatting;
    }

    public Texture GetImageTexture()
    {
        return m_imageTexture;
    }

    public Texture GetImageTextureBackground()
    {
        return m_imageTextureBackground;
    }

    public MiddleTextureFormat GetTextureFormat()
    {
        return m_textureFormat;
    }

    /// <summary>
    /// The asset name is the key, and the catalogue assigns by key, so of two assets with the same
    /// name the one added later replaces the earlier.
    /// </summary>
    public override string GetIdentifierName()
    {
        return name;
    }

    public override void AddToCatalogue()
    {
        JalreFen.Singleton<TVStudioCatalogue>.Instance.AddItem(this);
    }
}
