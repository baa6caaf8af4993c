/*
 * Runs a thrown grenade's lifetime: Throw sets its team and pushes it, the first collision starts
 * the fuse, and Update applies ship gravity, counts down to detonation through the detonation
 * logic and then destroys the object after a delay.
 */
using UnityEngine;

public class OnBoardGrenade : MonoBehaviour
{
    [SerializeField] private GameObject m_undetonedHierarchy;
    [SerializeField] private GameObject m_fuseHierarchy;
    [SerializeField] private GameObject m_detonedHierarchy;
    [SerializeField] private Rigidbody m_rigidbody;

    /// <summary>
    /// Seconds from the first collision until detonation.
    /// </summary>
    [SerializeField] private float m_fuse;
    /// <summary>
    /// Seconds from detonation until the object is destroyed, since the timer is reset when it
    /// explodes.
    /// </summary>
    [SerializeField] private float m_removeDelay;
    [SerializeField] private LayerMask m_damageToLayers;
    [SerializeField] private IOnBoardGrenadeDetonation m_detonationLogic;

    [SerializeField] private ShipLooseItem m_looseItem;

    private bool m_didExplode = false;
    private bool m_hitSomething = false;
    private float m_timer;

    private DamageInformation.DamageTeam m_team;

    private void Awake()
    {
        m_undetonedHierarchy.SetActive(true);
        m_detonedHierarchy.SetActive(false);
    }

    public void Throw(DamageInformation.DamageTeam team, Vector3 startPosition, Vector3 throwForce)
    {
        m_team = team;
        this.transform.position = startPosition;
        // Applied as a single AddForce call in the default force mode.
        m_rigidbody.AddForce(throwForce);
    }

    private void Update()
    {
        // Keeps the explosion visuals at the parent's rotation however the grenade body has
        // tumbled.
        m_detonedHierarchy.transform.localRotation = Quaternion.identity;
        if (!m_looseItem.IsDetachedFromShip() && m_looseItem.GetRoomArea() != null && !m_looseItem.GetRoomArea().GetAtmosphere().IsBreached())
        {
            // Gravity pulls along the ship's own down axis only while the item is attached, inside
            // a room whose atmosphere is not breached.
            m_rigidbody.AddForce(-9.8f * JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.up);
            if (m_hitSomething)
            {
                // Damping removes a share of velocity clamped to at most all of it per frame; at
                // 0.02 seconds per frame that is 10%.
                m_rigidbody.velocity -= m_rigidbody.velocity * Mathf.Clamp01(Time.deltaTime * 5);
            }
        }

        if (m_hitSomething)
        {
            m_timer += Time.deltaTime;
            if (!m_didExplode)
            {
                if (m_timer >= m_fuse)
                {
                    m_timer = 0;
                    m_didExplode = true;

                    m_undetonedHierarchy.SetActive(false);
                    m_detonedHierarchy.SetActive(true);

                    if (m_detonationLogic != null)
                    {
                        m_detonationLogic.Detonate(m_team);
                    }
                }
            }

            if (m_didExplode)
            {
                if (m_timer >= m_removeDelay)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Later collisions leave the timer running, so the fuse counts from the first contact.
        m_fuseHierarchy.SetActive(true);
        m_hitSomething = true;
    }
}
