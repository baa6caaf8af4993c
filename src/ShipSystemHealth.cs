/*
 * Tracks one ship system's health, plus an optional reliability cycle: after a random delay the
 * system turns unreliable, and it breaks unless repair is reported before a countdown runs out.
 * Start reads upgrade values and subscribes OnDamage to the damage sources. Tick runs through
 * UpdateList while the component is enabled and advances the reliability timers, the beam-disable
 * visuals and the balance influence. OnDamage and ForceDestroy both drop health to zero and raise
 * OnDestroy, while Repair heals fully and raises OnRepair only from zero. Callers keep the break
 * countdown paused by calling SetRepairedThisFrame on every frame of repair.
 */
using UnityEngine;

public class ShipSystemHealth : IShipSystemHealth, UpdateList.ManualUpdateable
{
	[SerializeField]
	private float m_maxHealth;
	[SerializeField]
	private DamageableStandard m_damageable;
	[SerializeField]
	private DamageableEngine m_damageableEngine;
	[SerializeField]
	private DamageFlash m_damageFlash;
	[SerializeField]
	private ShipUpgradeSystemReference m_upgradeSystem;
	[SerializeField]
	private bool m_doReliability;
	[SerializeField]
	private float m_reliabilityTimeDuration = 600f;
	[SerializeField]
	private float m_timeFromUnreliableToBreak = 30f;
	[SerializeField]
	private Animation m_unreliableAnimation;
	[SerializeField]
	private AnimationClip[] m_unreliableAnimationClips;
	[SerializeField]
	private float m_rumbleIntensityOnDestroy = 1f;
	[SerializeField]
	[NamedText]
	private string m_systemNameLanguageKey;
	[SerializeField]
	private BeamDisableableSystem m_beamDisableSystem;
	[SerializeField]
	[WingroveAudio.AudioEventName]
	private string m_destroyAudioEvent;
	[SerializeField]
	private WingroveAudio.WingroveAudioVoice m_voice;
	[SerializeField]
	private SystemHealthEmissiveIcon[] m_emissiveIcon;
	[SerializeField]
	private PlayerShipMotionControl m_motionControl;
	[SerializeField]
	private BalanceReactionInfluencer m_reactionInfluencer;
	[SerializeField]
	private bool m_doBalanceReactionInfluence;
	[SerializeField]
	private bool m_doSpeech = true;
	[SerializeField]
	private bool m_increaseStressFromFire;
	[SerializeField]
	private float m_stressIncreaseMax;
	[SerializeField]
	private int m_minFiresStressIncrease;
	[SerializeField]
	private int m_maxFiresStressIncrease;
	private float m_currentHealth;
	private float m_reliabilityFactor = 1f;
	/// <summary>
	/// Countup threshold for going unreliable, rolled by RecalculateUnreliableTime; float.MaxValue
	/// when the reliability factor is exactly 1.
	/// </summary>
	private float m_timeUntilUnreliableStart;
	private float m_currentReliabilityCountup;
	private bool m_isCurrentlyUnreliable;
	private float m_unreliableToBrokenCountdown;
	private float m_timeToAnimation;
	/// <summary>
	/// Starts at float.MaxValue to mean never repaired; Tick only advances it once
	/// SetRepairedThisFrame has reset it, so the sentinel is never overrun.
	/// </summary>
	private float m_timeSinceRepair = float.MaxValue;
	/// <summary>
	/// Set by SetRepairedThisFrame and cleared at the end of Tick, so it covers a single frame.
	/// </summary>
	private bool m_repairedThisFrame;
	private ProcessedLanguageData.ProcessedString m_systemName;
	private bool m_showingDisable;
	private bool m_isInvicible;
	public event System.Action OnDestroy;

	public event System.Action OnRepair;

	public void SetInvincible(bool invincible)
	{
		m_isInvicible = invincible;
	}

	private void Start()
	{
		if (m_doReliability)
		{
			// The name is fetched only when reliability is on, but the speech trigger in OnDamage
			// also passes it.
			m_systemName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_systemNameLanguageKey).GetProcessed();
		}
		m_currentHealth = m_maxHealth;
		if (m_damageable != null)
		{
			m_damageable.DoDamage += OnDamage;
		}
		if (m_damageableEngine != null)
		{
			m_damageableEngine.DoDamage += OnDamage;
		}
		if (m_upgradeSystem != null)
		{
			// Upgrade values replace the serialized max health and the health set just above.
			m_maxHealth = (m_currentHealth = m_upgradeSystem.GetUpgrade().GetHealth());
			m_reliabilityFactor = m_upgradeSystem.GetUpgrade().GetReliability();
		}
		for (int i = 0; i < m_emissiveIcon.Length; i++)
		{
			m_emissiveIcon[i].SetColorStandard();
		}
		// Example: reliability factor 0.8 and duration 600 give a random delay in [0, 3000] plus
		// 45 (30 × 1.5).
		RecalculateUnreliableTime();
	}

	public bool UnreliableIsActive()
	{
		// Unreliability is suspended while the ship is landed at its station or a tutorial blocks
		// it; Tick clears any active unreliable state when this turns false.
		return m_doReliability && !JalreFen.Singleton<GameFeatureBlockSettings>.Instance.GetTutorialBlockSettingDetails().m_blockUnreliableSystems && m_motionControl.GetCurrentState() != PlayerShipMotionControl.CurrentShipState.Landed;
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
		// Stress only builds while the cycle is active, the system is not already unreliable and
		// it still has health.
		if (UnreliableIsActive() && !m_isCurrentlyUnreliable && m_currentHealth > 0f)
		{
			if (m_increaseStressFromFire)
			{
				int fireCount = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetFireCount();
				// InverseLerp clamps to 0..1. Example: min 2, max 6 and 4 fires give 0.5; with
				// stressIncreaseMax 2 the extra rate is 1, so the countup runs at double speed.
				float fireFactor = Mathf.InverseLerp(m_minFiresStressIncrease, m_maxFiresStressIncrease, fireCount);
				float extraStressRate = Mathf.Lerp(0f, m_stressIncreaseMax, fireFactor);
				m_currentReliabilityCountup += Time.deltaTime * extraStressRate;
			}
			m_currentReliabilityCountup += Time.deltaTime;
			// Each window of m_reliabilityTimeDuration gets its own roll: a threshold reached
			// inside the window triggers, and one beyond it is rerolled when the window ends. With
			// factor 0.8, about (600 − 45) / 3000 ≈ 18.5% of windows fail.
			if (m_currentReliabilityCountup > m_timeUntilUnreliableStart)
			{
				m_currentReliabilityCountup = 0f;
				SetUnreliable(isUnreliable: true);
			}
			else if (m_currentReliabilityCountup > m_reliabilityTimeDuration)
			{
				m_currentReliabilityCountup = 0f;
				RecalculateUnreliableTime();
			}
		}
		if (m_beamDisableSystem != null)
		{
			// Reacts only to changes in the beam state, and clears the irradiated look once the
			// beam releases the system.
			if (m_beamDisableSystem.GetIsDisabledByBeam() != m_showingDisable)
			{
				m_showingDisable = m_beamDisableSystem.GetIsDisabledByBeam();
				if (!m_showingDisable)
				{
					m_damageFlash.ResetIrradiated();
				}
			}
			if (m_showingDisable)
			{
				// While beam-disabled, radiation visuals are refreshed every tick without extra
				// flashes.
				m_damageFlash.DoRadiationDamage(addFlashes: false);
			}
		}
		// Leaves the unreliable state when the cycle is suspended or the system has been
		// destroyed.
		if ((!UnreliableIsActive() || m_currentHealth == 0f) && m_isCurrentlyUnreliable)
		{
			SetUnreliable(isUnreliable: false);
		}
		// The break countdown holds still on any frame where repair was reported.
		if (UnreliableIsActive() && m_isCurrentlyUnreliable && !(m_currentHealth <= 0f) && !m_repairedThisFrame)
		{
			m_unreliableToBrokenCountdown -= Time.deltaTime;
			if (m_unreliableToBrokenCountdown < 0f)
			{
				ForceDestroy();
			}
			else
			{
				m_timeToAnimation -= Time.deltaTime;
				if (m_timeToAnimation < 0f)
				{
					m_unreliableAnimation.Play(m_unreliableAnimationClips[UnityEngine.Random.Range(0, m_unreliableAnimationClips.Length)].name);
					// Replays a random unreliable clip every 3 to 7 seconds until the system
					// breaks or is repaired.
					m_timeToAnimation = UnityEngine.Random.Range(3f, 7f);
				}
			}
		}
		// Repair has to be reported again every frame to keep the countdown paused.
		m_repairedThisFrame = false;
		if (m_timeSinceRepair < float.MaxValue)
		{
			m_timeSinceRepair += Time.deltaTime;
		}
		// Difficulty is 0 while unreliable, 1 while destroyed and −1 otherwise.
		if (m_doBalanceReactionInfluence)
		{
			if (m_isCurrentlyUnreliable)
			{
				m_reactionInfluencer.SetDifficultyValue(0f);
			}
			else if (m_currentHealth <= 0f)
			{
				m_reactionInfluencer.SetDifficultyValue(1f);
			}
			else
			{
				m_reactionInfluencer.SetDifficultyValue(-1f);
			}
		}
	}

	private void RecalculateUnreliableTime()
	{
		m_currentReliabilityCountup = 0f;
		// A factor of exactly 1 disables unreliability; lower factors widen the random range.
		// Example: factor 0.5 doubles the duration.
		if (m_reliabilityFactor == 1f)
		{
			m_timeUntilUnreliableStart = float.MaxValue;
			return;
		}
		float randomDelay = UnityEngine.Random.Range(0f, m_reliabilityTimeDuration / (1f - m_reliabilityFactor));
		// The added 1.5 × break time keeps the failure from coming sooner than that after a reset.
		m_timeUntilUnreliableStart = randomDelay + m_timeFromUnreliableToBreak * 1.5f;
	}

	public bool IsUnreliable()
	{
		return m_isCurrentlyUnreliable;
	}

	public void SetUnreliable(bool isUnreliable)
	{
		// The countup resets on every call, even when the state does not change.
		m_currentReliabilityCountup = 0f;
		// Entering the unreliable state needs health above zero; leaving it is allowed at zero,
		// which the destruction paths rely on.
		if (m_isCurrentlyUnreliable != isUnreliable && (m_currentHealth > 0f || !isUnreliable))
		{
			if (isUnreliable && UnreliableIsActive())
			{
				m_isCurrentlyUnreliable = isUnreliable;
				JalreFen.Singleton<BalanceReactionState>.Instance.DoBalanceAdjust(1f, 1f, 20f, "Unreliable Kick");
				// Starts the countdown that Tick decrements towards ForceDestroy.
				m_unreliableToBrokenCountdown = m_timeFromUnreliableToBreak;
				m_unreliableAnimation.Play(m_unreliableAnimationClips[UnityEngine.Random.Range(0, m_unreliableAnimationClips.Length)].name);
				m_timeToAnimation = UnityEngine.Random.Range(3f, 7f);
				m_damageFlash.DoLowHealth(instant: false, once: true);
				if (m_doSpeech)
				{
					JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.SystemUnreliable, null, m_systemName);
				}
			}
			else
			{
				// Leaving restores normal visuals and rolls a fresh delay for the next failure.
				m_isCurrentlyUnreliable = isUnreliable;
				m_damageFlash.ReturnToNormal();
				RecalculateUnreliableTime();
			}
		}
	}

	private void OnDamage(DamageInformation di, float amt, Vector3 position, Vector3 normal, bool isDirect)
	{
		// Damage is ignored once destroyed and for non-positive amounts, so the destroy sequence
		// runs only once.
		if (m_currentHealth > 0f && amt > 0f)
		{
			// The boarder speech fires before invincibility zeroes the amount, so it still plays
			// on an invincible system.
			if (di.GetFromCharacter() != null && m_doSpeech)
			{
				JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnemyBoarderAttackingSystem, null, m_systemName);
			}
			if (m_isInvicible)
			{
				// An invincible system still flashes but loses no health.
				amt = 0f;
			}
			m_damageFlash.DoFlash();
			m_currentHealth -= amt;
			if (m_currentHealth <= 0f)
			{
				for (int i = 0; i < m_emissiveIcon.Length; i++)
				{
					m_emissiveIcon[i].SetColorDestroyed();
				}
				JalreFen.Singleton<BalanceReactionState>.Instance.DoBalanceAdjust(1f, 1f, 30f, "System Break Kick");
				// Unreliable is cleared here; SetUnreliable still allows leaving the unreliable
				// state at zero health.
				SetUnreliable(isUnreliable: false);
				m_damageFlash.DoLowHealth(instant: true, once: true);
				JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerHit().Kick();
				// Clamping to exactly zero is needed because Repair tests for health == 0.
				m_currentHealth = 0f;
				JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove(base.transform, 100f, 10f, m_rumbleIntensityOnDestroy);
				WingroveAudio.WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_voice.GetAudioVoiceTarget());
				if (this.OnDestroy != null)
				{
					this.OnDestroy();
				}
			}
		}
	}

	public void ForceDestroy()
	{
		// Acts only while health is positive, so OnDestroy is raised once per break. Unlike
		// OnDamage, it posts no balance adjust.
		if (!(m_currentHealth <= 0f))
		{
			SetUnreliable(isUnreliable: false);
			for (int i = 0; i < m_emissiveIcon.Length; i++)
			{
				m_emissiveIcon[i].SetColorDestroyed();
			}
			m_damageFlash.DoLowHealth(instant: true, once: true);
			JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerHit().Kick();
			m_currentHealth = 0f;
			WingroveAudio.WingroveRoot.Instance.PostEventGO(m_destroyAudioEvent, m_voice.GetAudioVoiceTarget());
			JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove(base.transform, 100f, 10f, m_rumbleIntensityOnDestroy);
			if (this.OnDestroy != null)
			{
				this.OnDestroy();
			}
		}
	}

	public bool IsDestroyed()
	{
		return m_currentHealth <= 0f;
	}

	public override bool IsTargetable()
	{
		return m_currentHealth > 0f;
	}

	public void SetRepairedThisFrame()
	{
		m_timeSinceRepair = 0f;
		m_repairedThisFrame = true;
	}

	public bool WasRepairedRecently()
	{
		// True within half a second of the last SetRepairedThisFrame, measured by Tick.
		return m_timeSinceRepair < 0.5f;
	}

	public void SetHealthNormalised(float amtNormalised)
	{
		// Example: 0.5 with max health 120 gives 60. The input is clamped, and the icons return to
		// standard even at zero.
		m_currentHealth = Mathf.Clamp01(amtNormalised) * m_maxHealth;
		m_damageFlash.ReturnToNormal();
		for (int i = 0; i < m_emissiveIcon.Length; i++)
		{
			m_emissiveIcon[i].SetColorStandard();
		}
	}

	public void Repair()
	{
		// Only a destroyed system, one clamped to exactly zero, is healed to full and raises
		// OnRepair.
		if (m_currentHealth == 0f)
		{
			m_damageFlash.ReturnToNormal();
			for (int i = 0; i < m_emissiveIcon.Length; i++)
			{
				m_emissiveIcon[i].SetColorStandard();
			}
			m_currentHealth = m_maxHealth;
			if (this.OnRepair != null)
			{
				this.OnRepair();
			}
		}
		// Repair also clears unreliability on a system that is not destroyed.
		if (m_isCurrentlyUnreliable)
		{
			SetUnreliable(isUnreliable: false);
		}
	}
}
