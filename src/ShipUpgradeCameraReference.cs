/*
 * Holds a serialized upgrade reference string and exposes it read-only to other components.
 */
using UnityEngine;

public class ShipUpgradeCameraReference : MonoBehaviour
{
    [SerializeField]
    private string m_upgradeReference = null;
    
    public string GetUpgradeReference()
    {
        return m_upgradeReference;
    }
}
