/*
 * A ship system that draws power units from the ship's reactor, capped at m_maxPowerUnits of
 * functional units. AddShipReactorPowerUnit and the Remove methods are the shown code that moves
 * units into and out of m_currentlyAllocatedUnits, and they call each unit's register and remove
 * hooks. The full-allocation methods ask the reactor to free enough active units, which may take
 * units from the systems collected in m_returnableSystems. They then rebuild this system's
 * allocation with matching Decrease and Increase calls, and ReturnFullUnborrow gives the borrowed
 * units back. SetLocked records the active regular-unit count, which IsFullReallocateIfPossible
 * uses to decide how many borrowed units to return at once.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using JalreFen;

public class ReactorDrivenSystem : MonoBehaviour
{
    /// <summary>
    /// Cap on functional units; the list may briefly hold one extra inactive unit inside
    /// AddShipReactorPowerUnit before it is evicted.
    /// </summary>
    [SerializeField] private int m_maxPowerUnits;
    /// <summary>
    /// Resolved into m_systemName in Start.
    /// </summary>
    [NamedText]
    [SerializeField] private string m_systemNameLangKey;
    /// <summary>
    /// Passed as the steal flag to the reactor's Ensure and CanEnsure calls.
    /// </summary>
    [SerializeField] private bool m_allocateCanSteal;
    [SerializeField] private bool m_requiredForBlackHole;

    /// <summary>
    /// Units assigned to this system, active or not, boost units included; GetCurrentUnits returns
    /// this list itself.
    /// </summary>
    private List<ShipReactor.ShipReactorPowerUnit> m_currentlyAllocatedUnits = new List<ShipReactor.ShipReactorPowerUnit>();
    /// <summary>
    /// Handed to EnsureNumberOfActiveUnitsFree, then read as the systems that are owed units back.
    /// </summary>
    private List<ReactorDrivenSystem> m_returnableSystems = new List<ReactorDrivenSystem>();
    private ProcessedLanguageData.ProcessedString m_systemName;
    /// <summary>
    /// Active non-boost unit count taken at the moment of locking; unlocking leaves it unchanged.
    /// </summary>
    private int m_numUnitsPreLock;
    private bool m_isLocked;

    public enum ReactorDrivenSystemPriority
    {
        RegularPriority = 0,
        SkillPriority = 1
    }

    public List<ShipReactor.ShipReactorPowerUnit> GetCurrentUnits()
    {
        return m_currentlyAllocatedUnits;
    }

    public ProcessedLanguageData.ProcessedString GetSystemName()
    {
        return m_systemName;
    }

    /// <summary>
    /// Counts only units reporting active; 3 allocated with 1 inactive gives 2.
    /// </summary>
    public int GetCurrentFunctionalPowerUnits()
    {
        int numActivePU = 0;
        foreach(ShipReactor.ShipReactorPowerUnit spu in m_currentlyAllocatedUnits)
        {
            if (spu.IsCurrentlyActive())
            {
                numActivePU++;
            }
        }

        return numActivePU;
    }

    public int GetCurrentAllocatedUnits()
    {
        return m_currentlyAllocatedUnits.Count;
    }

    public int GetMaxUnits()
    {
        return m_maxPowerUnits;
    }

    /// <summary>
    /// Boost units are counted whether active or not.
    /// </summary>
    public int GetCurrentBoostPowerUnits()
    {
        int numBoost = 0;
        foreach (ShipReactor.ShipReactorPowerUnit spu in m_currentlyAllocatedUnits)
        {
            if (spu.IsAdditionalBoostUnit())
            {
                numBoost++;
            }
        }

        return numBoost;
    }

    /// <summary>
    /// Requests max minus functional units, so max 4 with 1 functional asks for 3. On success it
    /// calls DecreasePowerToSystem m_maxPowerUnits times and then IncreasePowerToSystem the same
    /// number of times; on failure it makes neither call.
    /// </summary>
    public void AllocateFullWithBorrowing()
    {
        m_returnableSystems.Clear();

        ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
        if (reactor.EnsureNumberOfActiveUnitsFree(m_maxPowerUnits - GetCurrentFunctionalPowerUnits(), m_allocateCanSteal, m_returnableSystems, this))
        {
            // Clear all
            for (int i = 0; i < m_maxPowerUnits; i++)
            {
                reactor.DecreasePowerToSystem(this);
            }

            for (int i = 0; i < m_maxPowerUnits; i++)
            {
                reactor.IncreasePowerToSystem(this, false);
            }
        }
    }

    public bool IsLocked()
    {
        return m_isLocked;
    }

    public bool RequiredForBlackHole()
    {
        return m_requiredForBlackHole;
    }

    public void SetLocked(bool locked)
    {
        m_isLocked = locked;
        if (m_isLocked)
        {
            int utilisedRegularUnits = 0;
            foreach (ShipReactor.ShipReactorPowerUnit spu in m_currentlyAllocatedUnits)
            {
                if (spu.IsCurrentlyActive() && !spu.IsAdditionalBoostUnit())
                {
                    utilisedRegularUnits++;
                }
            }

            m_numUnitsPreLock = utilisedRegularUnits;
        }
    }

    public bool CanAllocateFull()
    {
        ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
        // Same request count as AllocateFullWithBorrowing, but with no returnable list and no
        // rebuild.
        return reactor.CanEnsureNumberOfActiveUnitsFree(m_maxPowerUnits - GetCurrentFunctionalPowerUnits(), m_allocateCanSteal, this);
    }

    /// <summary>
    /// Returns true without calling the reactor when functional units already equal the max. Unlike
    /// AllocateFullWithBorrowing, it does not clear m_returnableSystems first, so earlier entries
    /// stay and count in the restore below.
    /// </summary>
    public bool IsFullReallocateIfPossible()
    {
        int currentUnits = GetCurrentFunctionalPowerUnits();
        int diffAllocate = m_maxPowerUnits - currentUnits;

        if (diffAllocate != 0)
        {
            ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
            if (reactor.EnsureNumberOfActiveUnitsFree(diffAllocate, m_allocateCanSteal, m_returnableSystems, this))
            {
                // Clear all
                for (int i = 0; i < m_maxPowerUnits; i++)
                {
                    reactor.DecreasePowerToSystem(this);
                }

                for (int i = 0; i < m_maxPowerUnits; i++)
                {
                    reactor.IncreasePowerToSystem(this, false);
                }

                // With 3 returnable entries, max 4 and 2 pre-lock units, 4 - 2 = 2 units were
                // used, so 3 - 2 = 1 entry is given a unit back and removed from the front; the
                // rest stay for ReturnFullUnborrow, and a negative result skips the loop.
                int totalReturnableSystems = m_returnableSystems.Count;
                int unitsUsedPrelock = m_maxPowerUnits - m_numUnitsPreLock;
                int numReturnableToRestore = totalReturnableSystems - unitsUsedPrelock;

                for (int i = 0; i < numReturnableToRestore; i++)
                {
                    if (m_returnableSystems.Count > 0)
                    {
                        reactor.IncreasePowerToSystem(m_returnableSystems[0], false);
                        m_returnableSystems.RemoveAt(0);
                    }
                }

                return true;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes one unit from this system per returnable entry, then gives one unit to each entry,
    /// so a system listed twice gets two, and finally empties the list.
    /// </summary>
    public void ReturnFullUnborrow()
    {
        ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();
        if (m_returnableSystems != null)
        {
            for (int i = 0; i < m_returnableSystems.Count; i++)
            {
                reactor.DecreasePowerToSystem(this);
            }

            foreach (ReactorDrivenSystem rds in m_returnableSystems)
            {
                reactor.IncreasePowerToSystem(rds, false);
            }
        }

        m_returnableSystems.Clear();
    }

    /// <summary>
    /// Detaches the unit before dropping it from the list; a unit not in the list is only detached.
    /// </summary>
    public void RemoveSpecificPowerUnit(ShipReactor.ShipReactorPowerUnit pu)
    {
        pu.RemoveFromSystem();

        m_currentlyAllocatedUnits.Remove(pu);
    }

    /// <summary>
    /// Returns the evicted unit when adding pushes the list past the max. It returns null both when
    /// the unit was added with nothing evicted and when it was refused; a refused unit is not
    /// registered.
    /// </summary>
    public ShipReactor.ShipReactorPowerUnit AddShipReactorPowerUnit(ShipReactor.ShipReactorPowerUnit pu)
    {
        // Only add units if we don't already have enough active
        if (GetCurrentFunctionalPowerUnits() < GetMaxUnits())
        {
            m_currentlyAllocatedUnits.Add(pu);
            pu.RegisterToSystem(this);

            if (GetCurrentAllocatedUnits() > GetMaxUnits())
            {
                ShipReactor.ShipReactorPowerUnit rpu = null;
                // Takes the first inactive unit in list order; with max 3 and 2 active plus 1
                // inactive, adding an active unit gives a count of 4, and the old inactive unit is
                // returned.
                foreach (ShipReactor.ShipReactorPowerUnit spu in m_currentlyAllocatedUnits)
                {
                    if (!spu.IsCurrentlyActive())
                    {
                        rpu = spu;
                        break;
                    }
                }

                if (rpu != null)
                {
                    rpu.RemoveFromSystem();
                    m_currentlyAllocatedUnits.Remove(rpu);
                    return rpu;
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Prefers the first active boost unit, then the first active unit of any kind; inactive units
    /// are never removed here, and null means nothing was removed.
    /// </summary>
    public ShipReactor.ShipReactorPowerUnit RemoveShipReactorPowerUnit()
    {
        if (m_currentlyAllocatedUnits.Count > 0)
        {
            // First remove any additional ones available
            ShipReactor.ShipReactorPowerUnit topUnit = null;
            foreach (ShipReactor.ShipReactorPowerUnit pu in m_currentlyAllocatedUnits)
            {
                if (pu.IsAdditionalBoostUnit() && pu.IsCurrentlyActive())
                {
                    topUnit = pu;
                    break;
                }
            }

            if (topUnit == null)
            {
                foreach (ShipReactor.ShipReactorPowerUnit pu in m_currentlyAllocatedUnits)
                {
                    if (pu.IsCurrentlyActive())
                    {
                        topUnit = pu;
                        break;
                    }
                }
            }

            if (topUnit != null)
            {
                topUnit.RemoveFromSystem();
                m_currentlyAllocatedUnits.Remove(topUnit);
            }
            

            return topUnit;
        }

        return null;
    }

    /// <summary>
    /// Takes the first boost unit whether it is active or not.
    /// </summary>
    public ShipReactor.ShipReactorPowerUnit RemoveShipReactorBoostUnit()
    {
        if (m_currentlyAllocatedUnits.Count > 0)
        {
            ShipReactor.ShipReactorPowerUnit topUnit = null;
            foreach (ShipReactor.ShipReactorPowerUnit pu in m_currentlyAllocatedUnits)
            {
                if (pu.IsAdditionalBoostUnit())
                {
                    topUnit = pu;
                    break;
                }
            }

            if (topUnit != null)
            {
                topUnit.RemoveFromSystem();
                m_currentlyAllocatedUnits.Remove(topUnit);
                return topUnit;
            }
        }

        return null;
    }

    /// <summary>
    /// Until Start runs, GetSystemName returns the field's unset value.
    /// </summary>
    void Start()
    {
        m_systemName = Singleton<LanguageCatalogue>.Instance.GetNamedText(m_systemNameLangKey).GetProcessed();
    }

}
