/*
 * Accepts only selectables whose GameObject layer is in a serialized layer mask. Candidate lists
 * and the default item are drawn from all active selectables in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterMaskByLayer : UIInteractionFilterMask
{
    [SerializeField]
    private LayerMask m_layerMask;

    public override bool MatchesFilter(UISelectable uis)
    {
        // The layer index becomes a single bit tested against the mask. For layer 5 the bit is 32,
        // which is nonzero only if the mask includes layer 5.
        if (((1 << uis.gameObject.layer) & m_layerMask) != 0)
        { 
            return true;
        }

        return false;
    }

    public override List<UISelectable> GetAllSelectable()
    {
        List<UISelectable> allItems = new List<UISelectable>();

        // Scans the whole scene on each call; inactive objects are not returned.
        foreach (UISelectable uis in UnityEngine.Object.FindObjectsOfType<UISelectable>())
        {
            if (MatchesFilter(uis) && uis.IsInteractionEnabled())
            {
                allItems.Add(uis);
            }
        }

        return allItems;
    }

    public override UISelectable GetDefaultItem()
    {
        UISelectable[] availableInHierarchy = UnityEngine.Object.FindObjectsOfType<UISelectable>();

        UISelectable best = null;

        foreach (UISelectable uis in availableInHierarchy)
        {
            // An enabled default on a matching layer wins at once. Otherwise the first enabled
            // match in scan order is kept as a fallback.
            if (MatchesFilter(uis) == true && uis.IsDefault() && uis.IsInteractionEnabled())
            {
                return uis;
            }

            if (best == null && MatchesFilter(uis) && uis.IsInteractionEnabled())
            {
                best = uis;
            }
        }

        // Null when nothing on the masked layers is enabled.
        return best;
    }
}
