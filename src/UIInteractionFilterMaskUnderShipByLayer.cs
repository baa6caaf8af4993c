/*
 * Filters UI selectables for interaction by layer. A selectable matches when its GameObject's
 * layer is in m_layerMask. Both lookups search the active descendants of the ship systems object.
 * GetAllSelectable returns every match with interaction enabled. GetDefaultItem prefers the first
 * enabled match marked default.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInteractionFilterMaskUnderShipByLayer : UIInteractionFilterMask {

    [SerializeField]
    private LayerMask m_layerMask;
	
    public override bool MatchesFilter(UISelectable uis)
    {
        // The shift binds tighter than the &, so this tests the layer's bit in the mask. Layer 8
        // gives bit 256, and a non-zero result means the mask includes it.
        if ((1 << uis.gameObject.layer & m_layerMask) != 0)
        {
            return true;
        }
        return false;
    }

    public override List<UISelectable> GetAllSelectable()
    {
        List<UISelectable> result = new List<UISelectable>();
        // Passing false leaves out inactive objects.
        UISelectable[] componentsInChildren = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetComponentsInChildren<UISelectable>(false);
        foreach (UISelectable item in componentsInChildren)
        {
            if (MatchesFilter(item))
            {
                if (item.IsInteractionEnabled())
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }

    public override UISelectable GetDefaultItem()
    {
        UISelectable[] componentsInChildren = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetComponentsInChildren<UISelectable>(false);
        UISelectable result = null;
        foreach (UISelectable uis in componentsInChildren)
        {
            if (MatchesFilter(uis) && uis.IsDefault() && uis.IsInteractionEnabled())
            {
                // A default item returns at once. Otherwise the first enabled match seen stays as
                // the fallback, and the method returns null when nothing matches.
                return uis;
            }
            else if (result == null && MatchesFilter(uis))
            {
                if (uis.IsInteractionEnabled())
                {
                    result = uis;
                }
            }
        }
        return result;
    }
	
}
