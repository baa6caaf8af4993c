/*
 * Throws a grenade. It creates one from the prefab, parents it under the ship systems object, and
 * launches it from m_throwParent's position along its forward direction scaled by m_throwForce,
 * tagged as enemy or player damage.
 */
using JalreFen;
using UnityEngine;

public class CharacterGrenadeAttack : MonoBehaviour
{
    [SerializeField]
    private bool m_isEnemyBoarder;

    [SerializeField]
    private GameObject m_grenadePrefab;
    [SerializeField]
    private float m_throwForce;
    [SerializeField]
    private Transform m_throwParent;

    public void ThrowGrenade()
    {
        GameObject throwable = Instantiate(m_grenadePrefab);
        throwable.transform.parent = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform;
        DamageInformation.DamageTeam team = m_isEnemyBoarder ? DamageInformation.DamageTeam.EnemySource : DamageInformation.DamageTeam.PlayerSource;
        throwable.GetComponent<OnBoardGrenade>().Throw(team, m_throwParent.position, m_throwParent.forward * m_throwForce);
    }

}
