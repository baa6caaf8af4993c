/*
 * Gathers every FighterWingMember below this object, inactive ones included, into one new
 * FighterWing at start.
 */
using UnityEngine;

public class AddChildrenToWing : MonoBehaviour
{
    private void Start()
    {
        var wing = new FighterWing();

        foreach (FighterWingMember f in GetComponentsInChildren<FighterWingMember>(true))
        {
            f.AddToWing(wing);
        }
    }
}
