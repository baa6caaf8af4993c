/*
 * Restricts navigation to selectables under one GameObject, optionally also by layer.
 * MatchesFilter tests the layer, then searches the hierarchy for the item. MatchesFilterLight
 * tests the layer only. It serves the list and default lookups, whose candidates already come from
 * the hierarchy, so the search is not repeated per item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterMaskUnderHierarchy : UIInteractionFilterMask
{
    [SerializeField]
    private bool m_useLayerMask;

    [SerializeField]
    private LayerMask m_layerMask;

    [SerializeField]
    private GameObject m_hierarchy;

    public override bool MatchesFilter(UISelectable uis)
    {
        // With the layer mask on, an item whose layer bit is clear is rejected before the
        // hierarchy search. A set bit falls through to that search.
        if (m_useLayerMask)
        {
            if (((1 << uis.gameObject.layer) & m_layerMask) != 0)
            { 
            }
            else
            { 
                return false;
            }
        }

        // GetComponentsInChildren includes m_hierarchy itself, skips inactive children and builds
        // a new array on each call, so each test is a linear scan.
        UISelectable[] allAvailable = m_hierarchy.GetComponentsInChildren<UISelectable>();

        for (int i = 0; i < allAvailable.Length; ++i)
        {
            if (allAvailable[i] == uis)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Layer test only. It is valid just for items already taken from m_hierarchy; with
    /// m_useLayerMask off it accepts anything.
    /// </summary>
    public bool MatchesFilterLight(UISelectable uis)
    {
        if (m_useLayerMask)
        {
            if (((1 << uis.gameObject.layer) & m_layerMask) != 0)
            { }
            else
            {
                return false;
            }
        }

        return true;
    }

    public override List<UISelectable> GetAllSelectable()
    {
        List<UISelectable> allItems = new List<UISelectable>();

        // Candidates come from the hierarchy, so only the layer and enabled checks are needed.
        foreach (UISelectable uis in m_hierarchy.GetComponentsInChildren<UISelectable>())
        {
            if (MatchesFilterLight(uis) == true &&
                uis.IsInteractionEnabled())
            {
                allItems.Add(uis);
            }
        }

        return allItems;
    }

    public override UISelectable GetDefaultItem()
    {
        UISelectable[] availableInHierarchy = m_hierarchy.GetComponentsInChildren<UISelectable>();

        UISelectable best = null;

        foreach (UISelectable uis in availableInHierarchy)
        {
            // An enabled default passing the layer test wins at once. Otherwise the first enabled
            // one in hierarchy order is the fallback.
            if (MatchesFilterLight(uis) == true &&
                uis.IsDefault() &&
                uis.IsInteractionEnabled())
            {
                return uis;
            }

            if (best == null && MatchesFilterLight(uis) && uis.IsInteractionEnabled())
            {
                best = uis;
            }
        }

        // Null when the hierarchy holds no enabled item passing the layer test.
        return best;
    }
}
