/*
 * Tracks the health of one ship hull section and reacts to hits on it. Start sets health from the
 * system upgrade scaled by a share multiplier. Splash-type direct hits spawn an effect, post hit
 * audio, subtract damage, switch on a damage mesh when health first drops below a threshold, mark
 * the shared damage mask and spread the unabsorbed share as splash through DamageUtils. Tick, run
 * through UpdateList while enabled, snapshots health for WasDestroyedThisFrame and feeds the
 * balance influencer. Every hit, direct or pass-through, is reported through the DoDamage event,
 * and pass-through hits change nothing else.
 */
using System;
using UnityEngine;
using WingroveAudio;

public class DamageableShipHullSection : DamageableCollider, UpdateList.ManualUpdateable
{
    [SerializeField]
    private float m_damageAbsorbFactorMinHealth;

    [SerializeField]
    private float m_damageAbsorbFactorMaxHealth;

    [SerializeField]
    private float m_damageAbsorbLerpCeiling = 1000f;

    [SerializeField]
    [AudioEventName]
    private string m_hitAudioEvent;

    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;

    [SerializeField]
    private float m_healthShareMultiplier = 1f;

    [SerializeField]
    private ShipUpgradeSystemReference m_systemUpgrade;

    [SerializeField]
    private DamageableMeshSharedMask m_damageableSharedMask;

    [SerializeField]
    private GenericShipMotionController m_shipMotion;

    [SerializeField]
    private GameObject m_hullDamageMesh;

    [SerializeField]
    private float m_damageMeshHealthThreshold = 0.33f;

    [SerializeField]
    private BalanceReactionInfluencer m_balanceInfluencer;

    [SerializeField]
    private int m_uiDisplayShieldIndex;

    [SerializeField]
    private bool m_noDamageMesh;

    public enum HullPlatingPosition
    {
        Forward,
        Rear,
        Upper,
        Lower
    }

    private float m_startingHealth;

    private float m_currentHealth;

    private float m_lastHealth;

    private bool m_useBalanceInfluencer;

    public event Action<DamageInformation, float> DoDamage;

    private void Start()
    {
        this.m_currentHealth = this.m_startingHealth = this.m_systemUpgrade.GetUpgrade().GetHealth() * this.m_healthShareMultiplier;

        if (this.m_balanceInfluencer != null)
        {
            this.m_useBalanceInfluencer = true;
        }
    }

    public int GetUIDisplayGroupIndex()
    {
        return this.m_uiDisplayShieldIndex;
    }

    /// <summary>
    /// True after a hit takes health from above 0 to 0, until the next Tick copies health into
    /// m_lastHealth.
    /// </summary>
    public bool WasDestroyedThisFrame()
    {
        return this.m_lastHealth > 0f && this.m_currentHealth <= 0f;
    }

    public float GetHealthNormalised()
    {
        return this.m_currentHealth / this.m_startingHealth;
    }

    /// <summary>
    /// Health rescaled so the damage-mesh threshold maps to 0 and full health to 1: a starting
    /// health of 300 and a threshold of 0.33 put the floor at 99, so health 200 gives 101 / 201,
    /// about 0.5, and 99 or less gives 0.
    /// </summary>
    public float GetHealthNormalisedDamageBuffer()
    {
        float min = this.m_damageMeshHealthThreshold * this.m_startingHealth;
        return Mathf.Clamp01((this.m_currentHealth - min) / (this.m_startingHealth - min));
    }

    public override void DoDirectDamage(ref DamageableCollider.DamageHitInfo dhi, DamageInformation di)
    {
        if (this.DoDamage != null)
        {
            this.DoDamage(di, di.GetMaxDamage());
        }

        if (di.GetDamageType() == DamageInformation.DamageType.InitialDoSplash)
        {
            if (di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect)
            {
                if (di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
                {
                    // The spawn point is pushed 0.05 off the surface along the normal and moved
                    // ahead by one frame of the ship's velocity.
                    JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxEnergyVsHull(this.transform, dhi.m_sourcePosition + dhi.m_surfaceNormal * 0.05f + m_shipMotion.GetVelocity() * Time.deltaTime, dhi.m_surfaceNormal);
                }
                else
                {
                    JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxProjectileVsHull(this.transform, dhi.m_sourcePosition + dhi.m_surfaceNormal * 0.05f + m_shipMotion.GetVelocity() * Time.deltaTime, dhi.m_surfaceNormal);
                }
            }

            if (!di.SuppressHitAudio())
            {
                WingroveRoot.Instance.PostEventGO(this.m_hitAudioEvent, this.m_audioVoice.GetAudioVoiceTarget());
            }

            if (this.m_currentHealth > 0f)
            {
                float currentHealth = this.m_currentHealth;
                this.m_currentHealth -= di.GetMaxDamage() * di.GetHullMultiplier();


                // Comparing health before and after the hit limits this to the hit that crosses
                // the threshold, so the mesh and destroy audio trigger once on the way down.
                if (this.m_currentHealth < (this.m_damageMeshHealthThreshold * this.m_startingHealth) && currentHealth >= (this.m_damageMeshHealthThreshold * this.m_startingHealth) && !this.m_noDamageMesh)
                {
                    this.m_hullDamageMesh.SetActive(true);
                    WingroveRoot.Instance.PostEventGO("HULL_SECTION_DESTROY", this.m_audioVoice.GetAudioVoiceTarget());
                }

                if (this.m_currentHealth <= 0f)
                {
                    this.m_currentHealth = 0f;
                }
            }

            // Absorbance depends on current health, so a section at zero health passes through
            // whatever its min-health factor leaves; splash still runs after health reaches 0.
            float passThroughRatio = Mathf.Clamp01(1f - this.GetDamageAbsorbance());

            if (passThroughRatio > 0f)
            {
                JalreFen.Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(dhi.m_sourcePosition, di, passThroughRatio, this);
            }

            if (dhi.m_hasUVs && !this.m_noDamageMesh)
            {
                this.m_damageableSharedMask.DamageFromRaycastHit(dhi.m_uv, 4f);
            }
        }
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        this.m_lastHealth = this.m_currentHealth;

        if (this.m_useBalanceInfluencer)
        {
            float health = this.m_currentHealth / this.m_startingHealth;
            // The difficulty value runs from -1 at full health through 0 at half health to 1 at
            // zero health.
            this.m_balanceInfluencer.SetDifficultyValue(1f - health * 2f);
        }
    }

    /// <summary>
    /// Lerps between the min-health and max-health factors by health over the ceiling: factors 0.2
    /// and 0.9, a ceiling of 1000 and health 500 give 0.55, leaving 0.45 to pass through; health at
    /// or above the ceiling gives the max-health factor.
    /// </summary>
    public override float GetDamageAbsorbance()
    {
        float t = Mathf.Clamp01(this.m_currentHealth / this.m_damageAbsorbLerpCeiling);
        return Mathf.Lerp(this.m_damageAbsorbFactorMinHealth, this.m_damageAbsorbFactorMaxHealth, t);
    }

    public override bool AcceptDamage()
    {
        return true;
    }

    public override void DoPassThroughDamage(float damage, DamageInformation di)
    {
        if (this.DoDamage != null)
        {
            this.DoDamage(di, damage);
        }
    }

    public override Vector3 GetVelocity()
    {
        return m_shipMotion.GetVelocity();
    }

    public override bool IsExternalCollider()
    {
        return true;
    }
}
