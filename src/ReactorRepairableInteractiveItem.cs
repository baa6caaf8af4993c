/*
 * Reactor repair interaction: offers a repair option while the reactor's health allows it, and
 * runs the repair as a contract pumped frame by frame. StartContractInternal works out a speed
 * multiplier from the crew member's repair skill and equipment. PumpContract applies that
 * multiplier through RepairOverTime each frame, updates the overlay and reports finished once the
 * reactor is fully repaired. FinishContractInternal and CancelContract hide the overlay and put a
 * carried medical kit back in its default hand. Update sets overlay visibility from the reactor
 * state and from m_isRepairing, which PumpContract sets and Update clears.
 */
using UnityEngine;
using FullInspector;
using JalreFen;
using WingroveAudio;

public class ReactorRepairableInteractiveItem : InteractiveItem
{
    [SerializeField] private ShipSystemHealthReactor m_healthSystem;
    [SerializeField] private GameObject m_repairOverlayPrefab;
    [SerializeField] private CrewSkillAbilityFloat m_repairSkill;

    /// <summary>
    /// Created in Start from the prefab and set to track this transform.
    /// </summary>
    private ShipSystemOverlayWithProgress m_repairOverlay;
    /// <summary>
    /// The same instance is returned on every GetInteraction call that offers a repair.
    /// </summary>
    private InteractiveItem.InteractionOption m_repairInteraction = new InteractiveItem.InteractionOption(false);
    private float m_currentContractSpeedMultiplier = 1.0f;
    /// <summary>
    /// True in Update only if PumpContract ran since the previous Update, which keeps the overlay
    /// shown during a repair even once all sections are intact.
    /// </summary>
    private bool m_isRepairing;
    /// <summary>
    /// Set when any equipped holster item has a repair speed boost above zero.
    /// </summary>
    private bool m_useHolster;

    void Start()
    {
        GameObject obj = Instantiate(m_repairOverlayPrefab);
        m_repairOverlay = obj.GetComponent<ShipSystemOverlayWithProgress>();
        m_repairOverlay.SetEnabled(false);
        obj.GetComponent<TrackUIElementToWorldObject>().SetUp(transform);
    }

    void Update()
    {
        // Shown when sections are missing or a repair is under way, except in the Critical state,
        // where it is hidden.
        if (m_healthSystem.GetNumSectionsRemainingNormalised() != 1.0f || m_isRepairing)
        {
            if (m_healthSystem.GetCurrentState() == ShipSystemHealthReactor.CurrentState.Critical)
            {
                m_repairOverlay.SetEnabled(false);
            }
            else
            {
                m_repairOverlay.SetEnabled(true);
            }
        }
        else
        {
            m_repairOverlay.SetEnabled(false);
        }

        m_isRepairing = false;
    }

    /// <summary>
    /// Offers the repair only while the reactor is not fully repaired and reports it can be
    /// repaired; otherwise null.
    /// </summary>
    public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        if (!m_healthSystem.IsFullyRepaired() && m_healthSystem.CanBeRepaired())
        {
            return m_repairInteraction;
        }

        return null;
    }

    public override float GetContractProgress()
    {
        // Progress comes from the subcritical repair fraction in the SubCritical state and from
        // the overall value in every other state.
        if (m_healthSystem.GetCurrentState() == ShipSystemHealthReactor.CurrentState.SubCritical)
        {
            return m_healthSystem.GetSubcriticalRepairProgressNormalised();
        }
        else
        {
            return m_healthSystem.GetOverallNormalised();
        }
    }

    public override bool ShowContractProgress()
    {
        return true;
    }

    public override string GetContractProgressIcon()
    {
        return "UI_StatusOverlay_InProgress_IconRepair";
    }

    public override void StartContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
    {
        // Skill boost 0.2 and items with boosts 0.1 and 0 give 1.2 × 1.1 × 1.0 = 1.32 as the
        // repair rate.
        m_currentContractSpeedMultiplier = 1.0f + Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_repairSkill, ic.m_forCharacter);
        m_useHolster = false;

        foreach (CrewEquipmentCatalogueItem cece in ic.m_forCharacter.GetCrewMemberData().GetEquipment().GetAllItems())
        {
            m_currentContractSpeedMultiplier *= 1.0f + cece.GetRepairSpeedBoost();

            if (cece.GetCrewEquipmentType() == CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem && cece.GetRepairSpeedBoost() > 0.0f)
            {
                m_useHolster = true;
            }
        }

        // The animation receives 1 plus the multiplier, so 1.32 becomes 2.32; animation speed and
        // repair rate are not the same value.
        ic.m_forCharacter.GetAnimation().SetRepairSpeedMultiplier(1.0f + m_currentContractSpeedMultiplier);

        CarryableItem itemInHand = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
        if (itemInHand != null)
        {
            // A carried medical kit moves to the left hand for the repair; FinishContractInternal
            // and CancelContract restore it.
            if (itemInHand.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
            {
                itemInHand.SetHandOverride(ic.m_forCharacter.GetCharacterGraphics(), CarryableItem.CarryingHand.Left);
            }
        }
    }

    public override void FinishContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
    {
        m_repairOverlay.SetNotProgressing();
        m_repairOverlay.SetEnabled(false);
        m_healthSystem.RepairFinalise();

        CarryableItem itemInHand = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
        if (itemInHand != null)
        {
            if (itemInHand.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
            {
                itemInHand.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
            }
        }
    }

    public override InteractiveItem.ContractState PumpContract(InteractiveItem.InteractionContract ic, InteractionPosition ip)
    {
        ic.m_forCharacter.GetAnimation().SetIsRepairingFloor();
        // The anchoring factor is applied for one frame, so it is set again on every pump.
        ic.m_forCharacter.GetMovementController().SetAnchoringFactorForFrame(0.8f);
        m_healthSystem.RepairOverTime(m_currentContractSpeedMultiplier);
        if (m_healthSystem.GetCurrentState() == ShipSystemHealthReactor.CurrentState.SubCritical)
        {
            m_repairOverlay.SetProgress(m_healthSystem.GetSubcriticalRepairProgressNormalised());
        }
        else
        {
            m_repairOverlay.SetProgress(m_healthSystem.GetOverallNormalised());
        }
        
        if (m_useHolster)
        {
            ic.m_forCharacter.GetAnimation().SetIsHoldingHolsterItem();
            ic.m_forCharacter.GetAnimation().EnableHolsterParticleSystem();
        }

        m_isRepairing = true;

        // Finishes on the frame the reactor first reports fully repaired.
        if (m_healthSystem.IsFullyRepaired())
        {
            return ContractState.InteractionFinished;
        }

        return ContractState.InteractionStillRunning;
    }

    public override bool IsContractStillValid(InteractiveItem.InteractionContract ic)
    {
        // The contract stops being valid once the reactor is fully repaired, destroyed or no
        // longer repairable.
        return !m_healthSystem.IsFullyRepaired() && !m_healthSystem.IsDestroyed() && m_healthSystem.CanBeRepaired();
    }

    public override void CancelContract(InteractiveItem.InteractionContract ic)
    {
        // Unlike FinishContractInternal, cancelling does not call RepairFinalise.
        m_repairOverlay.SetEnabled(false);
        m_repairOverlay.SetNotProgressing();
        base.CancelContract(ic);

        CarryableItem itemInHand = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
        if (itemInHand != null)
        {
            if (itemInHand.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
            {
                itemInHand.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
            }
        }
    }
}
