using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a TutorialPlaylist. It keeps the top bar requests and the tutorial objectives it
/// registered, so a step can clear its own prompts, and another step can complete or clear its
/// objective later.
/// </summary>
public abstract class TutorialInstructionBase : MonoBehaviour, InstructionBase
{
    private List<TopBarInfoQueue.TopBarRequest> m_registeredRequests = new List<TopBarInfoQueue.TopBarRequest>();
    private List<MissionObjectiveTutorial> m_registeredObjectives = new List<MissionObjectiveTutorial>();
    private MissionObjectiveTutorial m_simpleObjective;

    public abstract void DoBegin();

    public abstract void DoFinish();

    public abstract InstructionBaseRunResult Run();

    public virtual bool CanCancel()
    {
        return true;
    }

    /// <summary>
    /// A cancelled step only withdraws its prompts; objectives stay until cleared.
    /// </summary>
    public virtual void DoCancel()
    {
        ClearAllRequests();
    }

    public virtual void OnRunnerDisabled()
    {
    }

    public virtual void OnRunnerEnabled()
    {
    }

    public virtual string GetDebugInfo()
    {
        return name;
    }

    protected void RegisterRequest(TopBarInfoQueue.TopBarRequest request)
    {
        if (!m_registeredRequests.Contains(request))
        {
            m_registeredRequests.Add(request);
        }
        JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(request);
    }

    protected void RemoveRequest(TopBarInfoQueue.TopBarRequest request)
    {
        m_registeredRequests.Remove(request);
        JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(request);
    }

    protected void ClearAllRequests()
    {
        foreach (TopBarInfoQueue.TopBarRequest request in m_registeredRequests)
        {
            JalreFen.Singleton<TopBarInfoQueue>.Instance.RemoveRequest(request);
        }
        m_registeredRequests.Clear();
    }

    protected void RegisterObjective(MissionObjectiveTutorial objective)
    {
        if (!m_registeredObjectives.Contains(objective))
        {
            m_registeredObjectives.Add(objective);
        }
        JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(objective);
    }

    /// <summary>
    /// A simple objective is a blank one-of-one objective that CompleteSimpleObjective ticks off.
    /// </summary>
    protected void RegisterSimpleObjective(ProcessedLanguageData.ProcessedString text)
    {
        m_simpleObjective = new MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank, 1, text);
        RegisterObjective(m_simpleObjective);
    }

    public void CompleteSimpleObjective()
    {
        if (m_simpleObjective != null)
        {
            m_simpleObjective.SetValue(m_simpleObjective.GetProgressMaxValue());
        }
    }

    /// <summary>
    /// Takes every objective this step registered off the objective list.
    /// </summary>
    public void ClearObjective()
    {
        foreach (MissionObjectiveTutorial objective in m_registeredObjectives)
        {
            JalreFen.Singleton<ObjectiveManager>.Instance.RemoveObjective(objective);
        }
        m_registeredObjectives.Clear();
        m_simpleObjective = null;
    }
}
