/*
 * Singleton registry of live on-board combat targets, split by team, plus a list of player ship
 * systems open to targeting. OnBoardTarget and OnBoardSystemTarget add and remove themselves, and
 * each keeps its own registered flag, because these lists accept duplicates. GetTargetsFor and
 * GetPlayerShipSystemTarget return the live lists rather than copies, so callers see later
 * changes. A caller looping over one of them must not register or remove targets during that loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardTargetManager : JalreFen.Singleton<OnBoardTargetManager>
{
    private List<OnBoardTarget> m_playerTargets = new List<OnBoardTarget>();

    private List<OnBoardTarget> m_enemyTargets = new List<OnBoardTarget>();

    private List<OnBoardSystemTarget> m_playerShipSystemTarget = new List<OnBoardSystemTarget>();

    public void RegisterTarget(OnBoardTarget target)
    {
        // Any team other than EnemyTeam is filed in the player list.
        if (target.GetTeam() == OnBoardTarget.TargetTeam.EnemyTeam)
        {
            m_enemyTargets.Add(target);
        }
        else
        {
            m_playerTargets.Add(target);
        }
    }

    public void RemoveTarget(OnBoardTarget target)
    {
        if (target.GetTeam() == OnBoardTarget.TargetTeam.EnemyTeam)
        {
            m_enemyTargets.Remove(target);
        }
        else
        {
            m_playerTargets.Remove(target);
        }
    }

    public List<OnBoardTarget> GetAllTargets()
    {
        // A new list is built on every call, enemies first and then players, so callers may change
        // it freely.
        List<OnBoardTarget> allTargets = new List<OnBoardTarget>();

        allTargets.AddRange(m_enemyTargets);

        allTargets.AddRange(m_playerTargets);

        return allTargets;
    }

    public List<OnBoardTarget> GetTargetsFor(OnBoardTarget.TargetTeam team)
    {
        if (team == OnBoardTarget.TargetTeam.EnemyTeam)
        {
            return m_enemyTargets;
        }
        else
        {
            return m_playerTargets;
        }
    }

    public void RegisterSystemTarget(OnBoardSystemTarget system)
    {
        m_playerShipSystemTarget.Add(system);
    }

    public void RemoveSystemTarget(OnBoardSystemTarget system)
    {
        m_playerShipSystemTarget.Remove(system);
    }

    public List<OnBoardSystemTarget> GetPlayerShipSystemTarget()
    {
        return m_playerShipSystemTarget;
    }
}
