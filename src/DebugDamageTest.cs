/*
 * Stores a weapon definition and a private counter, and no methods read or change either.
 */
using UnityEngine;

public class DebugDamageTest : MonoBehaviour
{
    [SerializeField]
    private WeaponDefinition m_weaponDefinition;

    private int m_counter;

}
