/*
 * Keeps a singleton registry of equipment items, grouped into one list per equipment type, plus a
 * flat list of presets. Items join through AddItem, which uses GetAllOfType to create a type's
 * list on first use and then appends to that live list. Both name lookups scan the lists in order
 * and return the first item whose identifier name matches exactly.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrewEquipmentCatalogue : JalreFen.Singleton<CrewEquipmentCatalogue>
{
	public void AddItem(CrewEquipmentCatalogueItem add)
	{
		// With false, GetAllOfType returns the catalogue's own list, so adding to it stores the
		// item in the catalogue.
		GetAllOfType(add.GetCrewEquipmentType(), false).Add(add);
	}

    public void AddItem(CrewEquipmentCataloguePreset preset)
    {
        m_allPresets.Add(preset);
    }

    public List<CrewEquipmentCataloguePreset> GetAllPresets()
    {
        return m_allPresets;
    }

    public List<CrewEquipmentCatalogueItem> GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType type, bool filterVariants)
	{
		List<CrewEquipmentCatalogueItem> itemsOfType = null;
		m_allEquipmentItems.TryGetValue(type, out itemsOfType);
		if (itemsOfType == null)
		{
			itemsOfType = new List<CrewEquipmentCatalogueItem>();
			// The new empty list is stored so later adds reach the catalogue. Even a read-only
			// lookup of an unused type therefore creates an entry.
			m_allEquipmentItems[type] = itemsOfType;
		}

		if (filterVariants)
		{
			List<CrewEquipmentCatalogueItem> returnList = new List<CrewEquipmentCatalogueItem>();
			foreach (CrewEquipmentCatalogueItem item in itemsOfType)
			{
				returnList.Add(item);
	
			}
			return returnList;
		}
		else
		{
			return itemsOfType;
		}
	}

	
	public CrewEquipmentCatalogueItem GetByNameAndType(CrewEquipmentCatalogueItem.CrewEquipmentType type, string itemName)
	{
		List<CrewEquipmentCatalogueItem> itemsOfType = GetAllOfType(type, false);
		foreach (CrewEquipmentCatalogueItem item in itemsOfType)
		{
			if (item.GetIdentifierName() == itemName)
			{
				return item;
			}
		}

		return null;
	}

	public CrewEquipmentCatalogueItem GetByName(string itemName)
	{
		// This searches every type. If two types hold items with the same identifier, the one
		// returned depends on the dictionary's enumeration order.
		foreach (List<CrewEquipmentCatalogueItem> items in m_allEquipmentItems.Values)
		{
			foreach (CrewEquipmentCatalogueItem item in items)
			{
				if (item.GetIdentifierName() == itemName)
				{
					return item;
				}
			}
		}

		return null;
	}

	private Dictionary<CrewEquipmentCatalogueItem.CrewEquipmentType, List<CrewEquipmentCatalogueItem>> m_allEquipmentItems = new Dictionary<CrewEquipmentCatalogueItem.CrewEquipmentType, List<CrewEquipmentCatalogueItem>>();

    private List<CrewEquipmentCataloguePreset> m_allPresets = new List<CrewEquipmentCataloguePreset>();
}
