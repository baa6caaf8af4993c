/*
 * Models reactor health as sections, where only the current section's bar takes damage. Emptying
 * the last section starts a subcritical countdown; unless repaired, that escalates to critical and
 * then to the reactor explosion. State only moves forward through Normal, SubCritical, Critical
 * and Destroyed, apart from a subcritical repair returning to Normal. Update drives the
 * countdowns, balance difficulty and a smoothed music parameter. RepairOverTime must be called on
 * every frame of repair, because Update clears the repair flag each frame.
 */
using UnityEngine;

public class ShipSystemHealthReactor : IShipSystemHealth
{
	public enum CurrentState
	{
		Normal,
		SubCritical,
		Critical,
		Destroyed
	}

	[SerializeField]
	private int m_numHealthSections = 3;
	[SerializeField]
	private float m_subcriticalTime = 45f;
	[SerializeField]
	private float m_criticalTime = 30f;
	[SerializeField]
	private float m_repairRateNormalised = 0.05f;
	[SerializeField]
	private float m_subcriticalRepairTime = 25f;
	[SerializeField]
	private DamageableStandard m_damageable;
	[SerializeField]
	private WingroveAudio.WingroveAudioVoice m_audioVoice;
	[SerializeField]
	private ShipUpgradeSystemReference m_upgradeReference;
	[SerializeField]
	private DamageFlash m_damageFlash;
	[SerializeField]
	private BalanceReactionInfluencer m_balanceInfluencer;
	[SerializeField]
	private MusicSelectionRuleTriggerName m_subcriticalTrigger;
	[SerializeField]
	private MusicSelectionRuleTriggerName m_criticalTrigger;
	[SerializeField]
	[NamedText]
	private string m_systemNameLanguageKey;
	[SerializeField]
	private SystemHealthEmissiveIcon[] m_iconColours;
	[SerializeField]
	private PlayerShipReactorExplode m_reactorExplode;
	private ProcessedLanguageData.ProcessedString m_systemName;
	private float m_currentHealth;
	/// <summary>
	/// Counts full sections besides the current bar. Example: 3 sections start as 2 spare plus a
	/// full bar.
	/// </summary>
	private int m_remainingSections;
	private CurrentState m_currentState;
	private float m_currentCountdown;
	/// <summary>
	/// Blocks damage after a section refill (3 s) or a recovery from subcritical (5 s); it is only
	/// counted down in Normal.
	/// </summary>
	private float m_invincibilityTimer;
	/// <summary>
	/// Seconds of repair towards m_subcriticalRepairTime; Update drains it when no repair happens
	/// that frame.
	/// </summary>
	private float m_subcriticalRepairProgress;
	private bool m_repairedThisFrame;
	private float m_healthPerSection;
	private float m_musicSubcriticalReactorProgress;
	private bool m_nearlyInvincible;
	/// <summary>
	/// Guards the explosion so it starts once, although FullReactorExplode can run on several
	/// frames.
	/// </summary>
	private bool m_hasStartedDestroyProcess;

	public void SetNearlyInvincible(bool nearlyInvincible)
	{
		m_nearlyInvincible = nearlyInvincible;
	}

	private void Start()
	{
		m_systemName = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_systemNameLanguageKey).GetProcessed();
		m_remainingSections = m_numHealthSections - 1;
		// Example: upgrade health 300 over 3 sections gives 100 per section.
		m_healthPerSection = m_upgradeReference.GetUpgrade().GetHealth() / m_numHealthSections;
		m_currentHealth = m_healthPerSection;
		m_damageable.DoDamage += OnDamage;
	}

	public void ActivateSelfDestruct()
	{
		// Jumps straight to critical from Normal or SubCritical and skips the subcritical
		// countdown.
		if (m_currentState != CurrentState.Destroyed && m_currentState != CurrentState.Critical)
		{
			WingroveAudio.WingroveRoot.Instance.PostEventGO("REACTOR_SUBCRITICAL", m_audioVoice.GetAudioVoiceTarget());
			m_damageFlash.DoDestroyed();
			m_currentCountdown = m_criticalTime;
			m_currentHealth = 0f;
			m_remainingSections = 0;
			m_subcriticalRepairProgress = 0f;
			m_currentState = CurrentState.Critical;
			// Clears subcritical music in case self-destruct starts from SubCritical.
			JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_subcriticalTrigger);
			JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_criticalTrigger);
			JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove(base.transform, 100f, 12f, 4f);
			JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerShockLong().Kick();
			for (int i = 0; i < m_iconColours.Length; i++)
			{
				m_iconColours[i].SetColorDestroyed();
			}
		}
	}

	private void OnDamage(DamageInformation di, float amt, Vector3 position, Vector3 normal, bool isDirect)
	{
		// Only a Normal reactor with health left and no invincibility time takes damage.
		if (m_currentState == CurrentState.Normal && m_invincibilityTimer <= 0f && !(m_currentHealth <= 0f))
		{
			if (m_nearlyInvincible)
			{
				// Lerp(0, 1, t) equals t. Example: overall 0.9 gives t 0.5, so damage is halved;
				// at or below 0.8 damage becomes zero, so this mode stops the reactor near 80%.
				float t = Mathf.Clamp01(Mathf.InverseLerp(0.8f, 1f, GetOverallNormalised()));
				float damageScale = Mathf.Lerp(0f, 1f, t);
				amt *= damageScale;
			}
			m_damageFlash.DoFlash();
			m_currentHealth -= amt;
			if (m_currentHealth < 0f)
			{
				if (m_remainingSections > 0)
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO("REACTOR_POWERDOWN", m_audioVoice.GetAudioVoiceTarget());
					JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerHit().Kick();
					m_remainingSections--;
					m_damageFlash.DoLowHealth(instant: false, once: true);
					// Excess damage is dropped: 30 health hit for 50 uses up a section and
					// restarts the bar at full, not at 80.
					m_currentHealth = m_healthPerSection;
					for (int i = 0; i < m_iconColours.Length; i++)
					{
						m_iconColours[i].SetColorDamaged();
					}
				}
				else
				{
					GoSubCritical();
				}
			}
			// Speech starts only once overall health falls below 90%.
			if (GetOverallNormalised() < 0.9f)
			{
				JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.OnReactorTakeDamage);
				if (di.GetFromCharacter() != null)
				{
					JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnemyBoarderAttackingSystem, null, m_systemName);
				}
			}
		}
	}

	public void GoSubCritical()
	{
		// Only a Normal reactor can go subcritical, so repeat calls do nothing.
		if (m_currentState == CurrentState.Normal)
		{
			JalreFen.Singleton<BalanceReactionState>.Instance.DoBalanceAdjust(1f, 2f, 30f, "Reactor Subcritical");
			m_damageFlash.DoLowHealth(instant: true, once: true);
			WingroveAudio.WingroveRoot.Instance.PostEventGO("REACTOR_SUBCRITICAL", m_audioVoice.GetAudioVoiceTarget());
			m_remainingSections = 0;
			m_currentState = CurrentState.SubCritical;
			m_currentCountdown = m_subcriticalTime;
			m_subcriticalRepairProgress = 0f;
			m_currentHealth = 0f;
			JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.ReactorSubcritical);
			JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.DoSubCritical();
			JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_subcriticalTrigger);
			JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove(base.transform, 100f, 12f, 4f);
			for (int i = 0; i < m_iconColours.Length; i++)
			{
				m_iconColours[i].SetColorDestroyed();
			}
			JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerShockLong().Kick();
		}
	}

	public void GoCritical()
	{
		// Critical is reachable here only from SubCritical; ActivateSelfDestruct covers other
		// paths.
		if (m_currentState != CurrentState.SubCritical)
		{
			return;
		}
		m_damageFlash.DoDestroyed();
		m_currentCountdown = m_criticalTime;
		m_currentState = CurrentState.Critical;
		m_subcriticalRepairProgress = 0f;
		m_currentHealth = 0f;
		JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_subcriticalTrigger);
		JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_criticalTrigger);
		JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.ReactorCritical);
		JalreFen.Singleton<RumbleMixer>.Instance.RegisterAutoRemove(base.transform, 100f, 12f, 4f);
		JalreFen.Singleton<ControllerRumble>.Instance.GetRumbleMixerShockLong().Kick();
	}

	public void InstantlyDestroyShip()
	{
		// From Normal, both transitions fire in turn because each one checks the state the one
		// before it set; the explosion starts regardless of state.
		m_currentHealth = 0f;
		GoSubCritical();
		GoCritical();
		FullReactorExplode();
	}

	public CurrentState GetCurrentState()
	{
		return m_currentState;
	}

	public float GetCurrentCountdownNormalised()
	{
		switch (m_currentState)
		{
		case CurrentState.Normal:
			return 1f;
		case CurrentState.SubCritical:
			return Mathf.Clamp01(m_currentCountdown / m_subcriticalTime);
		case CurrentState.Critical:
			return m_currentCountdown / m_criticalTime;
		default:
			return 0f;
		}
	}

	public void SkipCountdown()
	{
		m_currentCountdown = 0f;
	}

	public float GetCurrentCountdownExact()
	{
		return m_currentCountdown;
	}

	public bool IsDestroyed()
	{
		return m_currentState == CurrentState.Destroyed;
	}

	public override bool IsTargetable()
	{
		return m_currentHealth > 0f;
	}

	public bool CanBeRepaired()
	{
		if (m_currentState != CurrentState.Critical)
		{
			// Repair is possible in Normal and SubCritical only.
			return m_currentState != CurrentState.Destroyed;
		}
		return false;
	}

	public bool IsFullyRepaired()
	{
		// Fully repaired means every spare section is full and the current bar is above 95%.
		return m_remainingSections == m_numHealthSections - 1 && GetCurrentHealthBarNormalised() > 0.95f;
	}

	public int GetFullHealthBarSections()
	{
		return m_remainingSections;
	}

	public float GetCurrentHealthBarNormalised()
	{
		return m_currentHealth / m_healthPerSection;
	}

	public float GetOverallNormalised()
	{
		// Example: 1 spare section and a half bar out of 3 give 1/3 + 0.5/3 = 0.5.
		return (float)m_remainingSections / (float)m_numHealthSections + GetCurrentHealthBarNormalised() / (float)m_numHealthSections;
	}

	public float GetNumSectionsRemainingNormalised()
	{
		// A bar with any health counts as a section: 1 spare plus 40 health gives 2/3, while 0
		// health gives 1/3.
		if (m_currentHealth == 0f)
		{
			return (float)m_remainingSections / (float)m_numHealthSections;
		}
		return (float)(m_remainingSections + 1) / (float)m_numHealthSections;
	}

	public void RepairFinalise()
	{
		m_currentHealth = m_healthPerSection;
	}

	private void FullReactorExplode()
	{
		// Music is cleared on every call; only the explosion itself is guarded.
		JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_criticalTrigger);
		JalreFen.Singleton<MusicSelectionRules>.Instance.End();
		if (!m_hasStartedDestroyProcess)
		{
			m_hasStartedDestroyProcess = true;
			m_reactorExplode.Explode(delegate
			{
				// Destroyed is set only when the explosion reports back, so Critical persists
				// until then.
				m_currentState = CurrentState.Destroyed;
			});
		}
	}

	private void Update()
	{
		float musicProgressTarget = 1f;
		switch (m_currentState)
		{
		case CurrentState.Normal:
			m_invincibilityTimer -= Time.deltaTime;
			// Difficulty runs from −1 with a full bar to 0.5 with an empty one. Example: a half
			// bar gives −0.25.
			m_balanceInfluencer.SetDifficultyValue(-1f + (1f - GetCurrentHealthBarNormalised()) * 1.5f);
			break;
		case CurrentState.SubCritical:
			m_balanceInfluencer.SetDifficultyValue(0.5f + m_currentCountdown / m_criticalTime);
			// Repair pauses the subcritical countdown, and the music target then stays at 1.
			if (!m_repairedThisFrame)
			{
				m_currentCountdown -= Time.deltaTime;
				musicProgressTarget = m_currentCountdown / m_subcriticalTime;
			}
			if (m_currentCountdown < 0.5f * (m_currentCountdown / m_criticalTime))
			{
				JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.ReactorVerySubcritical);
			}
			// A countdown that runs out escalates to critical.
			if (m_currentCountdown < 0f)
			{
				GoCritical();
			}
			break;
		case CurrentState.Critical:
			musicProgressTarget = 0f;
			m_balanceInfluencer.SetDifficultyValue(1f);
			m_currentCountdown -= Time.deltaTime;
			// Critical cannot be repaired; once it runs out, the explosion starts.
			if (m_currentCountdown < 0f)
			{
				FullReactorExplode();
				JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("CriticalReaction"));
			}
			break;
		case CurrentState.Destroyed:
			musicProgressTarget = 0f;
			break;
		}
		if (!m_repairedThisFrame && m_subcriticalRepairProgress > 0f)
		{
			// Subcritical repair progress drains one second per second without repair and stops at
			// zero.
			m_subcriticalRepairProgress -= Time.deltaTime;
			if (m_subcriticalRepairProgress < 0f)
			{
				m_subcriticalRepairProgress = 0f;
			}
		}
		// Eases the music parameter towards its target by deltaTime each frame instead of jumping.
		m_musicSubcriticalReactorProgress = Mathf.Lerp(m_musicSubcriticalReactorProgress, musicProgressTarget, Time.deltaTime);
		WingroveAudio.WingroveRoot.Instance.SetParameterGlobal(AudioNames.MusicAudioEvents.GlobalParameters.CacheVal_ReactorSubcriticalProgress(), m_musicSubcriticalReactorProgress);
		m_repairedThisFrame = false;
	}

	public float GetSubcriticalRepairProgressNormalised()
	{
		return m_subcriticalRepairProgress / m_subcriticalRepairTime;
	}

	public void RepairFromInspirationalSpeech(float amount)
	{
		if (m_currentState == CurrentState.Normal)
		{
			// The amount is a fraction of one section. Example: 0.5 on 80 of 100 gives 130.
			m_currentHealth += amount * m_healthPerSection;
			if (m_currentHealth > m_healthPerSection)
			{
				if (m_remainingSections < m_numHealthSections - 1)
				{
					// Overflow fills a spare section and restarts the bar at zero with the excess
					// dropped; at the top the bar is capped instead. Unlike RepairOverTime, no
					// invincibility is granted.
					m_remainingSections++;
					m_currentHealth = 0f;
					m_damageFlash.ReturnToNormal();
				}
				else
				{
					m_currentHealth = m_healthPerSection;
				}
				if (m_remainingSections == m_numHealthSections - 1)
				{
					for (int i = 0; i < m_iconColours.Length; i++)
					{
						m_iconColours[i].SetColorStandard();
					}
				}
			}
		}
	}

	public void RepairOverTime(float speedMultiplier)
	{
		m_repairedThisFrame = true;
		switch (m_currentState)
		{
		case CurrentState.Normal:
		{
			// Example: rate 0.05, 100 per section and multiplier 1 give 5 health per second, so 20
			// seconds per section.
			m_currentHealth += m_repairRateNormalised * Time.deltaTime * m_healthPerSection * speedMultiplier;
			if (!(m_currentHealth > m_healthPerSection))
			{
				break;
			}
			if (m_remainingSections < m_numHealthSections - 1)
			{
				// Completing a section grants 3 seconds without damage and restarts the bar at
				// zero.
				m_invincibilityTimer = 3f;
				m_remainingSections++;
				m_currentHealth = 0f;
				m_damageFlash.ReturnToNormal();
			}
			else
			{
				m_currentHealth = m_healthPerSection;
			}
			if (m_remainingSections != m_numHealthSections - 1)
			{
				break;
			}
			for (int j = 0; j < m_iconColours.Length; j++)
			{
				m_iconColours[j].SetColorStandard();
			}
			break;
		}
		case CurrentState.SubCritical:
			// Subcritical repair counts seconds times the multiplier: 25 seconds at multiplier 1
			// restores Normal.
			m_subcriticalRepairProgress += Time.deltaTime * speedMultiplier;
			if (m_subcriticalRepairProgress > m_subcriticalRepairTime)
			{
				m_damageFlash.ReturnToNormal();
				WingroveAudio.WingroveRoot.Instance.PostEventGO("REACTOR_POWERUP", m_audioVoice.GetAudioVoiceTarget());
				m_currentState = CurrentState.Normal;
				JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_subcriticalTrigger);
				// Recovery leaves an empty bar and no spare sections, with 5 seconds of
				// invincibility.
				m_currentHealth = 0f;
				m_remainingSections = 0;
				m_invincibilityTimer = 5f;
				JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("BackFromTheBrink"));
				for (int i = 0; i < m_iconColours.Length; i++)
				{
					m_iconColours[i].SetColorDamaged();
				}
			}
			break;
		}
	}
}
