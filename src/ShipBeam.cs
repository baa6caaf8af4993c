/*
 * A continuous beam that the shared projectile batch drives on each of its ticks. DoPreUpdate
 * advances a widen or shrink scale and supplies a fixed 1000-unit ray; the batch raycasts it;
 * DoPostUpdate applies damage from the hit and draws the beam to the hit point. SetUp must run
 * first, because it resets state and registers the beam with the batch; OnDisable unregisters it.
 * Disengage starts the shrink, and the beam returns itself to the pool once its scale has reached
 * zero. Damage is either spread across frames or dealt in full on the first hit.
 */
using JalreFen;
using UnityEngine;

public class ShipBeam : MonoBehaviour, ShipProjectileBatch.IProjectile
{
    /// <summary>
    /// Normal widens the beam toward full scale. TurningOff shrinks it to zero and then pools the
    /// object.
    /// </summary>
    private enum State
    {
        Normal,
        TurningOff
    }

    [SerializeField]
    private float m_widenTime;

    [SerializeField]
    private float m_hideTime;

    [SerializeField]
    private SimpleBeamDisplay m_beamDisplay;

    [SerializeField]
    private bool m_doScaling;

    [SerializeField]
    private ProjectileEffectScaler m_scaler;

    [SerializeField]
    private bool m_doAllDamageOnFirstHit;

    [SerializeField]
    private bool m_spawnExplosionOnFirstHit;

    [SerializeField]
    private CommonObjectPoolReferences.ExplosionType m_hitExplosion;

    /// <summary>
    /// Visual width factor from 0 to 1, passed to the beam display.
    /// </summary>
    private float m_currentScale;

    private float m_damageMultiplier;

    private WeaponDefinition m_weaponDefinition;

    private DamageInformation m_damageInformation;

    private ShipProjectileBatch.RayInformation m_rayInformation = new ShipProjectileBatch.RayInformation();

    /// <summary>
    /// Countdown in seconds. While it is positive, hits are sent with no effect hint and with hit
    /// audio muted, so hit effects appear only at random intervals.
    /// </summary>
    private float m_damageFXDelay;

    /// <summary>
    /// Set on the first frame the raycast damages something. In first-hit mode it makes every later
    /// frame deal zero damage.
    /// </summary>
    private bool m_hasHit;

    private State m_currentState;

    public void SetUp(WeaponDefinition wd, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
    {
        m_damageMultiplier = damageMultiplier;
        m_weaponDefinition = wd;
        if (m_doScaling)
        {
            m_scaler.SetEffectScale(powerScaleNormalised);
        }
        // The starting damage amount is per frame (damage × multiplier × deltaTime). DoPostUpdate
        // recomputes it every frame anyway.
        m_damageInformation = new DamageInformation(DamageInformation.DamageType.InitialDoSplash, DamageInformation.DamageSource.ShipWeaponStandard, 3.5f, m_weaponDefinition.GetDamage() * m_damageMultiplier * Time.deltaTime, 0f, damageTeam, m_weaponDefinition.GetEffectHintType(), fromCharacter);
        m_damageInformation.SetMultipliers(m_weaponDefinition.GetDamageMultiplierShield(), m_weaponDefinition.GetDamageMultiplierHull(), m_weaponDefinition.GetDamageMultiplierArmour());
        m_currentState = State.Normal;
        m_currentScale = 0f;
        m_damageFXDelay = 0f;
        m_hasHit = false;
        // Registering makes the batch call DoPreUpdate and DoPostUpdate on this beam.
        Singleton<ShipProjectileBatch>.Instance.RegisterProjectile(this);
    }

    private void OnDisable()
    {
        // Removal is skipped when no batch instance exists.
        if (Singleton<ShipProjectileBatch>.Instance != null)
        {
            Singleton<ShipProjectileBatch>.Instance.RemoveProjectile(this);
        }
    }

    public void Disengage()
    {
        // Only a beam in the Normal state starts turning off, so repeated calls change nothing.
        if (m_currentState == State.Normal)
        {
            m_currentState = State.TurningOff;
        }
    }

    public ShipProjectileBatch.RayInformation DoPreUpdate()
    {
        if (m_currentState == State.Normal)
        {
            // A zero widen time gives full width at once instead of dividing by zero.
            if (m_widenTime == 0f)
            {
                m_currentScale = 1f;
            }
            else
            {
                // With a widen time of 0.5 s and 0.02 s frames, the scale grows by 0.04 per tick
                // and reaches 1 after 25 ticks.
                m_currentScale += Time.deltaTime * (1f / m_widenTime);
                if (m_currentScale > 1f)
                {
                    m_currentScale = 1f;
                }
            }
        }
        else if (m_currentState == State.TurningOff)
        {
            // This check reads the scale left from the previous tick, so the beam is pooled on the
            // tick after it first reaches zero. The code below still runs on that tick.
            if (m_currentScale <= 0f)
            {
                Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
            }
            if (m_hideTime == 0f)
            {
                m_currentScale = 0f;
            }
            else
            {
                m_currentScale -= Time.deltaTime * (1f / m_hideTime);
                if (m_currentScale < 0f)
                {
                    m_currentScale = 0f;
                }
            }
        }
        // When the timer drops below zero, this frame's hits carry the weapon's effect and audio,
        // and the next gap is drawn at random from 0.03 to 0.7 s.
        m_damageFXDelay -= Time.deltaTime;
        if (m_damageFXDelay < 0f)
        {
            m_damageFXDelay = Random.Range(0.03f, 0.7f);
            m_damageInformation.SetEffectHintType(m_weaponDefinition.GetEffectHintType());
            m_damageInformation.SetSuppressHitAudio(false);
        }
        else
        {
            m_damageInformation.SetEffectHintType(DamageInformation.EffectHintType.NoEffect);
            m_damageInformation.SetSuppressHitAudio(true);
        }
        // The ray starts at the beam origin, points along its forward axis and has a fixed
        // 1000-unit range. The layer mask follows the damage team.
        m_rayInformation.m_startPos = base.transform.position;
        m_rayInformation.m_direction = base.transform.forward;
        m_rayInformation.m_maxLength = 1000f;
        // A team not listed keeps the mask from the previous tick, which starts at 0.
        switch (m_damageInformation.GetDamageTeam())
        {
            case DamageInformation.DamageTeam.All:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersAll();
                break;
            case DamageInformation.DamageTeam.PlayerSource:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersPlayerSource();
                break;
            case DamageInformation.DamageTeam.EnemySource:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersEnemySource();
                break;
        }
        return m_rayInformation;
    }

    public void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
    {
        // In first-hit mode, the full weapon damage goes out once and later frames deal zero.
        // Otherwise damage is scaled by deltaTime, so over one second of hits it adds up to damage
        // × multiplier.
        if (m_doAllDamageOnFirstHit)
        {
            if (!m_hasHit)
            {
                m_damageInformation.SetDamageAmount(m_weaponDefinition.GetDamage() * m_damageMultiplier, 0f);
            }
            else
            {
                m_damageInformation.SetDamageAmount(0f, 0f);
            }
        }
        else
        {
            m_damageInformation.SetDamageAmount(m_weaponDefinition.GetDamage() * m_damageMultiplier * Time.deltaTime, 0f);
        }
        // On a miss, the effect timer is zeroed so the next hit shows its effect right away, and
        // the beam is drawn to its full 1000-unit length.
        if (!Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out var hitPoint))
        {
            m_damageFXDelay = 0f;
            hitPoint = base.transform.position + base.transform.forward * 1000f;
        }
        else
        {
            // The explosion plays only on the first hit, and only in first-hit mode.
            if (!m_hasHit && m_doAllDamageOnFirstHit)
            {
                Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(m_hitExplosion, hitPoint);
            }
            m_hasHit = true;
        }
        m_beamDisplay.SetUp(base.transform.position, hitPoint, m_currentScale);
    }
}
