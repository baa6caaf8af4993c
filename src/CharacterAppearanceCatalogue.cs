/*
 * Keeps the character appearance assets in one singleton catalogue, grouped by appearance type,
 * and answers lookups by type, by model index and by name. Each item registers itself through
 * AddToCatalogue, which calls AddItem with the type its concrete subclass reports. Type lists are
 * created on demand by GetItemsFor. Per-model lists are filtered from those lists once and then
 * cached, so items must be added before the first model query for that type. The abstract item
 * class holds the model filter, import indices and random weight that the appearance subclasses
 * share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterAppearanceCatalogue : JalreFen.Singleton<CharacterAppearanceCatalogue>
{
    /// <summary>
    /// Master lists, one per appearance type. Each list holds an item at most once because AddItem
    /// checks before adding.
    /// </summary>
    private Dictionary<CharacterAppearanceCatalogueItem.CharacterAppearanceType, List<CharacterAppearanceCatalogueItem>> m_allItems = new Dictionary<CharacterAppearanceCatalogueItem.CharacterAppearanceType, List<CharacterAppearanceCatalogueItem>>();
    /// <summary>
    /// Cache of per-model subsets, keyed by type and then by model index. Each subset holds the
    /// items whose MatchesModel passed when it was first built, and AddItem never refreshes it.
    /// </summary>
    private Dictionary<CharacterAppearanceCatalogueItem.CharacterAppearanceType, Dictionary<int, List<CharacterAppearanceCatalogueItem>>> m_applicableItems = new Dictionary<CharacterAppearanceCatalogueItem.CharacterAppearanceType, Dictionary<int, List<CharacterAppearanceCatalogueItem>>>();

    public void AddItem(CharacterAppearanceCatalogueItem item)
    {
        // GetItemsFor returns the stored list itself, so adding to it updates the catalogue
        // directly. The Contains check stops a repeated registration of the same item from
        // duplicating it.
        List<CharacterAppearanceCatalogueItem> items = GetItemsFor(item.GetAppearanceType());

        if (!items.Contains(item))
        {
            items.Add(item);
        }
    }

    public List<CharacterAppearanceCatalogueItem> GetItemsFor(CharacterAppearanceCatalogueItem.CharacterAppearanceType type)
    {
        List<CharacterAppearanceCatalogueItem> items = null;
        // An unknown type yields null here and gets an empty list stored. This method therefore
        // never returns null, and the list it returns is the one held in the dictionary.
        m_allItems.TryGetValue(type, out items);

        if (items == null)
        {
            items = new List<CharacterAppearanceCatalogueItem>();
            m_allItems[type] = items;
        }

        return items;
    }

    public List<CharacterAppearanceCatalogueItem> GetItemsApplicableForModel(CharacterAppearanceCatalogueItem.CharacterAppearanceType type, int modelIndex)
    {
        Dictionary<int, List<CharacterAppearanceCatalogueItem>> dic = null;
        m_applicableItems.TryGetValue(type, out dic);

        if (dic == null)
        {
            dic = new Dictionary<int, List<CharacterAppearanceCatalogueItem>>();
            m_applicableItems[type] = dic;
        }

        List<CharacterAppearanceCatalogueItem> items = null;
        // A model index not yet seen is filtered from the full type list once. Example: items A
        // (no filter), B (mask 5) and C (mask 2) with modelIndex 2 give [A, B], since 5 & 4 = 4
        // and 2 & 4 = 0.
        dic.TryGetValue(modelIndex, out items);

        if (items == null)
        {
            List<CharacterAppearanceCatalogueItem> allItems = GetItemsFor(type);
            items = new List<CharacterAppearanceCatalogueItem>();

            foreach(CharacterAppearanceCatalogueItem item in allItems)
            {
                if (item.MatchesModel(modelIndex))
                {
                    items.Add(item);
                }
            }

            // The filtered list is stored and returned from then on. Items added later for this
            // type therefore appear in GetItemsFor but are missing here.
            dic[modelIndex] = items;
        }

        return items;
    }

    public CharacterAppearanceCatalogueItem GetItemByNameAndType(CharacterAppearanceCatalogueItem.CharacterAppearanceType type, string itemName)
    {
        // This call also creates an empty entry for a type that has none. The first item whose
        // identifier (the asset name) equals itemName wins, and null means no match.
        List<CharacterAppearanceCatalogueItem> items = GetItemsFor(type);

        foreach(CharacterAppearanceCatalogueItem item in items)
        {
            if (item.GetIdentifierName() == itemName)
            {
                return item;    
            }
        }

        return null;
    }

    // just iterate everything and return a name:
    public CharacterAppearanceCatalogueItem GetItemByName(string itemName)
    {
        // Searches every type's list in turn. If the same name exists under two types, which item
        // is found depends on Dictionary enumeration order, which Dictionary does not guarantee.
        foreach (List<CharacterAppearanceCatalogueItem> items in m_allItems.Values)
        {
            foreach (CharacterAppearanceCatalogueItem item in items)
            {
                if (item.GetIdentifierName() == itemName)
                {
                    return item;
                }
            }
        }

        return null;
    }
}

/// <summary>
/// Base for the appearance assets: a serializable asset that the catalogue files under the type
/// GetAppearanceType reports, with a weight exposed through GetRandomWeighting.
/// </summary>
public abstract class CharacterAppearanceCatalogueItem : CatalogueScriptableObject, RandomWeighting.IRandomWeighting
{
    public enum CharacterAppearanceType
    {
        SkinColour,
        EyeVariant,
        MouthVariant,
        HairColour,
        HairModelType,
        BaseModelType,
        FacialHair,
    }

    [SerializeField]
    private bool m_filterForModelType;
    [SerializeField]
    private int m_modelTypeFilterMask;

    [SerializeField]
    private bool m_isBomberCrewImport;
    [SerializeField]
    private int m_bomberCrewImportIndex;
    [SerializeField]
    private List<int> m_bomberCrewImportArray;

    [SerializeField]
    private bool m_matchItemIndex;

    /// <summary>
    /// Defaults to 1, so items carry equal weight unless the asset sets otherwise.
    /// </summary>
    [SerializeField]
    private float m_randomWeighting = 1;

    public abstract CharacterAppearanceType GetAppearanceType();

    public bool IsBomberCrewImport()
    {
        return m_isBomberCrewImport;
    }

    public bool IsBomberCrewImportFor(int index)
    {
        // The single import index is tested first, so it matches even when the import list is null
        // or lacks it. With no list, only that index matches.
        if (index == m_bomberCrewImportIndex)
        {
            return true;
        }

        if (m_bomberCrewImportArray != null)
        {
            return m_bomberCrewImportArray.Contains(index);
        }

        return false;
    }

    public bool ShouldMatchIndex()
    {
        return m_matchItemIndex;
    }

    /// <summary>
    /// A cleared flag or a zero mask both mean no filtering. Otherwise bit modelTypeIndex of the
    /// mask must be set: mask 6 (binary 110) accepts indices 1 and 2 and rejects 0. C# takes an int
    /// shift count modulo 32, so index 32 tests the same bit as index 0.
    /// </summary>
    public bool MatchesModel(int modelTypeIndex)
    {
        // there are two cases. if we have no model filter, then everything is okay
        if (!m_filterForModelType || m_modelTypeFilterMask == 0)
        {
            return true;
        }

        // if we have a model filter, then we have to do this check.
        return (m_modelTypeFilterMask & (1 << modelTypeIndex)) != 0;
    }

    public override string GetIdentifierName()
    {
        // The identifier is the Unity object name, which both name lookups in the catalogue
        // compare against.
        return name;
    }

    public float GetRandomWeighting()
    {
        return m_randomWeighting;
    }

    public override void AddToCatalogue()
    {
        // Files this asset under whatever GetAppearanceType returns at the moment of the call.
        JalreFen.Singleton<CharacterAppearanceCatalogue>.Instance.AddItem(this);
    }
}
