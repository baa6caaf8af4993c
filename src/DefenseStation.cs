/*
 * Runs four timed defensive skills for the ship's defense console: stealth, shield replenish,
 * backup power and shield overdrive, each held in a SystemTimedSkill owned by this station. Start
 * wires each timer's start condition and its start, cancel, finish and recharge callbacks to the
 * ship components in the serialized fields, so the effects are switched by the timers rather than
 * polled. Update ticks the four timers every frame and cancels any running skill once the station
 * is unoccupied. It also keeps the stealth alert's countdown in step and highlights the station
 * while any skill, including the reactor's EMP skill, is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefenseStation : Station
{
    [SerializeField]
    private PlayerShipMotionControl m_shipMotionControl;

    [SerializeField]
    private ShipReactor m_reactor;

    [SerializeField]
    private ShipSystems m_shipSystems;

    [SerializeField]
    private ShipShieldDamageable[] m_shields;

    [SerializeField]
    private ShipSystemHealth m_shieldGeneratorHealth;

    [SerializeField]
    private ShipShieldRechargeReactorPower m_shieldRecharger;

    [SerializeField]
    private RadiationSource m_radiationSource;

    /// <summary>
    /// Each station builds its own four timers; Start attaches their behaviour and Update is the
    /// only place here that ticks them.
    /// </summary>
    private SystemTimedSkill m_stealthSkillTimer = new SystemTimedSkill();
    private SystemTimedSkill m_replenishShieldSkillTimer = new SystemTimedSkill();
    private SystemTimedSkill m_overdriveSkillTimer = new SystemTimedSkill();
    private SystemTimedSkill m_backupPowerSkillTimer = new SystemTimedSkill();

    /// <summary>
    /// Created once in Start and reused for every stealth activation: registered on start, removed
    /// on cancel or finish, with its timer and progress rewritten every Update.
    /// </summary>
    private EventAlertController.ActiveEventAlert m_stealthModeAlert;


    private void Start()
    {
        m_stealthSkillTimer.OnStart += DoStealthMode;
        m_stealthSkillTimer.OnCancel += CancelStealthMode;
        m_stealthSkillTimer.OnFinish += FinishStealthMode;
        // Stealth may only begin from normal flight.
        m_stealthSkillTimer.SetStartCondition(() =>
        {
            return CanStartStealthMode();
        });

        m_replenishShieldSkillTimer.SetStartCondition(() =>
        {
            return CanStartReplenishShields();
        });

        // Shields are refilled when the timer finishes, not when it starts, and
        // ReplenishShieldsMax checks the generator again at that moment.
        m_replenishShieldSkillTimer.OnFinish += ReplenishShieldsMax;

        m_stealthSkillTimer.OnRecharge += DoRechargeSpeech;
        m_replenishShieldSkillTimer.OnRecharge += DoRechargeSpeech;
        m_overdriveSkillTimer.OnRecharge += DoRechargeSpeech;
        m_backupPowerSkillTimer.OnRecharge += DoRechargeSpeech;

        // Backup power and overdrive have no start condition here; each switches its effect on
        // when started and off on both cancel and finish, so either way the skill ends undoes it.
        m_backupPowerSkillTimer.OnStart += () =>
        {
            m_shieldRecharger.SetBackupPowerOn(true);
        };
        m_backupPowerSkillTimer.OnCancel += () =>
        {
            m_shieldRecharger.SetBackupPowerOn(false);
        };
        m_backupPowerSkillTimer.OnFinish += () =>
        {
            m_shieldRecharger.SetBackupPowerOn(false);
        };
        // Overdrive pairs overdrive on every shield with radiation damage, and all three callbacks
        // switch both together.
        m_overdriveSkillTimer.OnStart += () =>
        {
            m_radiationSource.SetDamageEnabled(true);
            foreach (var s in m_shields)
            {
                s.SetOverdrive(true);
            }
        };
        m_overdriveSkillTimer.OnCancel += () =>
        {
            m_radiationSource.SetDamageEnabled(false);
            foreach (var s in m_shields)
            {
                s.SetOverdrive(false);
            }
        };
        m_overdriveSkillTimer.OnFinish += () =>
        {
            m_radiationSource.SetDamageEnabled(false);
            foreach (var s in m_shields)
            {
                s.SetOverdrive(false);
            }
        };

        m_stealthModeAlert = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ability_name_security_stealth").GetProcessed(),
            EventAlertDisplay.BackgroundType.Purple, true);
    }

    private bool CanStartStealthMode()
    {
        return m_shipMotionControl.GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight;
    }

    private bool CanStartReplenishShields()
    {
        // Offered only while the generator stands and at least one shield is below full; e.g.
        // normalised healths 1.0 and 0.8 return true, while all at 1.0, or an empty shield array,
        // return false.
        if (!m_shieldGeneratorHealth.IsDestroyed())
        {
            foreach (var s in m_shields)
            {
                if (s.GetNormalisedHealth() < 1.0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void ReplenishShieldsMax()
    {
        if (!m_shieldGeneratorHealth.IsDestroyed())
        {
            foreach (var s in m_shields)
            {
                s.ReplenishMax();
            }
        }
    }

    private void DoStealthMode()
    {
        m_shipMotionControl.SetStealthMode(true);
        JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_stealthModeAlert);

    }

    private void FinishStealthMode()
    {
        m_shipMotionControl.SetStealthMode(false);
        JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_stealthModeAlert);
    }

    private void CancelStealthMode()
    {
        m_shipMotionControl.SetStealthMode(false);
        JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_stealthModeAlert);
    }

    public SystemTimedSkill GetStealthSkillTimer()
    {
        return m_stealthSkillTimer;
    }

    public SystemTimedSkill GetReplenishSkillTimer()
    {
        return m_replenishShieldSkillTimer;
    }

    public SystemTimedSkill GetOverdriveSkillTimer()
    {
        return m_overdriveSkillTimer;
    }

    public SystemTimedSkill GetBackupPowerSkillTimer()
    {
        return m_backupPowerSkillTimer;
    }

    private void Update()
    {
        // The reactor's EMP skill counts toward the highlight and sitting pose, but it is neither
        // cancelled nor ticked here.
        bool isRunning = m_stealthSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running || m_replenishShieldSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_reactor.GetEMPSkill().GetCurrentState() == SystemTimedSkill.SkillState.Running || m_backupPowerSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_overdriveSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running;
        SetSkillHighlighted(isRunning);
        if (isRunning && GetOccupiedBy() != null)
        {
            GetOccupiedBy().GetAnimation().SetAtStationSittingActive();
        }

        // Leaving the station cancels each running skill, so their OnCancel handlers undo stealth,
        // backup power and overdrive.
        if (GetOccupiedBy() == null)
        {
            if (m_stealthSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                m_stealthSkillTimer.CancelSkill();
            }
            if (m_replenishShieldSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                m_replenishShieldSkillTimer.CancelSkill();
            }
            if (m_backupPowerSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                m_backupPowerSkillTimer.CancelSkill();
            }
            if (m_overdriveSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                m_overdriveSkillTimer.CancelSkill();
            }

        }

        m_stealthSkillTimer.Update();
        m_replenishShieldSkillTimer.Update();
        m_backupPowerSkillTimer.Update();
        m_overdriveSkillTimer.Update();

        // The alert's seconds are the run maximum scaled by the normalised run timer; e.g. a
        // 20-second run at 0.25 shows 5.
        m_stealthModeAlert.m_timer = m_stealthSkillTimer.GetRunTimerMax() * m_stealthSkillTimer.GetRunTimerNormalised();
        m_stealthModeAlert.m_progress = m_stealthSkillTimer.GetRunTimerNormalised();

        // If the ship's motion state, read through ContextControl rather than the serialized
        // motion control, is no longer Stealth while the skill runs, the skill is cancelled.
        if (m_stealthSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() != PlayerShipMotionControl.CurrentShipState.Stealth)
        {
            m_stealthSkillTimer.CancelSkill();
        }
    }
    public override bool CanRechargeSkill()
    {
        // True when any one of the four station timers is recharging; the EMP skill is not
        // considered.
        return m_stealthSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging ||
            m_replenishShieldSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging ||
            m_backupPowerSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging ||
            m_overdriveSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging;
    }
    public override void RechargeSkill()
    {
        List<SystemTimedSkill> canRecharge = new List<SystemTimedSkill>();
        if (m_stealthSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
        {
            canRecharge.Add(m_stealthSkillTimer);
        }
        if (m_replenishShieldSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
        {
            canRecharge.Add(m_replenishShieldSkillTimer);
        }
        if (m_backupPowerSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
        {
            canRecharge.Add(m_backupPowerSkillTimer);
        }
        if (m_overdriveSkillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
        {
            canRecharge.Add(m_overdriveSkillTimer);
        }

        // Random.Range with integer bounds excludes the upper bound, so with two recharging skills
        // it returns 0 or 1 and exactly one skips its recharge; with none, nothing happens.
        if (canRecharge.Count > 0)
        {
            canRecharge[UnityEngine.Random.Range(0, canRecharge.Count)].SkipRecharge();
        }
    }
}
