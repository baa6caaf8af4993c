/*
 * Holds every registered upgrade item and livery colour group in a singleton, each kept in an
 * ordered list plus a dictionary keyed by identifier name. Assets register themselves through
 * AddToCatalogue; callers then look them up by name or enumerate them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using JalreFen;

public class ShipUpgradeEquippableCatalogue : Singleton<ShipUpgradeEquippableCatalogue>
{
	private List<ShipUpgradeEquippableCatalogueItem> m_allItems = new List<ShipUpgradeEquippableCatalogueItem>();
	private Dictionary<string, ShipUpgradeEquippableCatalogueItem> m_lookUpItems = new Dictionary<string, ShipUpgradeEquippableCatalogueItem>();

	private List<ShipUpgradeLiveryBaseTextureColourGroup> m_colourGroups = new List<ShipUpgradeLiveryBaseTextureColourGroup>();
	private Dictionary<string, ShipUpgradeLiveryBaseTextureColourGroup> m_lookUpColours = new Dictionary<string, ShipUpgradeLiveryBaseTextureColourGroup>();

	public void AddItem( ShipUpgradeEquippableCatalogueItem item )
	{
		m_allItems.Add( item );
		// A repeated identifier replaces the dictionary entry while the list keeps both, so
		// GetAllItems can hold items that name lookup no longer reaches.
		m_lookUpItems[item.GetIdentifierName()] = item;
	}

	public void AddColourItem( ShipUpgradeLiveryBaseTextureColourGroup colour )
	{
		m_colourGroups.Add( colour );
		m_lookUpColours[colour.GetIdentifierName()] = colour;
	}

	public ShipUpgradeEquippableCatalogueItem GetUpgradeByName( string referenceName )
	{
		ShipUpgradeEquippableCatalogueItem item = null;

		// An unknown name leaves item null, so callers get null rather than an exception.
		m_lookUpItems.TryGetValue( referenceName, out item );

		return item;
	}

	public ShipUpgradeLiveryBaseTextureColourGroup GetColourGroupByName( string referenceName )
	{
		ShipUpgradeLiveryBaseTextureColourGroup colour = null;

		m_lookUpColours.TryGetValue( referenceName, out colour );

		return colour;
	}

	public List<ShipUpgradeEquippableCatalogueItem> GetAllItems()
	{
		// Returns the live list, so changes made by callers alter the catalogue itself.
		return m_allItems;
	}

	public List<ShipUpgradeLiveryBaseTextureColourGroup> GetAllColours()
	{
		return m_colourGroups;
	}
}
