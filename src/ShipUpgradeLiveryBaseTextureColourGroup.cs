/*
 * Holds three colours and a default text colour for a livery base texture, and registers itself as
 * a colour group in ShipUpgradeEquippableCatalogue.
 */
using UnityEngine;
using UnityEngine.Serialization;
using JalreFen;

[CreateAssetMenu( menuName = "Space Crew/Ship Livery Colour Group" )]
public class ShipUpgradeLiveryBaseTextureColourGroup : CatalogueScriptableObject
{
	[SerializeField]
	private Color m_color1;

	[SerializeField]
	private Color m_color2;

	[SerializeField]
	private Color m_color3;

	[SerializeField]
	private Color m_defaultTextColor;

	/// <summary>
	/// The asset name is the key GetColourGroupByName looks up.
	/// </summary>
	public override string GetIdentifierName()
	{
		return name;
	}

    public override void AddToCatalogue()
    {
        Singleton<ShipUpgradeEquippableCatalogue>.Instance.AddColourItem( this );
    }

    public Color GetColor1()
    {
        return m_color1;
    }

    public Color GetColor2()
    {
        return m_color2;
    }

    public Color GetColor3()
    {
        return m_color3;
    }

    public Color GetDefaultTextColor()
    {
        return m_defaultTextColor;
    }
}
