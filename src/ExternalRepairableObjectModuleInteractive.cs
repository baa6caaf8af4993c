/*
 * A damaged module that crew repair through an interaction while it is on board the ship. Health
 * starts at m_initialHealth and damage from an optional damageable lowers it. A repair contract
 * raises it each frame until it reaches m_maxHealth, after which the module is latched as repaired
 * and ignores further damage. The contract is offered only while repair is needed and the module
 * is on the ship. StartContractInternal computes a speed multiplier from crew skill and equipment,
 * and PumpContract applies it. An optional screen overlay shows progress, and an animator mirrors
 * the damaged state.
 */
using System;
using System.Runtime.CompilerServices;
using JalreFen;
using UnityEngine;

public class ExternalRepairableObjectModuleInteractive : InteractiveItem
{
	[SerializeField]
	private TractorBeamGrabbableObject m_tractorBeamGrabbable;

	[SerializeField]
	private bool m_requiresRepair;

	[SerializeField]
	private float m_initialHealth;

	[SerializeField]
	private float m_maxHealth;

	[SerializeField]
	private float m_maxRepairTime;

	[SerializeField]
	private DamageableStandard m_damageableOptional;

	[SerializeField]
	private GameObject m_repairOverlayPrefabOptional;

	[SerializeField]
	private bool m_placeOnShipAtStart;

	[SerializeField]
	private CrewSkillAbilityFloat m_repairSkill;

	[SerializeField]
	private Animator m_repairedAnimator;

	/// <summary>
	/// Set once a contract ends at full health; after that OnDamageReceived returns early, so the
	/// module stays repaired.
	/// </summary>
	private bool m_wasRepaired;

	private float m_health;

	private ShipSystemOverlayWithProgress m_repairOverlay;

	/// <summary>
	/// Last repaired state pushed to the animator; it starts false, so the first Update on an
	/// undamaged module writes both flags once.
	/// </summary>
	private bool m_isRepairedAnimatorSet;

	private bool m_useHolster;

	private InteractionOption m_getInteraction = new InteractionOption(false);

	/// <summary>
	/// Product of the skill boost and every equipment repair boost, recomputed at the start of each
	/// contract.
	/// </summary>
	private float m_currentContractSpeedMultiplier = 1f;

	public TractorBeamGrabbableObject GetTractorGrabbable()
	{
		return m_tractorBeamGrabbable;
	}

	public bool IsRepaired()
	{
		return !m_requiresRepair || m_health >= m_maxHealth;
	}

	private void Start()
	{
		if (m_repairOverlayPrefabOptional != null)
		{
			// The overlay is a separate object that follows this transform on screen, which is why
			// OnDestroy destroys it explicitly.
			GameObject overlayObject = UnityEngine.Object.Instantiate<GameObject>(m_repairOverlayPrefabOptional);
			m_repairOverlay = overlayObject.GetComponent<ShipSystemOverlayWithProgress>();
			m_repairOverlay.SetEnabled(false);
			overlayObject.GetComponent<TrackUIElementToWorldObject>().SetUp(base.transform);
		}
		m_health = m_initialHealth;
		if (m_damageableOptional != null)
		{
			m_damageableOptional.DoDamage += OnDamageReceived;
		}
		// The module starts in the ship's tractor beam: it is made ungrabbable, released onto the
		// beam's main object, set as the beam's blocking item, then reset to zero local position
		// and rotation.
		if (m_placeOnShipAtStart)
		{
			m_tractorBeamGrabbable.SetGrabbable(false, false);
			m_tractorBeamGrabbable.SetReleased(Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetMainObjectTransform(), true);
			Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().SetBlockingItem(m_tractorBeamGrabbable);
			base.transform.localPosition = Vector3.zero;
			base.transform.localRotation = Quaternion.identity;
		}
	}

	private void OnDestroy()
	{
		if (m_repairOverlay != null)
		{
			UnityEngine.Object.Destroy(m_repairOverlay.gameObject);
		}
	}

	private void Update()
	{
		bool isRepaired = true;
		// The overlay is shown here while damage remains but never hidden here; hiding happens in
		// FinishContractInternal.
		if (m_requiresRepair && m_health < m_maxHealth && !m_wasRepaired)
		{
			isRepaired = false;
			m_repairOverlay.SetEnabled(true);
		}
		if (isRepaired != m_isRepairedAnimatorSet)
		{
			m_isRepairedAnimatorSet = isRepaired;
			m_repairedAnimator.SetBool("ProbeDamaged", !m_isRepairedAnimatorSet);
			m_repairedAnimator.SetBool("ModuleDamaged", !m_isRepairedAnimatorSet);
		}
	}

	public override InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		// Returning null offers no interaction, so a damaged module that is not on board the ship
		// cannot be repaired.
		if (m_requiresRepair && m_tractorBeamGrabbable.IsOnBoardShip() && m_health < m_maxHealth && !m_wasRepaired)
		{
			return m_getInteraction;
		}
		return null;
	}

	public override void StartContractInternal(InteractionContract ic, InteractionPosition ip)
	{
		// Example: a skill boost of 0.5 and two items with repair boosts of 0.2 and 0 give 1.5 ×
		// 1.2 × 1.0 = 1.8. The animation speed is set before the equipment loop, so it uses only
		// the skill value.
		m_currentContractSpeedMultiplier = 1f + Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_repairSkill, ic.m_forCharacter);
		ic.m_forCharacter.GetAnimation().SetRepairSpeedMultiplier(1f + m_currentContractSpeedMultiplier);
		m_useHolster = false;
		foreach (CrewEquipmentCatalogueItem crewEquipmentCatalogueItem in ic.m_forCharacter.GetCrewMemberData().GetEquipment().GetAllItems())
		{
			m_currentContractSpeedMultiplier *= 1f + crewEquipmentCatalogueItem.GetRepairSpeedBoost();
			// Any holster item with a positive repair boost switches on the holster pose and its
			// particles in PumpContract.
			if (crewEquipmentCatalogueItem.GetCrewEquipmentType() == CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem && crewEquipmentCatalogueItem.GetRepairSpeedBoost() > 0f)
			{
				m_useHolster = true;
			}
		}
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		// A carried medical kit is moved to the left hand for the repair; Finish and Cancel put it
		// back to its default hand.
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandOverride(ic.m_forCharacter.GetCharacterGraphics(), CarryableItem.CarryingHand.Left);
		}
	}

	public override float GetContractProgress()
	{
		return m_health / m_maxHealth;
	}

	public override bool ShowContractProgress()
	{
		return true;
	}

	public override string GetContractProgressIcon()
	{
		return "UI_StatusOverlay_InProgress_IconRepair";
	}

	public override InteractiveItem.ContractState PumpContract(InteractionContract ic, InteractionPosition ip)
	{
		// Completion is checked before health is added, so the frame that reaches full health
		// still reports running, and the next call clamps health and ends the contract.
		if (m_health >= m_maxHealth)
		{
			m_health = m_maxHealth;
			m_wasRepaired = true;
			return InteractiveItem.ContractState.InteractionFinished;
		}
		ic.m_forCharacter.GetAnimation().SetIsRepairing();
		ic.m_forCharacter.GetMovementController().SetAnchoringFactorForFrame(0.8f);
		if (m_useHolster)
		{
			ic.m_forCharacter.GetAnimation().SetIsHoldingHolsterItem();
			ic.m_forCharacter.GetAnimation().EnableHolsterParticleSystem();
		}
		// Health gains m_maxHealth / m_maxRepairTime per second, scaled by the multiplier.
		// Example: max 100, repair time 10 s and multiplier 1.8 give 18 per second, so a module at
		// 0 fills in about 5.6 s.
		m_health += m_maxHealth / m_maxRepairTime * UnityEngine.Time.deltaTime * m_currentContractSpeedMultiplier;
		// Clamping keeps the overlay at 1 when the last step overshoots m_maxHealth.
		m_repairOverlay.SetProgress(Mathf.Clamp01(m_health / m_maxHealth));
		return InteractiveItem.ContractState.InteractionStillRunning;
	}

	public override void FinishContractInternal(InteractionContract ic, InteractionPosition ip)
	{
		m_repairOverlay.SetNotProgressing();
		m_repairOverlay.SetEnabled(false);
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
		}
	}

	/// <summary>
	/// Cancelling stops the overlay's progress state but leaves it visible, unlike
	/// FinishContractInternal, which also hides it.
	/// </summary>
	public override void CancelContract(InteractionContract ic)
	{
		base.CancelContract(ic);
		m_repairOverlay.SetNotProgressing();
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			currentCarriedItem.SetHandToDefault(ic.m_forCharacter.GetCharacterGraphics());
		}
	}

	private void OnDamageReceived(DamageInformation di, float maxDmg, Vector3 srcPosition, Vector3 normal, bool isDirect)
	{
		if (m_wasRepaired)
		{
			return;
		}
		float damage = maxDmg;
		if (!isDirect)
		{
			// Splash damage falls linearly from the maximum at the source to the minimum at splash
			// range. Example: max 40, min 10, range 20 and distance 5 give Lerp(40, 10, 0.25) =
			// 32.5. Mathf.Lerp clamps t, so beyond the range the minimum applies.
			damage = Mathf.Lerp(di.GetMaxDamage(), di.GetMinDamage(), (base.transform.position - srcPosition).magnitude / di.GetSplashRange());
		}
		// Health is kept within 0 and m_maxHealth, so damage alone never ends or undoes the
		// repaired latch.
		m_health = Mathf.Clamp(m_health - damage, 0f, m_maxHealth);
	}
}
