/*
 * Holds Inspector references to the health components for gravity, shields, oxygen, the left and
 * right engines and all conduits. It also references the front, rear, left and right weapon
 * stations, and it defines no methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipSystemDebug : MonoBehaviour
{
    [SerializeField]
    private ShipSystemHealth m_gravitySystemHealth;

    [SerializeField]
    private ShipSystemHealth m_shieldSystemHealth;

    [SerializeField]
    private ShipSystemHealth m_oxygenSystemHealth;

    [SerializeField]
    private ShipSystemHealth m_leftEngineSystemHealth;

    [SerializeField]
    private ShipSystemHealth m_rightEngineSystemHealth;

    /// <summary>
    /// An array, so any number of conduit health components can be assigned, including none.
    /// </summary>
    [SerializeField]
    private ShipSystemHealth[] m_allConduitsSystemHealth;

    [SerializeField]
    private WeaponStation m_frontWeaponStation;

    [SerializeField]
    private WeaponStation m_rearWeaponStation;

    [SerializeField]
    private WeaponStation m_leftWeaponStation;

    [SerializeField]
    private WeaponStation m_rightWeaponStation;
}
