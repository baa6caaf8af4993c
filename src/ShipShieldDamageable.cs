/*
 * Keeps a ship shield's health, taking damage through the DoDamage event and recharging it in
 * Tick, which UpdateList calls only while the component is enabled. Start fixes the maximum health
 * from an upgrade or from difficulty scaling, and every rule about whether recharge may run and
 * how fast comes from the ShipShieldRechargeSettingBase in m_rechargeInfo. Hits reset
 * m_timeSinceHit, which holds recharge back by one delay while health is above zero and by a
 * separate delay once it is zero. At zero health the colliders are turned off and AcceptDamage
 * refuses damage, and the material colour follows normalised health.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class ShipShieldDamageable : DamageableStandard, UpdateList.ManualUpdateable
{
    [SerializeField]
	private ShipSystemHealth m_usesSystemHealth;
    [SerializeField]
    private BeamDisableableSystem m_beamDisableSystem;

    [SerializeField]
    private float m_startingHealth = 1000;

    [SerializeField]
	[AudioEventName]
	private string m_hitAudioEvent;
	[SerializeField]
	[AudioEventName]
	private string m_destroyAudioEvent = "SHIELD_SMASH";
	[SerializeField]
	[AudioEventName]
	private string m_rechargeName;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

    [SerializeField]
    private ShipShieldRechargeSettingBase m_rechargeInfo;

    [SerializeField]
	private Animation m_shieldAnimations;

	[SerializeField]
	private AnimationClip m_hitEffect;
	[SerializeField]
	private AnimationClip m_rechargeStartEffect;
	[SerializeField]
	private AnimationClip m_rechargeFinishEffect;
	[SerializeField]
	private AnimationClip m_destroyedEffect;

	[SerializeField]
	private Renderer m_renderer;

	[SerializeField]
	private ReusableGradient m_shieldColourGradient;

    [SerializeField]
    private bool m_useDifficultyScaling = true;

    [SerializeField]
	private ShipUpgradeSystemReference m_upgradeSystem;
	[SerializeField]
	private ReactorDrivenSystem m_reactorSystem;

	[SerializeField]
	private BalanceReactionInfluencer m_balanceInfluencer;

	[SerializeField]
    private TargetIdentifier m_targetIdentifier;
	[SerializeField]
	private bool m_invincibleIfGeneratorActive;
	[SerializeField]
	private bool m_resistAsteroidDamage;
	[SerializeField]
	private bool m_gunshipHack = false;
	[SerializeField]
	private bool m_doRumble = false;

    /// <summary>
    /// Current health, held between 0 and m_startingHealth by the clamps in OnDamageTaken and Tick;
    /// after Start, m_startingHealth acts as the maximum.
    /// </summary>
    private float m_health;
    /// <summary>
    /// Health captured at the top of each Tick, before recharge, so DidDropHealthBelowLastFrame
    /// compares against the value the frame started with.
    /// </summary>
    private float m_lastHealth;
    /// <summary>
    /// Seconds since the last direct hit or forced loss of health, compared against the recharge
    /// settings' delays to decide when recharge may begin.
    /// </summary>
    private float m_timeSinceHit;
	/// <summary>
	/// Whether the last Tick added health; Tick plays the recharge start clip only when this is
	/// false, so the clip marks the first frame of a recharge run.
	/// </summary>
	private bool m_rechargedPreviousFrame;

    private Collider[] m_colliders;

    private bool m_useBalanceInfluencer;

    private bool m_isOverdriveActive;

    private Material m_shieldMaterial;

    /// <summary>
    /// Colour input last written to the material, so SetColor runs only when the value changes.
    /// </summary>
    private float m_lastShieldValue;

    private bool m_nearlyInvincible;

    private string m_hitEffectName;
    private string m_rechargeStartEffectName;
    private string m_rechargeFinishEffectName;
    private string m_destroyedEffectName;

    /// <summary>
    /// Tick time accumulated since this component began ticking, read only by the m_gunshipHack
    /// damage ramp.
    /// </summary>
    private float m_timeSinceStart;

    public enum Direction
    {
        Strongpoint,
        Port,
        Starboard
    }

    void Start()
	{
		// Clip names are cached once so the clips can be played by name on m_shieldAnimations; all
		// four clips need to be assigned for Start to get past these lines.
		m_hitEffectName = m_hitEffect.name;
		m_rechargeStartEffectName = m_rechargeStartEffect.name;
		m_rechargeFinishEffectName = m_rechargeFinishEffect.name;
		m_destroyedEffectName = m_destroyedEffect.name;

		m_colliders = GetComponents<Collider>();

		// Starting at the delay means the first Tick's check (strictly greater) fails, but its
		// increment pushes the value past the delay, so recharge can run from the second Tick
		// without waiting for a hit delay at spawn.
		m_timeSinceHit = m_rechargeInfo.GetDelayAfterHit();
		// OnDamageTaken receives every damage event raised through DoDamage.
		DoDamage += OnDamageTaken;

		// Copying the shared material gives this shield its own instance, so the colour set in
		// Tick does not change other renderers that used the same material.
		m_shieldMaterial = m_renderer.sharedMaterial = Instantiate(m_renderer.sharedMaterial);

		//set up after the material exists, in case we turn it off now
		SetColliderStatus(true);

		// An upgrade's shield health replaces the serialized value and skips difficulty scaling;
		// without one, the serialized value is multiplied by the current difficulty's enemy health
		// multiplier, e.g. 1000 × 1.5 = 1500.
		if(m_upgradeSystem != null)
		{
			m_startingHealth = m_health = m_upgradeSystem.GetUpgrade().GetShieldHealth();
		}
		else if(m_useDifficultyScaling)
		{
			m_startingHealth *= JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_enemyHealthMultiplier;
		}

		// From here on m_startingHealth is the maximum used by the recharge clamps, ReplenishMax
		// and GetNormalisedHealth.
		m_health = m_startingHealth;

		if(m_balanceInfluencer != null)
		{
			m_useBalanceInfluencer = true;
		}
	}

    public void SetNearlyInvincible(bool nearlyInvincible)
    {
        m_nearlyInvincible = nearlyInvincible;
    }

    /// <summary>
    /// Colliders are also fetched lazily here, so SetEmpty or ReplenishMax called before Start
    /// still finds them.
    /// </summary>
    void SetColliderStatus(bool enabled)
    {
        if(m_colliders == null)
        {
            m_colliders = GetComponents<Collider>();
        }

        foreach (Collider c in m_colliders)
        {
            c.enabled = enabled;
		}
    }

    /// <summary>
    /// Restores full health at once, plays the recharge finish clip and re-enables the colliders,
    /// ignoring any delay or power state.
    /// </summary>
    public void ReplenishMax()
    {
        m_health = m_startingHealth;
        if(m_shieldAnimations != null)
        {
            m_shieldAnimations.Stop();
            m_shieldAnimations.Play(m_rechargeFinishEffectName);
        }

        SetColliderStatus(true);
    }

    /// <summary>
    /// Fraction of maximum health, e.g. 250 of 1000 gives 0.25; it scales damage, the colour
    /// gradient and the balance influencer.
    /// </summary>
    public float GetNormalisedHealth()
    {
        return m_health / m_startingHealth;
    }

	public bool DidRechargeLastFrame()
	{
		return m_rechargedPreviousFrame;
	}

    public bool IsOverdriveActive()
    {
        return m_isOverdriveActive;
    }

    /// <summary>
    /// True only on the frame health crosses the threshold, e.g. threshold 0.5 with 0.6 at the
    /// start of Tick and 0.45 now gives true, while 0.45 to 0.40 gives false.
    /// </summary>
    public bool DidDropHealthBelowLastFrame(float normalisedHealthThreshold)
    {
        float h = GetNormalisedHealth();
        return (m_lastHealth / m_startingHealth > normalisedHealthThreshold && h <= normalisedHealthThreshold);
    }

    /// <summary>
    /// Empties health and turns off colliders without audio, animation or resetting m_timeSinceHit,
    /// so the zero-health delay counts from the last hit rather than from this call.
    /// </summary>
    public void SetEmpty()
    {
        m_health = 0.0f;
        SetColliderStatus(false);
    }

    public void SetOverdrive(bool overdrive)
    {
        m_isOverdriveActive = overdrive;
    }

    /// <summary>
    /// Returns the normalised recharge speed once the delay for the current health state has
    /// passed, with isRecharging taken from whether the last Tick added health; before that it
    /// returns 0 and false.
    /// </summary>
    public float GetCurrentRechargeSpeed(out bool isRecharging)
    {
        if(m_health > 0.0f)
        {
            //heatlh good
            if (m_timeSinceHit > m_rechargeInfo.GetDelayAfterHit())
            {
                isRecharging = m_rechargedPreviousFrame;
                return m_rechargeInfo.GetRechargeRateNormalised();
            }
            
        }
        else
        {
            //health bad (destroyed)
            if(m_timeSinceHit > m_rechargeInfo.GetDelayAfterZeroHealth())
            {
                isRecharging = m_rechargedPreviousFrame;
                return m_rechargeInfo.GetRechargeRateNormalised();
            }
        }

        isRecharging = false;
        return 0.0f;
    }

    /// <summary>
    /// Damage is scaled in a fixed order: ship-impact resistance and the early-time ramp apply to
    /// any damage, the nearly-invincible factor only to positive direct hits, and then the
    /// generator rule and overdrive decide whether health drops at all.
    /// </summary>
    void OnDamageTaken(DamageInformation di, float amt, Vector3 position, Vector3 normal, bool isDirect)
    {
        if(m_resistAsteroidDamage)
        {
            if(di.GetDamageSource() == DamageInformation.DamageSource.ShipImpact)
            {
                // Impact damage is scaled by half the square of normalised health: full health
                // takes 0.5 of it, half health 0.125.
                amt *= GetNormalisedHealth() * 0.5f * GetNormalisedHealth();
            }
        }

        if(m_gunshipHack)
        {
            // For the first 25 s damage ramps from 0.05 to 0.75 of its value, e.g. at 10 s f = 0.4
            // gives 0.05 + 0.7 × 0.4 = 0.33; after 25 s it is unscaled.
            if(m_timeSinceStart < 25)
            {
                float f = m_timeSinceStart / 25.0f;
                amt *= Mathf.Lerp(0.05f, 0.75f, f);
            }
        }

		// Indirect or non-positive damage stops here and changes nothing, not even m_timeSinceHit.
		if (amt > 0.0f && isDirect)
		{
            if (m_nearlyInvincible)
            {
                // Damage shrinks as the shield weakens, e.g. at half health it is multiplied by
                // 0.55, and at zero by 0.1.
                float f = Mathf.Lerp(0.1f, 1.0f, GetNormalisedHealth());
                amt *= f;
            }

            // Pulse hints get the energy impact effect and every other hint except NoEffect gets
            // the projectile one.
            if(di.GetEffectHintType() != DamageInformation.EffectHintType.NoEffect)
            {
                if(di.GetEffectHintType() == DamageInformation.EffectHintType.PulseType)
                {
                    JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxEnergyVsShield(transform, position, normal);
                }
                else
                {
                    JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxProjectileVsShield(transform, position, normal);
                }
            }

            if(!di.SuppressHitAudio())
            {
                WingroveRoot.Instance.PostEventGO(m_hitAudioEvent, m_audioVoice.GetAudioVoiceTarget());
            }
        
			// With m_invincibleIfGeneratorActive set, health drops only while the recharge
			// settings report a rate of exactly zero.
			if (m_invincibleIfGeneratorActive)
			{
				if(m_rechargeInfo.GetRechargeRate() == 0.0f)
				{
					m_health -= amt * di.GetShieldMultiplier();
				}
			}
            else if(m_isOverdriveActive)
            {
                //do not get reduced when have an overdrive
            }
			else
			{
				// The damage source's shield multiplier scales the hit, e.g. 40 damage at 1.5
				// removes 60 health.
				m_health -= amt * di.GetShieldMultiplier();
			}

			// Health is clamped to exactly zero below so AcceptDamage and the zero-health recharge
			// branch in Tick both see the shield as broken.
			if (m_health <= 0.0f)
			{
				WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_audioVoice.GetAudioVoiceTarget());

                if (m_shieldAnimations != null)
                {
                    m_shieldAnimations.Stop();
                    m_shieldAnimations.Play(m_destroyedEffectName);
                }

                SetColliderStatus(false);

                m_health = 0.0f;

				if(m_doRumble)
				{
					JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerHit().Kick();
				}
			}
			else
			{
				//just being damaged
				if(m_shieldAnimations != null)
				{
					m_shieldAnimations.Stop();
					m_shieldAnimations.Play(m_hitEffectName);
				}
			}

			// Every positive direct hit restarts the recharge delay, including hits whose damage
			// was blocked by overdrive or the generator rule.
			m_timeSinceHit = 0.0f;
		}
	}

    /// <summary>
    /// Does nothing if health is already zero, so repeated calls do not replay the destroy audio or
    /// animation.
    /// </summary>
    public void SetDestroyed()
    {
        if(m_health != 0.0f)
        {
            m_timeSinceHit = 0.0f;
            m_health = 0.0f;
            SetColliderStatus(false);

            WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_audioVoice.GetAudioVoiceTarget());

            if (m_shieldAnimations != null)
            {
                m_shieldAnimations.Stop();
                m_shieldAnimations.Play(m_destroyedEffectName);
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

    /// <summary>
    /// Runs once per frame through UpdateList: it records last health, decides whether recharge is
    /// allowed, adds health after the right delay, then advances the hit timer and updates the
    /// colour.
    /// </summary>
    public void Tick()
    {
        m_timeSinceStart += Time.deltaTime;

        m_lastHealth = m_health;

        //do recharge

        bool canRecharge = true;

        // An unpowered setting only blocks recharge; m_timeSinceHit still advances below, so the
        // delay may already be met when power returns.
        if (!m_rechargeInfo.IsPowered())
        {
            canRecharge = false;
        }

		// A destroyed system health forces the shield to zero with the same effects as
		// SetDestroyed, only while health is nonzero, and blocks recharge for as long as the
		// system stays destroyed.
		if (m_usesSystemHealth != null && m_usesSystemHealth.IsDestroyed())
        {
            canRecharge = false;

            if (m_health != 0.0f)
            {
                m_timeSinceHit = 0.0f;
                m_health = 0.0f;
                SetColliderStatus(false);

                WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_audioVoice.GetAudioVoiceTarget());

                if (m_shieldAnimations != null)
                {
                    m_shieldAnimations.Stop();
                    m_shieldAnimations.Play(m_destroyedEffectName);
                }
            }
        }

        bool didRecharge = false;

        // The influencer value rises as the shield weakens, e.g. 1 − 0.25 = 0.75 at quarter
        // health, using health before this frame's recharge.
        if (m_useBalanceInfluencer)
        {
            //update influencer value
            m_balanceInfluencer.SetDifficultyValue(1.0f - GetNormalisedHealth());
        }

        if (canRecharge)
        {
            if (m_health > 0.0f)
            {
                //health good
                if (m_timeSinceHit > m_rechargeInfo.GetDelayAfterHit())
                {
                    if (m_health < m_startingHealth)
                    {
                        // The rate is a fraction of maximum health per second: 0.05 × 1000 × 0.02
                        // s adds 1 health this frame, 50 per second, so an empty-to-full refill
                        // takes 20 s.
                        float addHealth = m_rechargeInfo.GetRechargeRate() * m_startingHealth * Time.deltaTime;
                        m_health += addHealth;
                        didRecharge = true;
                        // An overshoot is clamped to the maximum and ends the run with the finish
                        // clip and, if a name is set, the recharge audio event.
                        if (m_health > m_startingHealth)
                        {
                            if(!string.IsNullOrEmpty(m_rechargeName))
                            {
                                WingroveRoot.Instance.PostEventGO(m_rechargeName, m_audioVoice.GetAudioVoiceTarget());
                            }
                            m_health = m_startingHealth;

                            if (m_shieldAnimations != null)
                            {
                                m_shieldAnimations.Stop();
                                m_shieldAnimations.Play(m_rechargeFinishEffectName);
                            }
                        }
                        else if(!m_rechargedPreviousFrame)
                        {
                            if (m_shieldAnimations != null)
                            {
                                m_shieldAnimations.Stop();
                                m_shieldAnimations.Play(m_rechargeStartEffectName);
                            }
                        }
                    }
                }
            }
            else
            {
                //health bad (destroyed)
                if (m_timeSinceHit > m_rechargeInfo.GetDelayAfterZeroHealth())
                {
                    if (m_health < m_startingHealth)
                    {
                        // Recharge from zero waits for the zero-health delay; the colliders come
                        // back on in the start-of-run branch below, on the first frame that adds
                        // health without reaching the maximum.
                        didRecharge = true;

                        float addHealth = m_rechargeInfo.GetRechargeRate() * m_startingHealth * Time.deltaTime;
                        m_health += addHealth;
                        if (m_health > m_startingHealth)
                        {
                            m_health = m_startingHealth;

                            if (m_shieldAnimations != null)
                            {
                                m_shieldAnimations.Stop();
                                m_shieldAnimations.Play(m_rechargeFinishEffectName);
                            }
                        }
                        else if(!m_rechargedPreviousFrame)
                        {
                            //recharging but not done so, must be re-startign up the shield or similar
                            SetColliderStatus(true);

                            if (m_shieldAnimations != null)
                            {
                                m_shieldAnimations.Stop();
                                m_shieldAnimations.Play(m_rechargeStartEffectName);
                            }
                        }
                    }
                }
            }
        }

        // Incremented after the delay checks, so those checks use the time measured up to the
        // previous Tick.
        m_timeSinceHit += Time.deltaTime;

        float v = 0.0f;
        // Zero health shows black, overdrive samples the gradient at 1, and otherwise the gradient
        // is sampled at normalised health.
        if(m_health <= 0.0f)
        {
            v = 0.0f;
        }
        else if(m_isOverdriveActive)
        {
            v = 1.0f;
        }
        else
        {
            v = GetNormalisedHealth();
        }

        if(v != m_lastShieldValue)
        {
            if(v == 0.0f)
            {
                m_shieldMaterial.SetColor("_Color", Color.black);
            }
            else
            {
                m_shieldMaterial.SetColor("_Color", m_shieldColourGradient.GetGradient().Evaluate(v));
            }

            m_lastShieldValue = v;
        }

        // Stored last so DidRechargeLastFrame and the next Tick's start-clip check see this
        // frame's outcome.
        m_rechargedPreviousFrame = didRecharge;
    }

    public override float GetDamageAbsorbance()
    {
        return base.GetDamageAbsorbance();
    }

    /// <summary>
    /// Damage is refused once health reaches zero, in step with the colliders being switched off.
    /// </summary>
    public override bool AcceptDamage()
    {
        //Not if it's inactive!
        if (m_health > 0.0f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Velocity comes from the target identifier when one is set; otherwise the shield reports
    /// zero.
    /// </summary>
    public override Vector3 GetVelocity()
    {
        if(m_targetIdentifier != null)
        {
            return m_targetIdentifier.GetVelocity();
        }

        return Vector3.zero;
    }

    public override bool CanStick()
    {
        return false;
    }

    public override bool IsExternalCollider()
    {
        return true;
    }
}
