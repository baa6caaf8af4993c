using System;
using UnityEngine;

/// <summary>
/// Timer for a crew skill on a station: it runs for the skill's duration, then recharges for its
/// recharge time, then is ready again. The owner calls Update every frame and hooks the events to
/// do the skill's work.
/// </summary>
public class SystemTimedSkill
{
    public enum SkillState
    {
        Idle,
        Running,
        Recharging,
        /// <summary>
        /// Ready to start, the same state as Idle.
        /// </summary>
        Recharged = Idle
    }

    public event Action OnStart;
    public event Action OnFinish;
    public event Action OnCancel;
    /// <summary>
    /// Raised when recharging ends, with the skill that last started the timer.
    /// </summary>
    public event Action<CrewSkillAbilityBool> OnRecharge;

    private SkillState m_currentState = SkillState.Idle;
    private Func<bool> m_startCondition;
    private CrewSkillAbilityBool m_startedFromSkill;

    private float m_runTimer;
    private float m_runTimerMax;
    private float m_rechargeTimer;
    private float m_rechargeTimerMax;

    public SkillState GetCurrentState()
    {
        return m_currentState;
    }

    /// <summary>
    /// An extra test that must pass for the skill to start, on top of being ready.
    /// </summary>
    public void SetStartCondition(Func<bool> condition)
    {
        m_startCondition = condition;
    }

    public bool CanStart()
    {
        return m_currentState == SkillState.Idle && (m_startCondition == null || m_startCondition());
    }

    public bool CanCancel()
    {
        return m_currentState == SkillState.Running;
    }

    public void StartSkill(float duration, float rechargeTime, CrewSkillAbilityBool fromSkill)
    {
        if (!CanStart())
        {
            return;
        }

        m_startedFromSkill = fromSkill;
        m_runTimerMax = m_runTimer = duration;
        m_rechargeTimerMax = rechargeTime;
        m_currentState = SkillState.Running;

        if (OnStart != null)
        {
            OnStart();
        }

        // A skill with no duration is instant and goes straight to recharging.
        if (m_runTimer <= 0f)
        {
            Finish();
        }
    }

    public void CancelSkill()
    {
        if (m_currentState != SkillState.Running)
        {
            return;
        }

        m_runTimer = 0f;
        StartRecharge();
        if (OnCancel != null)
        {
            OnCancel();
        }
    }

    /// <summary>
    /// Ends a recharge at once, as if its time had run out.
    /// </summary>
    public void SkipRecharge()
    {
        if (m_currentState == SkillState.Recharging)
        {
            Recharged();
        }
    }

    public void Update()
    {
        if (m_currentState == SkillState.Running)
        {
            m_runTimer -= Time.deltaTime;
            if (m_runTimer <= 0f)
            {
                Finish();
            }
        }
        else if (m_currentState == SkillState.Recharging)
        {
            m_rechargeTimer -= Time.deltaTime;
            if (m_rechargeTimer <= 0f)
            {
                Recharged();
            }
        }
    }

    public float GetRunTimerMax()
    {
        return m_runTimerMax;
    }

    /// <summary>
    /// Run time left as a fraction of the full run, 1 at the start down to 0.
    /// </summary>
    public float GetRunTimerNormalised()
    {
        return m_runTimerMax > 0f ? Mathf.Clamp01(m_runTimer / m_runTimerMax) : 0f;
    }

    /// <summary>
    /// Recharge time left as a fraction of the full recharge, 1 at the start down to 0.
    /// </summary>
    public float GetRechargeTimerNormalised()
    {
        return m_rechargeTimerMax > 0f ? Mathf.Clamp01(m_rechargeTimer / m_rechargeTimerMax) : 0f;
    }

    public CrewSkillAbilityBool GetStartedFromSkill()
    {
        return m_startedFromSkill;
    }

    private void Finish()
    {
        m_runTimer = 0f;
        StartRecharge();
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    private void StartRecharge()
    {
        m_rechargeTimer = m_rechargeTimerMax;
        m_currentState = SkillState.Recharging;
    }

    private void Recharged()
    {
        m_rechargeTimer = 0f;
        m_currentState = SkillState.Idle;
        if (OnRecharge != null)
        {
            OnRecharge(m_startedFromSkill);
        }
    }
}
