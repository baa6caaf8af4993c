/*
 * Tracks a fighter hull's health. Health is set lazily from the inspector value and can be scaled
 * by the mission difficulty's enemy health multiplier. Direct hits subtract the damage's maximum,
 * play a pooled hull effect and hit sound, and raise OnDestroy when health reaches zero;
 * pass-through damage is ignored. An invincible hull takes shrinking damage and is held above
 * zero. ForceDestroy raises OnDestroy with null damage information.
 */
using System;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// This script is responsible for tracking a fighter ship hull's health and playing its hit effects and audio
/// </summary>
public class DamageableFighterShipHull : DamageableCollider
{
    [SerializeField]
    private     float       m_startingHealth;
    [SerializeField]
    [AudioEventName]
    private     string      m_hitAudioEvent = "HULL_IMPACT";
    [SerializeField]
    private     int         m_xpToGiveOnDestroy;
    [SerializeField]
    private     bool        m_useDifficultySettings = true;
    [SerializeField]
    private     WingroveAudioVoice      m_audioVoice;
    [SerializeField]
    private     bool        m_resistAsteroidImpactDamage;

    private     bool        m_initialized;
    private     bool        m_didDestroy;
    private     bool        m_isInvincible;
    private     float       m_trueStartingHealth;
    private     float       m_currentHealth;

    private     void        Start()
    {
        Init();
    }

    /// <summary>
    /// Guarded by m_initialized, so Start, DoDirectDamage and GetHealthNormalised can all call it
    /// and whichever runs first sets health. A hit that arrives before Start still sees the proper
    /// starting value.
    /// </summary>
    private     void        Init()
    {
        if (!m_initialized)
        {
            m_initialized = true;
            if (m_useDifficultySettings)
            {
                // For example, a starting health of 100 with a multiplier of 1.5 gives 150 for
                // both current and true starting health.
                m_trueStartingHealth = m_currentHealth = m_startingHealth * MissionManager.Instance.GetCurrentDifficultySetting().m_enemyHealthMultiplier;
            }
            else
            {
                m_trueStartingHealth = m_currentHealth = m_startingHealth;
            }
        }
    }

    public event System.Action<DamageInformation> OnDestroy;

    public void SetInvincible() { m_isInvincible = true; }
    public int GetXPToGiveOnDestroy() { return m_xpToGiveOnDestroy; }
    public void SetXP(int xp) { m_xpToGiveOnDestroy = xp; }

    public override void DoDirectDamage(ref DamageHitInfo dhi, DamageInformation di)
    {
        Init();

        // Hulls set to resist asteroid impacts ignore all ShipImpact damage, including its effects
        // and sound.
        if ( di.GetDamageSource() == DamageInformation.DamageSource.ShipImpact && m_resistAsteroidImpactDamage )
        {
            return;
        }

        // Once health is zero, later hits do nothing, so this method raises OnDestroy at most
        // once.
        if (m_currentHealth > 0.0f)
        {
            float trueDamageMag = 1.0f;
            if ( m_isInvincible )
            {
                // Reduce the amount damaged based on how healthy the hull is, so it won't reach zero
                trueDamageMag = Mathf.Clamp01(GetHealthNormalised() - 0.05f);
            }
            m_currentHealth -= di.GetMaxDamage() * trueDamageMag;

            if ( m_isInvincible && m_currentHealth <= 0.0f )
            {
                // If a scaled hit still reaches zero, health is pinned at 1, so hits never destroy
                // an invincible hull.
                m_currentHealth = 1.0f;
            }

            if ( m_currentHealth <= 0.0f )
            {
                m_didDestroy = true;
                if ( OnDestroy != null )
                {
                    OnDestroy(di);
                }
                m_currentHealth = 0.0f;
            }

            if (di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect)
            {
                if (di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
                {
                    CommonObjectPoolReferences.Instance.DoFxEnergyVsHull(transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
                }
                else
                {
                    CommonObjectPoolReferences.Instance.DoFxProjectileVsHull(transform, dhi.m_sourcePosition, dhi.m_surfaceNormal);
                }
            }
            if ( !di.SuppressHitAudio() )
            {
                WingroveRoot.Instance.PostEventGO(m_hitAudioEvent, m_audioVoice.GetAudioVoiceTarget());
            }
        }    
    }

    public override float GetDamageAbsorbance()
    {
        return 1.0f;
    }

    public override void DoPassThroughDamage(float damage, DamageInformation di)
    {
        
    }

    public bool IsDestroyed()
    {
        return m_didDestroy;
    }

    [ContextMenu("Force Destroy")]
    public void ForceDestroy()
    {
        m_didDestroy = true;
        if (OnDestroy != null)
        {
            OnDestroy(null);
        }
        m_currentHealth = 0.0f;
    }

    public override bool AcceptDamage()
    {
        return true;
    }

    public float GetHealthNormalised()
    {
        Init();
        // Ratio of current health to the scaled starting health; for example, 75 of 150 gives 0.5.
        return m_currentHealth / m_trueStartingHealth;
    }

    public override bool IsExternalCollider() { return true; }
}
