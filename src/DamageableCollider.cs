/*
 * Sets the contract for a collider that takes damage: direct hits with hit geometry, pass-through
 * damage with a plain amount, an absorbance value and an accept flag. It also gives default
 * velocity, sticking and external answers that subclasses may override.
 */
using UnityEngine;

/// <summary>
/// A generic damagable collider that can be hit by the Damageable entities
/// </summary>
public abstract class DamageableCollider : MonoBehaviour
{
    public struct DamageHitInfo
    {
        public bool m_hasUVs;
        public Vector3 m_sourcePosition;
        public Vector3 m_surfaceNormal;
        public Vector2 m_uv;
    };

    public abstract void        DoDirectDamage(ref DamageHitInfo dhi, DamageInformation di);
    public abstract float       GetDamageAbsorbance();
    public abstract void        DoPassThroughDamage(float damage, DamageInformation di);
    public abstract bool        AcceptDamage();

    public virtual Vector3      GetVelocity() { return Vector3.zero; }
    public virtual bool         CanStick() { return true; }
    public virtual bool         IsExternalCollider() { return false; }

}
