/*
 * A singleton tracks the mission's objectives. Every FixedUpdate it runs each objective's update
 * check on a copy of the list. It then adds or removes a shared return-to-base objective,
 * depending on whether required outward objectives remain, and plays a sound when an objective
 * newly completes. Two timers grow while the mission counts as complete or failed, and the UI
 * queries report true once either passes half a second. Other queries gather rewards, rescued crew
 * and champion data from the registered objectives in order.
 */
using System;
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class ObjectiveManager : Singleton<ObjectiveManager>
{
    /// <summary>
    /// Reward data that optional objectives hand back once complete; GetOptionalCompletions
    /// collects it.
    /// </summary>
    [Serializable]
    public class OptionalObjectiveCompletion
    {
        [SerializeField, NamedText]
        public string m_namedText;

        [SerializeField]
        public int m_research;

        [SerializeField]
        public int m_credits;

        [SerializeField, Tooltip("Only checked for cargo tractored back to base")]
        public bool m_shouldUnlockScavengerAchievement;
    }

    public enum MissionObjectiveState
    {
        InProgress,
        Complete,
        Failed
    };

    public enum MissionObjectiveInProgressDisplayType
    {
        Blank,
        TimerDisplay,
        ProgressValue,
        HealthBar,
        ObjectCount
    }

    [SerializeField]
    private BalanceReactionInfluencer m_balanceInfluencer;

    /// <summary>
    /// Registration order matters: GetRescuedCrewMember, GetChampion and GetTargetArea return the
    /// first match in this list.
    /// </summary>
    private List<MissionObjective> m_currentObjectives = new List<MissionObjective>();

    //Make our own copy each update so that we can remove things from it for processing checks without hitting concurrency boundaries
    private List<MissionObjective> c_copyObjectives = new List<MissionObjective>();

    /// <summary>
    /// Last-seen completion for each objective. RegisterObjective and RemoveObjective keep it in
    /// step with m_currentObjectives, so CheckReturnToBaseObjective can index it for every listed
    /// objective.
    /// </summary>
    private Dictionary<MissionObjective, bool> m_wasCompleted = new Dictionary<MissionObjective, bool>();

    private int m_currentXP = 0;
    private int m_currentCredits = 0;
    private int m_currentResearch = 0;

    /// <summary>
    /// One instance is reused, so it keeps its own state each time it is removed and registered
    /// again.
    /// </summary>
    private MissionObjectiveReturnToBase m_returnToBaseObjective = new MissionObjectiveReturnToBase();

    private float m_currentXPMultiplier = 1.0f;

    public event System.Action UpdateObjectiveEvents;

    /// <summary>
    /// Both timers grow in FixedUpdate while their condition holds; nothing here resets them when
    /// the condition stops holding.
    /// </summary>
    private float m_completionTimer = 0;
    private float m_loseTimer = 0;

    public float GetXPMultiplier() => m_currentXPMultiplier;
    public void SetXPMultiplier(float amt) => m_currentXPMultiplier = amt;

    public int GetCurrentXP() => m_currentXP;

    /// <summary>
    /// Only optional objectives in the Complete state contribute, and null completions are skipped;
    /// the result is empty when none qualify.
    /// </summary>
    public List<OptionalObjectiveCompletion> GetOptionalCompletions(bool isLandedAtBase)
    {
        var list = new List<OptionalObjectiveCompletion>();
        foreach (var mo in m_currentObjectives)
        {
            if (mo.CategoriseAsOptional() && mo.GetCurrentObjectiveState() == MissionObjectiveState.Complete)
            {
                var oc = mo.GetOptionalObjectiveCompletion(isLandedAtBase);
                if (oc != null)
                {
                    list.Add(oc);
                }
            }
        }

        return list;
    }

    public CrewMemberData GetRescuedCrewMember(bool isLandedAtBase)
    {
        foreach (var mo in m_currentObjectives)
        {
            //Associated crew member is checked even if fail to give crew member UI card
            var rescuedCrew = mo.GetRescuedCrew(isLandedAtBase);
            if (rescuedCrew != null)
            {
                return rescuedCrew;
            }
        }

        return null;
    }

    public PhasmidChampionData GetChampion()
    {
        foreach (var mo in m_currentObjectives)
        {
            //Associated champion is checked even if fail to give card
            var champ = mo.GetChampion();
            if (champ != null)
            {
                return champ;
            }
        }

        return null;
    }

    public bool GetChampionWasDefeated()
    {
        bool defeated = false;
        foreach (var mo in m_currentObjectives)
        {
            // An OR across every objective: true if any one reports a defeat, false when the list
            // is empty.
            defeated |= mo.GetChampionWasDefeated();
        }

        return defeated;
    }

    public void ModifyCurrentXP(int amt)
    {
        // The multiplier is applied before adding, with RoundToInt rounding halves to even. For
        // example, 15 with 1.5 gives 22.5, which rounds to 22.
        amt = Mathf.RoundToInt(amt * Instance.GetXPMultiplier());
        m_currentXP += amt;
    }

    /// <summary>
    /// A duplicate registration is ignored and its completion flag is left as it was.
    /// </summary>
    public void RegisterObjective(MissionObjective mo)
    {
        if (!m_currentObjectives.Contains(mo))
        {
            m_currentObjectives.Add(mo);
            m_wasCompleted[mo] = false;
        }
    }

    public void RemoveObjective(MissionObjective mo)
    {
        m_currentObjectives.Remove(mo);
        m_wasCompleted.Remove(mo);
    }

    /// <summary>
    /// Returns the live list itself, not a copy.
    /// </summary>
    public List<MissionObjective> GetAllObjectives()
    {
        return m_currentObjectives;
    }

    /// <summary>
    /// Priority order: the first required objective still in progress, then the return-to-base
    /// objective, then the current area as a fallback.
    /// </summary>
    public AreaData GetTargetArea()
    {
        foreach (var mo in Instance.GetAllObjectives())
        {
            if (mo.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.InProgress && mo.IsCompletionRequired())
            {
                return mo.GetAssociatedArea();
            }
        }

        foreach (var mo in Instance.GetAllObjectives())
        {
            if (mo.IsReturnToBaseObjective())
            {
                return mo.GetAssociatedArea();
            }
        }

        return AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
    }

    /// <summary>
    /// Counts only objectives that are in progress, not return-to-base, block return-to-base and
    /// not optional; any one makes this true.
    /// </summary>
    public bool DoAnyOutwardsMissionObjectivesRemain()
    {
        bool anyStillRemain = false;
        foreach (var mo in m_currentObjectives)
        {
            if (mo.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.InProgress
                && !mo.IsReturnToBaseObjective()
                && mo.StopsReturnToBaseObjective()
                && !mo.CategoriseAsOptional())
            {
                anyStillRemain = true;
                break;
            }
        }

        return anyStillRemain;
    }

    /// <summary>
    /// Only required objectives are checked, so with none registered the mission counts as
    /// complete.
    /// </summary>
    public bool IsComplete()
    {
        var complete = true;
        foreach (var mo in m_currentObjectives)
        {
            if (mo.IsCompletionRequired() && mo.GetCurrentObjectiveState() != MissionObjectiveState.Complete)
            {
                complete = false;
            }
        }

        return complete;
    }

    public bool IsCompleteExcludingReturnToBase()
    {
        // Fires UpdateObjectiveEvents on every call, including each FixedUpdate and each poll from
        // the champion spawner, before the states are read.
        if (UpdateObjectiveEvents != null)
        {
            UpdateObjectiveEvents.Invoke();
        }

        var complete = true;
        foreach (var mo in m_currentObjectives)
        {
            if (mo.IsCompletionRequired() && !mo.IsReturnToBaseObjective() && mo.StopsReturnToBaseObjective() && mo.GetCurrentObjectiveState() != MissionObjectiveState.Complete)
            {
                complete = false;
            }
        }

        return complete;
    }

    /// <summary>
    /// An abort request suppresses failure entirely, and a failed return-to-base objective is not
    /// counted.
    /// </summary>
    public bool HasFailedAnyNotAborted()
    {
        if (ContextControl.Instance.HasRequestedAbortMission())
        {
            return false;
        }

        foreach (var mo in m_currentObjectives)
        {
            if (mo.IsCompletionRequired() && !mo.IsReturnToBaseObjective() && mo.GetCurrentObjectiveState() == MissionObjectiveState.Failed)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasReturnToBaseObjective()
    {
        foreach (var mo in m_currentObjectives)
        {
            if (mo.IsReturnToBaseObjective())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Decides whether the return-to-base objective being added is marked as required.
    /// </summary>
    bool DoAnyObjectivesRequireReturningToBase()
    {
        foreach (var mo in m_currentObjectives)
        {
            if (mo.IsFollowUpReturnToBaseObjectiveMandatory() && !mo.CategoriseAsOptional())
            {
                return true;
            }
        }

        return false;
    }

    void FixedUpdate()
    {
        c_copyObjectives.Clear();
        c_copyObjectives.AddRange(m_currentObjectives);
        int requiredJumpCount = 0;
        foreach (var mo in c_copyObjectives)
        {
            mo.RunUpdateCheck();

            // Skipped when there is no current area information, because the jump distance needs
            // the current area.
            if (AreaManager.Instance.GetCurrentAreaInformation() != null)
            {
                requiredJumpCount = Mathf.Max(AreaManager.Instance.GetJumpDistance(AreaManager.Instance.GetCurrentAreaInformation().GetAreaData(), mo.GetAssociatedArea()), requiredJumpCount);
            }
        }

        
        CheckReturnToBaseObjective();
        if (IsCompleteExcludingReturnToBase())
        {
            // Time.deltaTime here is the fixed step. At 0.02 s the completion UI turns on after
            // about 26 steps, once the total passes 0.5.
            m_completionTimer += Time.deltaTime;
        }

        if (HasFailedAnyNotAborted())
        {
            m_loseTimer += Time.deltaTime;
        }
    }

    public bool ShouldShowCompletionUI()
    {
        return m_completionTimer > 0.5f;
    }

    public bool ShouldShowLoseUI()
    {
        return m_loseTimer > 0.5f;
    }

    public void CheckReturnToBaseObjective()
    {
        // If every required objective is complete while an abort is requested, the request is
        // toggled back off.
        if (IsComplete() && ContextControl.Instance.HasRequestedAbortMission())
        {
            ContextControl.Instance.ToggleAbortMission();
        }

        var hasRTBObj = HasReturnToBaseObjective();
        var shouldHaveRTBObj = !DoAnyOutwardsMissionObjectivesRemain();
        // Register or remove only when the two disagree, so the objective is not registered again
        // every step.
        if (hasRTBObj != shouldHaveRTBObj)
        {
            if (shouldHaveRTBObj)
            {
                // The required flag is set before registering, so queries see the right value
                // straight away.
                m_returnToBaseObjective.SetIsRequired(DoAnyObjectivesRequireReturningToBase());
                RegisterObjective(m_returnToBaseObjective);
            }
            else
            {
                RemoveObjective(m_returnToBaseObjective);
            }
        }

        foreach (var mo in m_currentObjectives)
        {
            //don't play audio for the start as we're probably in a menu, or for return, it's too similar to another sound
            if (m_currentObjectives.Count > 1 || !shouldHaveRTBObj)
            {
                var complete = mo.GetCurrentObjectiveState() == MissionObjectiveState.Complete;
                // Only a change to complete plays the sound; a change back only updates the stored
                // flag.
                if (complete != m_wasCompleted[mo])
                {
                    m_wasCompleted[mo] = complete;
                    if (complete)
                    {
                        WingroveAudio.WingroveRoot.Instance.PostEvent("UI_SMALL_OBJECTIVE_COMPLETE");
                    }
                }
            }
        }
    }
}
