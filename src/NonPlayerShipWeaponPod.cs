/*
 * At start, spawns the configured catalogue item's prefab under the spawn node, then hands the
 * item's weapon definition, the pod's firing transforms and animator, and the muzzle particle
 * settings to the turret weapon.
 */
using UnityEngine;

public class NonPlayerShipWeaponPod : MonoBehaviour
{
    [SerializeField]
    private ShipUpgradeEquippableCatalogueItem m_weaponToUse;

    [SerializeField]
    private ShipTurretWeapon m_weapon;

    [SerializeField]
    private Transform m_spawnNode;

    [SerializeField]
    private bool m_useMuzzleParticleSystems;

    [SerializeField]
    private ParticleSystem[] m_muzzleParticleSytems;

    [SerializeField]
    private int m_numToEmit;

    private void Start()
    {
        // Only the first prefab and the first weapon definition of the item are used.
        GameObject podObject = Object.Instantiate(m_weaponToUse.GetPrefabs()[0], m_spawnNode);
        WeaponPod weaponPod = podObject.GetComponent<WeaponPod>();
        m_weapon.SelectWeapon(m_weaponToUse.GetWeaponDefinitions()[0]);
        m_weapon.SelectTransforms(weaponPod.GetFiringTransforms());
        m_weapon.SelectAnimators(weaponPod.GetAnimator());
        m_weapon.SelectParticleSystem(m_useMuzzleParticleSystems, m_muzzleParticleSytems, m_numToEmit);
    }
}
