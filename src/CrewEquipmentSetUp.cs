/*
 * Holds one crew member's equipped loadout. It is saved to JSON as a list of type, identifier and
 * variant triples, and nothing else is serialized. Reads resolve the triples into catalogue items
 * and cache them in a list and a by-type dictionary, which are rebuilt whenever m_isCached is
 * false. SetItem overwrites the entry of the same type, so a loadout built only through SetItem
 * holds at most one item per type. SetDefault fills each type with a random default item from the
 * catalogue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class CrewEquipmentSetUp
{
	[JsonObject(MemberSerialization.OptIn)]
	public class EquipmentPair
	{
		[JsonProperty]
		public CrewEquipmentCatalogueItem.CrewEquipmentType m_equipmentType;
		[JsonProperty]
		public string m_identifier;
		[JsonProperty]
		public int m_variantIndex;
	}

	public CrewEquipmentSetUp()
	{

	}

	/// <summary>
	/// New pair objects are created so that later edits to this copy don't change the source. The
	/// cache starts unbuilt and is resolved on the first read.
	/// </summary>
	public CrewEquipmentSetUp(CrewEquipmentSetUp copy)
	{
		this.m_isCached = false;

		foreach(EquipmentPair pair in copy.m_allItems)
		{
			EquipmentPair myPair = new EquipmentPair();
			myPair.m_equipmentType = pair.m_equipmentType;
			myPair.m_identifier = pair.m_identifier;
			myPair.m_variantIndex = pair.m_variantIndex;
			m_allItems.Add(myPair);
		}
	}

	/// <summary>
	/// This is the only persisted state. After deserialization m_isCached is false, so the first
	/// read resolves the identifiers against the catalogue.
	/// </summary>
	[JsonProperty]
	List<EquipmentPair> m_allItems = new List<EquipmentPair>();

	//Called when the items list is changed
	private void UpdateCache()
	{
		// An identifier the catalogue no longer knows gives a null entry. If two pairs share a
		// type, the list keeps both but the dictionary keeps the later one.
		m_cacheDictionary.Clear();
		m_cacheList.Clear();
		foreach(EquipmentPair item in m_allItems)
		{
			CrewEquipmentCatalogueItem catalogItem = CrewEquipmentCatalogue.Instance.GetByNameAndType(item.m_equipmentType, item.m_identifier);
			m_cacheList.Add(catalogItem);
			m_cacheDictionary[item.m_equipmentType] = catalogItem;
		}
		m_isCached = true;
	}

	public List<CrewEquipmentCatalogueItem> GetAllItems()
	{
		if (!m_isCached)
		{
			UpdateCache();
		}
		return m_cacheList;
	}

	public void SetItem(string identifier, int variantIndex)
	{
		// The identifier must name a catalogue item, because the overload below reads the item's
		// type and name right away.
		CrewEquipmentCatalogueItem item = CrewEquipmentCatalogue.Instance.GetByName(identifier);
		SetItem(item, variantIndex);
	}

	public void SetItem(CrewEquipmentCatalogueItem item, int variantIndex)
	{
		m_isCached = false;

		//First search to see if there's an existing item with that type in our list of equipment
		foreach(EquipmentPair item2 in m_allItems)
		{
			// Only the first pair of the matching type is updated, and the method returns straight
			// after.
			if (item2.m_equipmentType == item.GetCrewEquipmentType())
			{
				item2.m_identifier = item.GetIdentifierName();
				item2.m_variantIndex = variantIndex;
                UpdateCache();
				return;
			}
		}

		//If we did not find one, then add a new item to our list.
		EquipmentPair newItem = new EquipmentPair();
		newItem.m_identifier = item.GetIdentifierName();
		newItem.m_equipmentType = item.GetCrewEquipmentType();
		newItem.m_variantIndex = variantIndex;
		m_allItems.Add(newItem);

		UpdateCache();
	}
	
	/// <summary>
	/// This reads the pairs directly, without the cache. A type that isn't equipped gives 0, the
	/// same value as the first variant.
	/// </summary>
	public int GetVariantIndex(CrewEquipmentCatalogueItem.CrewEquipmentType equipmentType)
	{
		foreach(EquipmentPair pair in m_allItems)
		{
			if(pair.m_equipmentType == equipmentType)
			{
				return pair.m_variantIndex;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns null when the type isn't equipped or when its identifier didn't resolve.
	/// </summary>
	public CrewEquipmentCatalogueItem GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType equipmentType)
	{
		if (!m_isCached)
		{
			UpdateCache();
		}
		CrewEquipmentCatalogueItem item;
		m_cacheDictionary.TryGetValue(equipmentType, out item);
		return item;
	}

	//Locates all items of the specified type that are marked as default items and equips a random one of those
	private void SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType equipmentType)
	{
        List<CrewEquipmentCatalogueItem> options = CrewEquipmentCatalogue.Instance.GetAllOfType(equipmentType, false);
		List<CrewEquipmentCatalogueItem> defaultItems = new List<CrewEquipmentCatalogueItem>();
		foreach(CrewEquipmentCatalogueItem item in options)
		{
			if (item.IsDefaultItem())
			{
				defaultItems.Add(item);
			}
		}
		if (defaultItems.Count > 0)
		{
			// The integer Random.Range excludes its upper bound, so three defaults give an index
			// from 0 to 2. Variant 0 is always chosen, and a type with no default items keeps its
			// current entry.
			SetItem(defaultItems[UnityEngine.Random.Range(0, defaultItems.Count)], 0);
		}
	}

	//Equips a default item for every equipment type
	public void SetDefault()
	{
		// Each call goes through SetItem, so the cache is rebuilt once for every type that has
		// defaults.
		SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType.Boots);
		SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing);
		SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType.Gloves);
		SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear);
        SetDefault(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem);
    }

	/// <summary>
	/// The cache fields are not serialized, so every fresh or loaded instance starts uncached.
	/// </summary>
	bool m_isCached = false;
	List<CrewEquipmentCatalogueItem> m_cacheList = new List<CrewEquipmentCatalogueItem>();
	Dictionary<CrewEquipmentCatalogueItem.CrewEquipmentType, CrewEquipmentCatalogueItem> m_cacheDictionary = new Dictionary<CrewEquipmentCatalogueItem.CrewEquipmentType, CrewEquipmentCatalogueItem>();
}
