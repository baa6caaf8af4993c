/*
 * Groups fighters spawned together into a wing with a shared formation state. Members are kept in
 * join order; the first is the leader, so removing it promotes the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterWing
{
    public enum WingFormationState
    {
        Formed,
        FormedAttacking,
        BreakFormation
    }

    /// <summary>
    /// Order matters: index 0 is the leader, and removal shifts every later member's index down by
    /// one.
    /// </summary>
    private List<FighterWingMember> m_allWingMembers = new List<FighterWingMember>();
    /// <summary>
    /// Starts as Formed, the enum's first value, until a member sets it.
    /// </summary>
    private WingFormationState m_formationState;

    public void Add(FighterWingMember fwm)
    {
        m_allWingMembers.Add(fwm);
    }

    public void Remove(FighterWingMember fwm)
    {
        m_allWingMembers.Remove(fwm);
    }

    public FighterWingMember GetLeadMember()
    {
        // An empty wing has no leader and returns null.
        return m_allWingMembers.Count > 0 ? m_allWingMembers[0] : null;
    }

    public int GetNumInWing()
    {
        return m_allWingMembers.Count;
    }

    public int GetIndex(FighterWingMember fwm)
    {
        return m_allWingMembers.IndexOf(fwm);
    }

    public void SetWingFormationState(WingFormationState wingFormation)
    {
        m_formationState = wingFormation;
    }

    public WingFormationState GetFormationState()
    {
        return m_formationState;
    }
}
