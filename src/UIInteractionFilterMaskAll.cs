/*
 * Accepts every selectable, drawing candidates from all active UISelectable objects found across
 * the loaded scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterMaskAll : UIInteractionFilterMask
{ 
    public override bool MatchesFilter(UISelectable uis)
    {
        return true;
    }

    public override List<UISelectable> GetAllSelectable()
    {
        List<UISelectable> allItems = new List<UISelectable>();

        // FindObjectsOfType skips inactive objects and scans the scene on every call, so cost
        // grows with scene size.
        foreach (UISelectable uis in UnityEngine.Object.FindObjectsOfType<UISelectable>())
        {
            if (uis.IsInteractionEnabled())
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
            // The first enabled item marked default is returned at once. Otherwise the first
            // enabled item seen is used, and that order comes from FindObjectsOfType.
            if (uis.IsDefault() == true && uis.IsInteractionEnabled())
            {
                return uis;
            }

            if (best == null && MatchesFilter(uis) && uis.IsInteractionEnabled())
            {
                best = uis;
            }
        }

        // Null when no enabled selectable exists.
        return best;
    }
}
