/*
 * Limits candidates to selectables under one GameObject, optionally also by layer. The list and
 * default lookups do not check IsInteractionEnabled, so items with interaction off are still
 * returned. Inactive GameObjects are still left out, because GetComponentsInChildren runs without
 * includeInactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterMaskUnderHierarchyIncludeDisabled : UIInteractionFilterMask
{
    [SerializeField]
    private bool m_useLayerMask;

    [SerializeField]
    private LayerMask m_layerMask;

    [SerializeField]
    private GameObject m_hierarchy;

    public override bool MatchesFilter(UISelectable uis)
    {
        // Membership is found first and the layer is checked only on a match. A component appears
        // once in the array, so a layer miss ends in false.
        UISelectable[] allAvailable = m_hierarchy.GetComponentsInChildren<UISelectable>();

        for (int i = 0; i < allAvailable.Length; ++i)
        {
            if (allAvailable[i] == uis)
            {
                // With the layer mask off, membership alone is enough.
                if (m_useLayerMask)
                {
                    if (((1 << uis.gameObject.layer) & m_layerMask) != 0)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override List<UISelectable> GetAllSelectable()
    {
        List<UISelectable> allItems = new List<UISelectable>();

        foreach (UISelectable uis in m_hierarchy.GetComponentsInChildren<UISelectable>())
        {
            // MatchesFilter repeats the hierarchy search for every child, so this loop costs time
            // quadratic in the number of selectables.
            if (MatchesFilter(uis) == true)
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
            // The first default in hierarchy order wins, whether or not it is enabled. Otherwise
            // the first matching item is the fallback.
            if (MatchesFilter(uis) == true && uis.IsDefault())
            {
                return uis;
            }

            if (best == null && MatchesFilter(uis))
            {
                best = uis;
            }
        }

        // Null only when no child passes the layer test or the hierarchy has no selectables.
        return best;
    }
}
