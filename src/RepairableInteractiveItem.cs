/*
 * Lets a character repair a damaged ship system through the interaction contract flow.
 * GetInteraction offers the repair option only while the health system is destroyed or unreliable
 * and interaction is not blocked. StartContractInternal resets the elapsed repair time and builds
 * a speed multiplier from the character's skill boost and equipment. PumpContract then advances
 * that time each frame and finishes once it exceeds the standard repair time, and
 * FinishContractInternal repairs the system. A separately instantiated overlay shows the progress,
 * and Tick, driven through UpdateList while the item is enabled, shows that overlay whenever the
 * system needs repair.
 */
using UnityEngine;

public class RepairableInteractiveItem : InteractiveItem, UpdateList.ManualUpdateable
{
	[SerializeField]
	private ShipSystemHealth m_healthSystem;

	[SerializeField]
	private float m_repairTimeSecondsStandard;

	[SerializeField]
	private GameObject m_repairOverlayPrefab;

	[SerializeField]
	private CrewSkillAbilityFloat m_repairSkill;

	[SerializeField]
	private bool m_isFloorRepair;

	/// <summary>
	/// A single shared option object is returned by GetInteraction; null is returned instead when
	/// no repair is offered.
	/// </summary>
	private InteractiveItem.InteractionOption m_repairInteraction = new InteractiveItem.InteractionOption(false);

	/// <summary>
	/// Elapsed repair time in scaled seconds, compared against m_repairTimeSecondsStandard; it is
	/// reset when a contract starts and when one is cancelled.
	/// </summary>
	private float m_repairTime;

	private ShipSystemOverlayWithProgress m_repairOverlay;

	/// <summary>
	/// Product of the skill and equipment boosts for the current contract; e.g. a skill boost of
	/// 0.5 and one item with a 0.2 repair boost give 1.5 * 1.2 = 1.8, so a 10 second standard
	/// repair takes about 5.6 seconds.
	/// </summary>
	private float m_currentContractSpeedMultiplier = 1f;

	private bool m_blockInteract;

	private bool m_useHolster;

	public void SetBlockInteractive(bool block)
	{
		m_blockInteract = block;
	}

	private void Start()
	{
		// The overlay is a separate object rather than a child, so OnDestroy destroys it
		// explicitly; it tracks this transform so it stays positioned over the item.
		GameObject gameObject = Object.Instantiate(m_repairOverlayPrefab);
		m_repairOverlay = gameObject.GetComponent<ShipSystemOverlayWithProgress>();
		m_repairOverlay.SetEnabled(false);
		gameObject.GetComponent<TrackUIElementToWorldObject>().SetUp(base.transform);
	}

	private void OnDestroy()
	{
		if (m_repairOverlay != null)
		{
			Object.Destroy(m_repairOverlay.gameObject);
		}
	}

	public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		// m_blockInteract only hides the option; IsContractStillValid ignores it, so a repair
		// already running continues after the item is blocked.
		if ((m_healthSystem.IsDestroyed() || m_healthSystem.IsUnreliable()) && !m_blockInteract)
		{
			return m_repairInteraction;
		}
		return null;
	}

	public override void StartContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		m_repairTime = 0f;
		m_currentContractSpeedMultiplier = 1f + JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_repairSkill, ic.m_forCharacter);
		m_useHolster = false;
		var allItems = ic.m_forCharacter.GetCrewMemberData().GetEquipment().GetAllItems();
		foreach (CrewEquipmentCatalogueItem crewEquipmentCatalogueItem in allItems)
		{
			m_currentContractSpeedMultiplier *= 1f + crewEquipmentCatalogueItem.GetRepairSpeedBoost();
			// Only holster-type items that actually boost repair speed switch on the holster
			// animation in PumpContract.
			if (crewEquipmentCatalogueItem.GetCrewEquipmentType() == CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem && crewEquipmentCatalogueItem.GetRepairSpeedBoost() > 0f)
			{
				m_useHolster = true;
			}
		}
		ic.m_forCharacter.GetAnimation().SetRepairSpeedMultiplier(1f + m_currentContractSpeedMultiplier);
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		// A carried medical kit is moved to the left hand while repairing;
		// FinishContractInternal and CancelContract restore the default hand.
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandOverride(ic.m_forCharacter.GetCharacterGraphics(), CarryableItem.CarryingHand.Left);
		}
	}

	public override void FinishContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		// Unlike CancelContract, finishing also hides the overlay; Tick enables it again on a
		// later frame only if the system still needs repair.
		m_repairOverlay.SetNotProgressing();
		m_repairOverlay.SetEnabled(false);
		m_healthSystem.Repair();
		// Each completed repair adds one to the achievement stat.
		JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("NumberOfRepairs").ModifyValue(1);
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		UpdateList.RegisterUpdate(this);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		UpdateList.DeregisterUpdate(this);
	}

	public void Tick()
	{
		if (m_healthSystem.IsDestroyed() || m_healthSystem.IsUnreliable())
		{
			m_repairOverlay.SetEnabled(true);
		}
		else
		{
			m_repairOverlay.SetEnabled(false);
		}
	}

	public override float GetContractProgress()
	{
		// Clamped so that the overshoot on the final frame still reads as 1.
		return Mathf.Clamp01(m_repairTime / m_repairTimeSecondsStandard);
	}

	public override bool ShowContractProgress()
	{
		return true;
	}

	public override string GetContractProgressIcon()
	{
		return "UI_StatusOverlay_InProgress_IconRepair";
	}

	public override InteractiveItem.ContractState PumpContract(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		// The animation flags are set on every pump, so PumpContract must keep being called for
		// the repair pose to hold.
		if (m_isFloorRepair)
		{
			ic.m_forCharacter.GetAnimation().SetIsRepairingFloor();
		}
		else
		{
			ic.m_forCharacter.GetAnimation().SetIsRepairing();
		}
		if (m_useHolster)
		{
			ic.m_forCharacter.GetAnimation().SetIsHoldingHolsterItem();
			ic.m_forCharacter.GetAnimation().EnableHolsterParticleSystem();
		}
		ic.m_forCharacter.GetMovementController().SetAnchoringFactorForFrame(0.8f);
		// Marks the system as repaired for this frame only, so it is repeated on every pump.
		m_healthSystem.SetRepairedThisFrame();
		// Scaled by the contract multiplier; at 60 fps with a multiplier of 2, each frame adds
		// about 0.033 seconds.
		m_repairTime += Time.deltaTime * m_currentContractSpeedMultiplier;
		m_repairOverlay.SetProgress(Mathf.Clamp01(m_repairTime / m_repairTimeSecondsStandard));
		// The comparison is strictly greater, so progress that lands exactly on the standard time
		// needs one more frame to finish.
		if (m_repairTime > m_repairTimeSecondsStandard)
		{
			return InteractiveItem.ContractState.InteractionFinished;
		}
		return InteractiveItem.ContractState.InteractionStillRunning;
	}

	public override bool IsContractStillValid(InteractiveItem.InteractionContract ic)
	{
		// The contract ends once the system is neither destroyed nor unreliable, for example if it
		// was repaired by other means.
		return m_healthSystem.IsDestroyed() || m_healthSystem.IsUnreliable();
	}

	public override void CancelContract(InteractiveItem.InteractionContract ic)
	{
		base.CancelContract(ic);
		m_repairOverlay.SetNotProgressing();
		// Progress is discarded on cancel, so a later contract starts again from zero.
		m_repairTime = 0f;
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
		}
	}
}
