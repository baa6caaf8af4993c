/*
 * Selectable that always opts out of directional navigation searches.
 */
using UnityEngine;

public class UISelectableExcludeDirectionalSearches : UISelectable
{
    public override bool ExcludeFromDirectionalSearches()
    {
        return true;
    }
}
