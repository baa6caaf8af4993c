/*
 * On collision, deals splash damage to any DamageableCollider it hits, at the first contact point.
 * It then kicks any ship motion controller along the negated relative velocity, and if the ship
 * has ShipSystems every crew member detaches if outside. The time of the last damage is kept for
 * GetTimeSinceDamage.
 */
using UnityEngine;

public class AsteroidDamageCollider : MonoBehaviour
{
    [SerializeField]
    float m_splashSize = 2.0f;
    [SerializeField]
    float m_maxDamage = 1000f;
    [SerializeField]
    float m_minDamage = 10f;
    [SerializeField]
    float m_shieldMultiplier = 10f;
    [SerializeField]
    float m_hullMultiplier = 10f;
    [SerializeField]
    float m_kickSizeMultiplier = 1f;

    float m_timeOfDamage;

    private void OnCollisionEnter(Collision collision)
    {
        DamageableCollider damageCollider = collision.collider.GetComponent<DamageableCollider>();

        if (damageCollider != null)
        {
            DamageInformation damageInfo = new DamageInformation(DamageInformation.DamageType.InitialDoSplash, DamageInformation.DamageSource.ShipImpact, m_splashSize, m_maxDamage, m_minDamage, DamageInformation.DamageTeam.All, DamageInformation.EffectHintType.ProjectileType, null);
            // The hull multiplier fills both the second and the third multiplier slot.
            damageInfo.SetMultipliers(m_shieldMultiplier, m_hullMultiplier, m_hullMultiplier);

            DamageableCollider.DamageHitInfo hitInfo = new DamageableCollider.DamageHitInfo();
            hitInfo.m_hasUVs = false;
            hitInfo.m_sourcePosition = collision.contacts[0].point;
            hitInfo.m_surfaceNormal = collision.contacts[0].normal;

            damageCollider.DoDirectDamage(ref hitInfo, damageInfo);

            // Only collisions that dealt damage update this time.
            m_timeOfDamage = Time.timeSinceLevelLoad;
        }

        GenericShipMotionController shipMotion = collision.gameObject.GetComponent<GenericShipMotionController>();

        if(shipMotion != null)
        {
            shipMotion.Kick(-collision.relativeVelocity * m_kickSizeMultiplier, collision.contacts[0].point);

            if(collision.gameObject.GetComponent<ShipSystems>() != null)
            {
                foreach(CharacterAvatar crew in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
                {
                    crew.GetMovementController().DetachIfOutside(false);
                }
            }
        }
    }

    public float GetTimeSinceDamage()
    {
        // Until the first damage the stored time is 0, so this returns the time since the level
        // loaded.
        return Time.timeSinceLevelLoad - m_timeOfDamage;
    }
}
