/*
 * Holds a freighter's planned list of areas and an index into it, and picks the next instruction
 * from where the freighter stands on that path relative to the player's area. SetAreaToNavigateTo
 * must run first to build the path. The navigate, ahead-of-player and behind-player instructions
 * then read the previous, current and next areas from it. They report progress through
 * SetCurrentAreaProgress and advance the index with MoveToNextArea. Run finishes at once, so all
 * the planner's work happens in DoBegin.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreighterInstructionRoutePlanner : FreighterInstructionBase
{
    [SerializeField] private FreighterInstructionNavigateToHyperspaceWaypoint m_navigateBehaviour = null;
    [SerializeField] private FreighterInstructionHyperjump m_hyperjumpBehaviour = null;
    [SerializeField] private FreighterInstructionHyperjumpArrive m_hyperjumpArriveBehaviour = null;

    [SerializeField] private FreighterInstructionUpdateAheadOfPlayer m_handleAheadOfPlayer = null;
    [SerializeField] private FreighterInstructionUpdateBehindPlayer m_handleBehindPlayer = null;


    private List<AreaData> m_path;
    /// <summary>
    /// Index into m_path of the area the freighter is in. MoveToNextArea increments it without
    /// checking bounds, and the ahead-of-player instruction calls GetNextArea before advancing.
    /// </summary>
    private int m_currentArea;

    /// <summary>
    /// Fraction from 0 to 1 of the way through the current area. The navigation instructions write
    /// it, and the ahead-of-player instruction reads it back to resume.
    /// </summary>
    private float m_currentAreaProgress;
    
    private AreaData m_navigateToArea;

    public float GetCurrentAreaProgress()
    {
        return m_currentAreaProgress;
    }

    public void SetCurrentAreaProgress(float progress)
    {
        m_currentAreaProgress = progress;
    }

    public void MoveToNextArea()
    {
        ++m_currentArea;
    }

    public AreaData GetCurrentArea()
    {
        return m_path[m_currentArea];
    }

    public AreaData GetNextArea()
    {
        if (m_currentArea + 1 < m_path.Count)
        {
            return m_path[m_currentArea + 1];
        }

        return null;
    }

    public AreaData GetPreviousArea()
    {
        if (m_currentArea - 1 >= 0)
        {
            return m_path[m_currentArea - 1];
        }

        return null;
    }

    /// <summary>
    /// True once the index reaches the last entry; for a path of 3 areas, that is index 2 or more.
    /// False while no path exists.
    /// </summary>
    public bool HasArrived()
    {
        return m_path != null && m_currentArea >= m_path.Count - 1;
    }

    /// <summary>
    /// Resets the index to the start and sets the tracker's area to the start area. It then asks
    /// the AreaManager for the path from that area to the end area.
    /// </summary>
    public void SetAreaToNavigateTo(AreaData startArea, AreaData endArea)
    {
        m_currentArea = 0;
        m_navigateToArea = endArea;
        GetFreighter().GetObjectTracker().SetCurrentAreaData(startArea);
        m_path = JalreFen.Singleton<AreaManager>.Instance.GetPathToArea(GetFreighter().GetObjectTracker().GetCurrentAreaData(), m_navigateToArea);
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoCancel()
    {
    }

    public override void DoBegin()
    {
        GetFreighter().GetTaggableItem().gameObject.SetActive(true);

        AreaData nextArea = m_path[m_currentArea];
        AreaData currentArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();

        // IndexOf returns -1 when the player's area is not on the path, so any index counts as
        // ahead of the player.
        int playerAreaIndex = m_path.IndexOf(currentArea);

        // When the freighter shares the player's area, it actually flies to the waypoint for the
        // next path entry, with a 300 unit stop distance, and the jump is primed with that
        // waypoint.
        if (m_currentArea == playerAreaIndex)
        {
            HyperspaceWaypoint nextWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(nextArea).FindWaypoint(m_path[m_currentArea + 1]);
            m_navigateBehaviour.SetNavigationTarget(nextWaypoint.transform, 300f);
            m_hyperjumpBehaviour.UseWaypoint(nextWaypoint);
            GetFreighter().GetInstructionRunner().QueueAction(m_navigateBehaviour, true);
        }
        else if (m_currentArea > playerAreaIndex)
        {
            GetFreighter().GetInstructionRunner().QueueAction(m_handleAheadOfPlayer, true);
        }
        else if (m_currentArea < playerAreaIndex)
        {
            GetFreighter().GetInstructionRunner().QueueAction(m_handleBehindPlayer, true);
        }
    }

    public override void DoFinish()
    {
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
