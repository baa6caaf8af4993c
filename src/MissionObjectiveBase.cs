/*
 * Base for objectives placed in the scene. Subclasses supply the raw state, display type, text,
 * area and whether completion is required. This class registers with ObjectiveManager on each
 * enable and, if configured, removes itself on disable. GetCurrentObjectiveState applies abort and
 * destruction rules on top of the subclass state, and GetCurrentObjectiveStateRaw exposes the
 * unadjusted value. The other members give MissionObjective defaults: no champion or rescued crew,
 * a single progress step, no timer and not a return-to-base objective.
 */
using UnityEngine;

public abstract class MissionObjectiveBase : MonoBehaviour, MissionObjective
{
    [SerializeField]
    private bool m_removeObjectiveOnDisable;
    /// <summary>
    /// Set in OnDestroy and protected so subclasses can read it.
    /// </summary>
    protected bool m_isDestroyed;
    public abstract ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal();
    public abstract ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType();
    public abstract ProcessedLanguageData.ProcessedString GetText();
    public abstract AreaData GetAssociatedArea();
    public abstract bool IsCompletionRequired();

    protected virtual void OnEnable()
    {
        JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(this);
    }

    protected virtual void OnDisable()
    {
        // When this is off, a disabled objective stays registered and keeps reporting its state.
        if (m_removeObjectiveOnDisable)
        {
            JalreFen.Singleton<ObjectiveManager>.Instance.RemoveObjective(this);
        }
    }

    private void OnDestroy()
    {
        m_isDestroyed = true;
    }

    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
    {
        // On abort a complete objective stays Complete and anything else becomes Failed. A
        // destroyed objective still in progress counts as Failed.
        ObjectiveManager.MissionObjectiveState state = GetCurrentObjectiveStateInternal();

        if (JalreFen.Singleton<ContextControl>.Instance.HasRequestedAbortMission())
        {
            if (state == ObjectiveManager.MissionObjectiveState.Complete)
            {
                return ObjectiveManager.MissionObjectiveState.Complete;
            }

            return ObjectiveManager.MissionObjectiveState.Failed;
        }

        if (m_isDestroyed)
        {
            if (state == ObjectiveManager.MissionObjectiveState.InProgress){
                return ObjectiveManager.MissionObjectiveState.Failed;
            }
        }
        
        return state;
    }

    public PhasmidChampionData GetChampion()
    {
        return null;
    }

    public bool GetChampionWasDefeated()
    {
        return false;
    }

    public CrewMemberData GetRescuedCrew(bool isLandedAtBase)
    {
        return null;
    }

    public virtual float GetHealthBar()
    {
        return 0f;
    }

    /// <summary>
    /// Event components read this to see the subclass state without the abort or destruction
    /// overrides.
    /// </summary>
    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateRaw()
    {
        return GetCurrentObjectiveStateInternal();
    }

    /// <summary>
    /// Empty hook; subclasses that override it call this base afterwards.
    /// </summary>
    public virtual void RunUpdateCheck()
    {

    }

    public virtual int GetProgressMaxValue()
    {
        return 1;
    }

    /// <summary>
    /// Pairs with the default maximum of 1, giving 0 of 1 until Complete and 1 of 1 after.
    /// </summary>
    public virtual int GetProgressValue()
    {
        if (GetCurrentObjectiveStateInternal() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return 1;
        }

        return 0;
    }

    public virtual int GetTimer()
    {
        return 0;
    }

    public virtual bool IsReturnToBaseObjective()
    {
        return false;
    }

    public virtual bool IsFollowUpReturnToBaseObjectiveMandatory()
    {
        return false;
    }

    public virtual bool StopsReturnToBaseObjective()
    {
        return true;
    }

    public virtual bool CategoriseAsOptional()
    {
        return false;
    }

    public virtual ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        return null;
    }
}
