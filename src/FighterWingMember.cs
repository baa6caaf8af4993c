/*
 * Links a fighter to the FighterWing it was spawned into and forwards index, leader checks and
 * formation changes to that wing. It leaves the wing when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterWingMember : MonoBehaviour
{
    [SerializeField] private NonPlayerShip m_ship;

    private FighterWing m_fighterWing;

    private void OnDestroy()
    {
        m_fighterWing.Remove(this);
    }

    public NonPlayerShip GetShip()
    {
        return m_ship;
    }

    public int GetIndex()
    {
        return m_fighterWing.GetIndex(this);
    }

    public void AddToWing(FighterWing wing)
    {
        // Stores the wing and appends this member, so its index is its join order and the first to
        // join becomes leader.
        m_fighterWing = wing;
        m_fighterWing.Add(this);
    }

    public void RemoveFromWing()
    {
        m_fighterWing.Remove(this);
    }

    public FighterWing GetFighterWing()
    {
        return m_fighterWing;
    }

    public void SetStateAny(FighterWing.WingFormationState state)
    {
        m_fighterWing.SetWingFormationState(state);
    }

    /// <summary>
    /// Only the member at index 0 can change the formation this way; SetStateAny lets any member do
    /// it.
    /// </summary>
    public void SetStateIfLeader(FighterWing.WingFormationState state)
    {
        if (m_fighterWing.GetLeadMember() == this)
        {
            m_fighterWing.SetWingFormationState(state);
        }
    }

    public float GetVelocity()
    {
        // Returns speed, the magnitude of the ship's target velocity, not the vector.
        return m_ship.GetTargetIdentifier().GetVelocity().magnitude;
    }
}
