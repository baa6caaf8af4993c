/*
 * Tracks a character's health as a base pool minus two recoverable debts, radiation and oxygen
 * deprivation, and moves the character between Normal, Incapacitated and Dead. Damage arrives
 * through the damage receiver's DoDamage event and the fire controller's event, both hooked in
 * Start, and through direct calls to DoRadiationDamage and InstantIncapacitate; each of these
 * paths ends in CheckForIncapacitated, which performs the state change and raises OnIncapacitated
 * or OnDead. DoHealthUpdate is not a Unity callback, so some other object must call it every
 * frame; it advances the timers, applies oxygen deprivation, decays radiation and drives the
 * balance influencer and the damage flash visuals. LateUpdate clears the per-frame damage flag,
 * and Revive returns an incapacitated character to Normal.
 */
using System;
using UnityEngine;

public class CharacterHealthState : MonoBehaviour
{
    [SerializeField]
    private float m_reviveHealthFactorDefib = 0.75f;
    [SerializeField]
    private float m_healMedkitFactor = 0.4f;
    [SerializeField]
    private float m_startingHealth;
    [SerializeField]
    private DamageableStandard m_damageReceiver;
    [SerializeField]
    private CharacterAvatar m_characterAvatar;
    [SerializeField]
    private float m_incapacitatedTimerLength;
    [SerializeField]
    private float m_reviveHealthFactor;
    [SerializeField]
    private CharacterMovementController m_movementController;
    [SerializeField]
    private float m_radiationDamageRateMax;
    [SerializeField]
    private float m_oxygenDamageRate = 5f;
    [SerializeField]
    private float m_radiationRestoreRate = 0.5f;
    [SerializeField]
    private DamageFlash m_damageFlash;
    [SerializeField]
    private CharacterInMissionController m_inMissionController;
    [SerializeField]
    private CharacterFacialAnimController m_facialAnimation;
    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;
    [SerializeField]
    private bool m_straightToDead;
    [SerializeField]
    private GameObject m_transformToDisableWhileUndamagaeable;
    [SerializeField]
    private float m_impactDamage = 10f;
    [SerializeField]
    private float m_doOxygenDamageThreshold = 0.25f;
    [SerializeField]
    private BalanceReactionInfluencer m_balanceInfluencer;
    [SerializeField]
    private bool m_useBalanceInfluencer;
    [SerializeField]
    private float m_balanceReudctionMax = 0.75f;
    [SerializeField]
    private float m_asteroidKickStrength;

    /// <summary>
    /// Base health before the radiation and oxygen debts are subtracted; GetCurrentHealthTotal
    /// gives the value the game treats as health.
    /// </summary>
    private float m_currentHealth;
    /// <summary>
    /// Starts at MaxValue so a newly spawned character counts as not recently irradiated.
    /// </summary>
    private float m_timeSinceRadiationDamage = float.MaxValue;
    private float m_timeSinceOnBoardAttack = float.MaxValue;
    private float m_currentRadiationDamage;
    /// <summary>
    /// Radiation gathered since the last GetAndClearFrameRadiationDamage call.
    /// </summary>
    private float m_frameRadiationDamage;
    private float m_currentLackOfOxygenDamage;
    /// <summary>
    /// Scales direct damage in OnDamage and is lowered only by BuffDamageMultiplier.
    /// </summary>
    private float m_damageMultiplier = 1f;
    private CharacterState m_currentState;
    private float m_currentIncapacitatedTimer;
    /// <summary>
    /// Set in OnDamage and cleared in LateUpdate, so it holds only for the frame of the hit.
    /// </summary>
    private bool m_wasDamagedThisFrame;
    private float m_defenseStat;
    private float m_oxygenResistStat;
    private float m_radiationResistStat;

    public enum CharacterState
    {
        Normal,
        Incapacitated,
        Dead,
    }

    /// <summary>
    /// False until Start runs; until then CheckForIncapacitated and DoHealthUpdate do nothing.
    /// </summary>
    private bool m_initialized;
    /// <summary>
    /// Seconds of deprivation absorbed so far. It fills toward m_oxygenResistStat, and real oxygen
    /// damage starts only once it is full.
    /// </summary>
    private float m_oxygenResistTimer;
    private float m_onboardDefensePercentage;
    [SerializeField]
    private float m_oxygenAvailableDuringPurge;
    /// <summary>
    /// Reset by SetIsRevivingThisFrame; while it is 0.5 seconds or less, the incapacitation
    /// countdown is held.
    /// </summary>
    private float m_timeSinceRevived;

    public event System.Action<DamageInformation> OnIncapacitated;
    public event System.Action<DamageInformation> OnDead;
    public event System.Action OnRevive;
    private bool m_nearlyInvincible;

    public void SetNearlyInvincible(bool nearlyInvincible)
    {
        m_nearlyInvincible = nearlyInvincible;
    }

    public bool WasDamagedThisFrame()
    {
        return m_wasDamagedThisFrame;
    }

    public void BuffDamageMultiplier()
    {
        // Each call cuts incoming damage further: 1 goes to 0.8, then 0.64, then 0.512, and the
        // next call, which would give 0.4096, stops at the 0.5 floor.
        m_damageMultiplier *= 0.8f;
        if (m_damageMultiplier < 0.5f)
        {
            m_damageMultiplier = 0.5f;
        }
    }

    private void Start()
    {
        m_initialized = true;
        m_currentHealth = m_startingHealth;
        m_damageReceiver.DoDamage += OnDamage;

        if (m_characterAvatar.GetFireController() != null)
        {
            m_characterAvatar.GetFireController().OnTakeFireDamage += TakeFireDamage;
        }
    }

    public void MultiplyDefaultHealth(float amt)
    {
        // The chained assignment scales max health and refills current health to the new max, so
        // 100 times 1.5 sets both to 150; repeated calls compound.
        m_currentHealth = m_startingHealth *= amt;
    }

    public DamageFlash GetDamageFlash()
    {
        return m_damageFlash;
    }

    /// <summary>
    /// The parameter order is radiation then vacuum, which differs from the order the fields are
    /// assigned in.
    /// </summary>
    public void SetDefenseStats(float defense, float radiation, float vacuum, float onboardDefense)
    {
        m_defenseStat = defense;
        m_oxygenResistStat = vacuum;
        m_radiationResistStat = radiation;
        m_onboardDefensePercentage = onboardDefense;
    }

    public float GetOnBoardDefenseBoost()
    {
        return m_onboardDefensePercentage;
    }

    private void TakeFireDamage(float dmg)
    {
        if (m_nearlyInvincible)
        {
            // The scale is the health deficit divided by half of max health. With max 100 and a
            // total of 75, the deficit is 25, 25/50 is 0.5, and the damage is halved; at half
            // health or lower it reaches zero.
            dmg *= Mathf.Lerp(0f, 1f, 1f-Mathf.Clamp01((GetMaxHealth() - GetCurrentHealthTotal()) / (0.5f * GetMaxHealth())));
        }

        // Fire damage skips the defense stat and the damage multiplier and is applied in any
        // state, but CheckForIncapacitated only reacts while the character is Normal.
        m_currentHealth -= dmg;
        CheckForIncapacitated(null);
    }

    public float GetTimeSinceOnBoardAttack()
    {
        return m_timeSinceOnBoardAttack;
    }

    public float GetMaxHealth()
    {
        return m_startingHealth;
    }

    public float GetTimeUntilDead()
    {
        return m_incapacitatedTimerLength - m_currentIncapacitatedTimer;
    }

    private bool m_oneShotStraightToDead;

    /// <summary>
    /// When external is true, this one incapacitation goes straight to Dead; the flag is consumed
    /// in CheckForIncapacitated.
    /// </summary>
    public void InstantIncapacitate(bool external)
    {
        m_currentHealth = 0f;
        m_oneShotStraightToDead = external;
        CheckForIncapacitated(null);
    }

    private bool m_diedFromOxygen;

    /// <summary>
    /// Acts only on the move out of Normal, so later calls while Incapacitated or Dead do nothing.
    /// The test uses the health total, so debts alone can bring a character down.
    /// </summary>
    private void CheckForIncapacitated(DamageInformation di)
    {
        if (m_initialized)
        {
            if (GetCurrentHealthTotal() <= 0 && m_currentState == CharacterState.Normal)
            {
                // Both debts are cleared because health is forced to zero; Revive then starts from
                // base health alone.
                m_currentRadiationDamage = 0f;
                m_currentLackOfOxygenDamage = 0f;
                m_damageFlash.ResetIrradiated();

                if (m_characterAvatar.GetFireController() != null)
                {
                    m_characterAvatar.GetFireController().DoExtinguishImmediate();
                }

                if (m_straightToDead || m_oneShotStraightToDead)
                {
                    m_oneShotStraightToDead = false;
                    // For a boarder, this adds to the campaign kill count and credits the
                    // attacking character's crew data when the damage info carries one. Calls with
                    // null damage info, such as fire, oxygen, radiation or instant incapacitation,
                    // only add to the campaign count.
                    if (m_characterAvatar.GetEnemyBoarderController() != null)
                    {
                        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats().GetEnemyBoardersKilled().Increment();

                        if (di != null && di.GetFromCharacter() != null && di.GetFromCharacter().GetCrewMemberData() != null)
                        {
                            di.GetFromCharacter().GetCrewMemberData().GetStats().GetEnemyBoardersKilled().Increment();
                        }
                    }

                    m_currentHealth = 0;
                    m_currentState = CharacterState.Dead;
                    if (m_facialAnimation != null)
                    {
                        m_facialAnimation.SetDead();
                    }
                    m_transformToDisableWhileUndamagaeable.SetActive(false);
                    m_movementController.DetachIfOutside(true);

                    OnDead?.Invoke(di);
                }
                else
                {
                    m_currentHealth = 0;
                    m_currentState = CharacterState.Incapacitated;
                    m_currentIncapacitatedTimer = 0f;
                    if (m_facialAnimation != null)
                    {
                        m_facialAnimation.SetDead();
                    }
                    
                    m_transformToDisableWhileUndamagaeable.SetActive(false);
                    m_movementController.DetachIfOutside(true);
                    
                    OnIncapacitated?.Invoke(di);
                }
            }
        }
    }

    public void HealMedKit()
    {
        var amt = m_startingHealth * m_healMedkitFactor;
        Heal(amt);
    }

    /// <summary>
    /// The same amount is taken off each positive debt and also added to base health, and only
    /// while Normal. With max 100, base 60, radiation 10 and a heal of 40, radiation drops to 0 and
    /// base is capped at 100, giving a total of 100.
    /// </summary>
    public void Heal(float amt)
    {
        if (m_currentState == CharacterState.Normal)
        {
            if (m_currentRadiationDamage > 0)
            {
                m_currentRadiationDamage -= amt;
                if (m_currentRadiationDamage < 0)
                {
                    m_damageFlash.ResetIrradiated();
                    m_currentRadiationDamage = 0;
                }
            }

            if (m_currentLackOfOxygenDamage > 0)
            {
                m_currentLackOfOxygenDamage -= amt;
                if (m_currentLackOfOxygenDamage < 0)
                {
                    m_currentLackOfOxygenDamage = 0;
                }
            }

            m_currentHealth += amt;
            if (m_currentHealth > m_startingHealth)
            {
                m_currentHealth = m_startingHealth;
            }
        }
    }

    public float GetTimeSinceRadiationDamage()
    {
        return m_timeSinceRadiationDamage;
    }

    public float GetRadiationDamage()
    {
        return m_currentRadiationDamage;
    }

    public float GetOxygenDamage()
    {
        return m_currentLackOfOxygenDamage;
    }

    public bool ShouldShowOyxgenDamage()
    {
        // Shown while part of the resistance buffer is used up or an oxygen debt remains.
        return (m_oxygenResistTimer > 0 || m_currentLackOfOxygenDamage > 0) && m_currentState == CharacterState.Normal;
    }

    public float GetOyxgenResistTimerNormalised()
    {
        if (m_oxygenResistStat == 0)
        {
            return 0f;
        }
        // Gives the fraction of resistance left: 1 when the timer is empty and 0 when it is full.
        // A zero stat returns 0, which avoids dividing by zero.
        return 1-(m_oxygenResistTimer / m_oxygenResistStat);
    }

    public float GetOyxgenResistTimer()
    {
        if (m_oxygenResistStat == 0)
        {
            return 0f;
        }
        return Mathf.Max(m_oxygenResistStat-m_oxygenResistTimer, 0f);
    }

    private void OnDamage(DamageInformation di, float amt, Vector3 position, Vector3 normal, bool isDirect)
    {
        // Fire damage from the player team that comes through this receiver is dropped entirely.
        if (((di.GetDamageTeam() == DamageInformation.DamageTeam.PlayerSource) && (di.GetDamageSource() == DamageInformation.DamageSource.Fire)))
            return;

        // Damage that arrives while Incapacitated or Dead is ignored, and it causes no flash.
        if (m_currentState == CharacterState.Normal)
        {
            if (m_damageFlash != null)
            {
                m_damageFlash.DoFlash();
            }

            if (di.GetEffectHintType() == DamageInformation.EffectHintType.PunchEffect)
            {
                WingroveAudio.WingroveRoot.Instance.PostEventGO("PUNCH_IMPACT", m_audioVoice.GetAudioVoiceTarget());
            }

            if (di.GetDamageSource() == DamageInformation.DamageSource.InternalWeapon)
            {
                m_timeSinceOnBoardAttack = 0;
                // Onboard defense divides the damage: with 0.5, a hit of 20 becomes 20/1.5, about
                // 13.3.
                amt /= (1f+m_onboardDefensePercentage);
            }

            if (di.GetDamageSource() == DamageInformation.DamageSource.ShipImpact)
            {
                // Ship impacts deal a quarter of their damage, and when gravity is off they also
                // push the character away from the impact point.
                amt *= 0.25f;
                if (!JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetGravityGenerator().WasGravityOnLastFrame())
                {    
                    var offsetDirection = (this.transform.position-position).normalized;
                    m_characterAvatar.GetMovementController().AddMotionVelocityGravity(offsetDirection * m_asteroidKickStrength);
                }
            }
            
            if (m_nearlyInvincible)
            {
                // Damage is scaled by the health fraction, so at 30 percent total health a hit
                // deals 0.3 of its amount. This is gentler than the fire scaling, which reaches
                // zero at half health.
                var scaleDown = Mathf.Lerp(0f, 1f, (GetCurrentHealthTotal() / GetMaxHealth()));
                amt *= scaleDown;
            }

            // Each defense point removes one percent of the damage, up to 90 percent. A hit of 20
            // with defense 40 and multiplier 0.8 deals 20 × 0.6 × 0.8 = 9.6.
            float resistFig = Mathf.Clamp(m_defenseStat / 100f, 0f, 0.9f);
            m_currentHealth -= amt * (1f - Mathf.Clamp(resistFig, 0, 0.9f)) * m_damageMultiplier;
            CheckForIncapacitated(di);

            m_wasDamagedThisFrame = true;
        }
    }

    public CharacterState GetCurrentState()
    {
        return m_currentState;
    }

    public void SetIsRevivingThisFrame()
    {
        m_timeSinceRevived = 0;
    }

    /// <summary>
    /// Returns whether oxygen damage should build up this frame and puts the severity, from 0 to 1,
    /// in the out value. A safe room, an escape pod station or a carried space suit stops the
    /// damage, and the resistance timer absorbs deprivation before any damage is dealt.
    /// </summary>
    private bool ShouldDoOxygenDamage(out float oxygenDamageAmt)
    {
        if (m_nearlyInvincible)
        {
            oxygenDamageAmt = 0;
            m_timeSinceOnBoardAttack += Time.deltaTime;
            return false;
        }

        bool shouldDoOxygenDamage = true;
        oxygenDamageAmt = 1f;
        // Without a room area the character is treated as having no oxygen, with full severity 1.
        if (m_movementController.GetRoomArea() != null)
        {
            float fraction = m_movementController.GetRoomArea().GetAtmosphere().GetRoomOxygenNormalised();
            if (m_movementController.GetRoomArea().GetAtmosphere().IsBreached())
            {
                fraction = Mathf.Min(fraction, m_oxygenAvailableDuringPurge);
            }

            if (fraction >= m_doOxygenDamageThreshold)
            {
                shouldDoOxygenDamage = false;
            }
            else
            {
                // Severity rises steeply with the shortfall. With threshold 0.25 and fraction 0.1,
                // 0.15/0.25 is 0.6, and 0.6 to the power 2.5 is about 0.28.
                oxygenDamageAmt = Mathf.Pow(Mathf.Clamp01((m_doOxygenDamageThreshold-fraction) / m_doOxygenDamageThreshold), 2.5f);
            }
        }
        
        if (m_inMissionController != null && m_inMissionController.GetCurrentStation() != null && m_inMissionController.GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod)
        {
            shouldDoOxygenDamage = false;
        }
        
        // This is the per-frame advance of the onboard-attack timer. It runs in every state
        // because this method is called from each state branch.
        m_timeSinceOnBoardAttack += Time.deltaTime;
        if (m_inMissionController != null && m_inMissionController.GetCurrentCarriedItem() != null && m_inMissionController.GetCurrentCarriedItem().GetItemCategory() == CarryableItem.CarryableItemCategory.SpaceSuit)
        {
            shouldDoOxygenDamage = false;
        }

        // While the buffer is not full it fills at the severity rate and no damage is dealt. With
        // resist 3 at full severity, that gives three seconds of grace. Outside danger it drains
        // at one per second.
        float setResist = m_oxygenResistStat;
        if (shouldDoOxygenDamage)
        {
            if (m_oxygenResistTimer < setResist)
            {
                m_oxygenResistTimer += Time.deltaTime * oxygenDamageAmt;
                if (m_oxygenResistTimer > setResist)
                {
                    m_oxygenResistTimer = setResist;
                }
                shouldDoOxygenDamage = false;
            }
        }
        else
        {
            m_oxygenResistTimer -= Time.deltaTime;
            if (m_oxygenResistTimer < 0)
            {
                m_oxygenResistTimer = 0;
            }
        }

        return shouldDoOxygenDamage;
    }

    public void DoHealthUpdate()
    {
        if (m_initialized)
        {
            if (m_currentState == CharacterState.Incapacitated)
            {
                // The death countdown is held for half a second after each revive attempt.
                if (m_timeSinceRevived > 0.5f)
                {
                    if (m_useBalanceInfluencer)
                    {
                        m_balanceInfluencer.SetDifficultyValue(0.5f);
                    }
                    m_currentIncapacitatedTimer += Time.deltaTime;
                    if (m_currentIncapacitatedTimer > m_incapacitatedTimerLength)
                    {
                        m_currentState = CharacterState.Dead;
                        if (m_facialAnimation != null)
                        {
                            m_facialAnimation.SetDead();
                        }
                        m_transformToDisableWhileUndamagaeable.SetActive(false);
                        m_damageFlash.ReturnToNormal();
                        m_movementController.DetachIfOutside(true);

                        OnDead?.Invoke(null);
                    }
                }

                float oxygenDamageAmount = 0f;
                // While incapacitated, no oxygen damage is applied; the result only picks the
                // frozen flash, and the call also advances the shared timers.
                bool shouldDoOxygenDamage = ShouldDoOxygenDamage(out oxygenDamageAmount);

                m_damageFlash.SetFrozenDeadFlash(!m_straightToDead && shouldDoOxygenDamage);

                // Overrides the increment just made, so the onboard-attack timer stays at MaxValue
                // while incapacitated.
                m_timeSinceOnBoardAttack = float.MaxValue;
            }
            // This is a separate if and not an else, so a character that died in the block above
            // also runs this block in the same frame.
            if (m_currentState == CharacterState.Dead)
            {
                float oxygenDamageAmount = 0f;
                bool shouldDoOxygenDamage = ShouldDoOxygenDamage(out oxygenDamageAmount);

                m_damageFlash.SetFrozenDeadFlash(!m_straightToDead && shouldDoOxygenDamage);

                if (m_useBalanceInfluencer)
                {
                    m_balanceInfluencer.SetDifficultyValue(1f);
                }
            }

            if (m_currentState == CharacterState.Normal)
            {
                if (m_useBalanceInfluencer)
                {
                    if (m_movementController.GetCurrentMovementMode() == CharacterMovementController.MovementMode.EscapePod)
                    {
                        m_balanceInfluencer.SetDifficultyValue(0.75f);
                    }
                    else
                    {
                        // The value is minus the health fraction: -1 at full health and -0.5 at
                        // half.
                        m_balanceInfluencer.SetDifficultyValue(-(GetCurrentHealthTotal() / GetMaxHealth()));
                    }
                }

                float oxygenDamageAmount = 0;
                var shouldDoOxygenDamage = ShouldDoOxygenDamage(out oxygenDamageAmount);

                if (shouldDoOxygenDamage)
                {
                    // With rate 5 and severity 0.28, the debt grows by about 1.4 per second.
                    m_currentLackOfOxygenDamage += m_oxygenDamageRate * Time.deltaTime * oxygenDamageAmount;
                    if (!m_straightToDead)
                    {
                        m_damageFlash.DoOxygenDamageFlash();
                    }
                    CheckForIncapacitated(null);
                }
                else
                {
                    if (m_currentLackOfOxygenDamage > 0)
                    {
                        // Recovery runs at the full rate and is not scaled by severity.
                        m_currentLackOfOxygenDamage -= m_oxygenDamageRate * Time.deltaTime;
                        if (m_currentLackOfOxygenDamage < 0)
                        {
                            m_currentLackOfOxygenDamage = 0;
                        }
                    }
                }

                m_damageFlash.SetFrozenDeadFlash(false);
                if (m_movementController.GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose && shouldDoOxygenDamage)
                {
                    m_characterAvatar.GetAnimation().SetOnFire();
                }

                // Decay is skipped only on a frame where DoRadiationDamage reset the timer since
                // the last update; the increment below lets decay resume on the next frame.
                if (m_timeSinceRadiationDamage != 0)
                {
                    if (m_currentRadiationDamage > 0)
                    {
                        m_currentRadiationDamage -= m_radiationRestoreRate * Time.deltaTime;
                        if (m_currentRadiationDamage < 0)
                        {
                            m_damageFlash.ResetIrradiated();
                            m_currentRadiationDamage = 0;
                        }
                    }
                }
                m_timeSinceRadiationDamage += Time.deltaTime;

                if (m_damageFlash != null)
                {
                    // These thresholds use base health, not the total with debts. With max 100,
                    // below 50 shows the low-health flash, and below 25 shows the severe form.
                    if (m_currentHealth < m_startingHealth/2f)
                    {
                        bool badly = m_currentHealth < m_startingHealth/4f;
                        m_damageFlash.DoLowHealth(badly);
                    }
                    else
                    {
                        m_damageFlash.ReturnToNormal();
                    }
                }
            }
            // Advanced in every state.
            m_timeSinceRevived += Time.deltaTime;
        }
    }

    private void LateUpdate()
    {
        // Cleared in LateUpdate so that readers during Update still see a hit from this frame.
        m_wasDamagedThisFrame = false;
    }

    public void Revive(bool withDefib)
    {
        // Only an incapacitated character can be revived; no code here leaves Dead.
        if (m_currentState == CharacterState.Incapacitated)
        {
            m_currentState = CharacterState.Normal;
            if (withDefib)
            {
                m_currentHealth = m_startingHealth * m_reviveHealthFactorDefib;
            }
            else
            {
                m_currentHealth = m_startingHealth * m_reviveHealthFactor;
            }
            m_currentLackOfOxygenDamage = 0;
            m_currentRadiationDamage = 0;
            m_damageFlash.ResetIrradiated();
            if (m_facialAnimation != null)
            {
                m_facialAnimation.SetDead(false);
            }
            m_transformToDisableWhileUndamagaeable.SetActive(true);

            OnRevive?.Invoke();
        }
    }

    public void DoRadiationDamage(float amt)
    {
        if (m_initialized && m_currentState == CharacterState.Normal && !m_nearlyInvincible)
        {
            float resistFig = Mathf.Clamp(m_radiationResistStat / 100f, 0f, 0.9f);
            // Damage is the max rate times the amount times what resistance lets through. With
            // rate 10, amount 0.5 and resist 30, this gives 10 × 0.5 × 0.7 = 3.5.
            var damage = m_radiationDamageRateMax * (amt * (1f - resistFig));
            if (damage > 0f)
            {
                m_timeSinceRadiationDamage = 0;
                m_currentRadiationDamage += damage;
                m_frameRadiationDamage += damage;
                // The flash takes its heavier form once the radiation debt passes 5.
                m_damageFlash.DoRadiationDamage(m_currentRadiationDamage > 5f);
                CheckForIncapacitated(null);
            }
        }
    }

    public float GetAndClearFrameRadiationDamage()
    {
        // Reading clears the total, so each frame's radiation is reported only once.
        var toRet = m_frameRadiationDamage;
        m_frameRadiationDamage = 0f;
        return toRet;
    }

    public float GetCurrentHealthTotal()
    {
        // Base health minus both debts, kept between 0 and max: 80 − (10 + 5) gives 65.
        return Mathf.Clamp(m_currentHealth-(m_currentRadiationDamage+m_currentLackOfOxygenDamage), 0, m_startingHealth);
    }

    public float GetMaxDefense()
    {
        return m_defenseStat;
    }
    
    public float GetRadiationResist()
    {
        return m_radiationResistStat;
    }
    
    public float GetOxygenResist()
    {
        return m_oxygenResistStat;
    }
}
