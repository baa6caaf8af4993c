/*
 * Serves as a character's central reference point. It holds serialized links to the character's
 * other components and hands them out through getters. Its two setup methods apply a crew member's
 * data to the graphics, then derive armor, resistances, a speed multiplier and gravity from the
 * member's equipment and pass them to the health and movement controllers. It also decides whether
 * the character can be selected, and which of two characters takes an escape pod first.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class CharacterAvatar : MonoBehaviour
{
	[SerializeField]
	private InstructionRunner m_instructionRunner;

	[SerializeField]
	private CharacterMovementController m_characterMovement;

	[SerializeField]
	private CharacterAnimation m_characterAnimation;

	[SerializeField]
	private UISelectable m_selectableItem;

	[SerializeField]
	private CharacterInMissionController m_inMissionController;

	[SerializeField]
	private CharacterOutlines m_characterOutlines;

	[SerializeField]
	private CharacterHealthState m_healthState;

	[SerializeField]
	private CrewMemberData m_memberData;

	[SerializeField]
	private CharacterGraphics m_characterGraphics;

	[SerializeField]
	private OnBoardTargetFinder m_targetFinder;

	[SerializeField]
	private EnemyBoarderController m_enemyBoarderController;

	[SerializeField]
	private PositionConverter m_positionConverter;

	[SerializeField]
	private OnBoardTarget m_thisOnBoardTarget;

	[SerializeField]
	private FlashManager m_flashManagerMain;

	[SerializeField]
	private CrewSkillAbilityFloat m_onboardDefenseSkill;

	[SerializeField]
	private CharacterFireController m_fireController;

	[SerializeField]
	private CharacterPhasePistolAttack m_phasePistolAttack;

	[SerializeField]
	private CharacterDefibrillatorPack m_defibrillator;

	[SerializeField]
	private TractorBeamGrabbableObject m_tractorBeamGrabbable;

	[SerializeField]
	private InteractiveItem m_healInteractive;

	[SerializeField]
	private TractorBeamGrabbableObject m_tractorBeamObject;

	[SerializeField]
	private WingroveAudioVoice m_dogVoice;

	[SerializeField]
	private SoftAvoider m_softAvoider;

	public WingroveAudioVoice GetDogVoice()
	{
		return m_dogVoice;
	}

	public SoftAvoider GetSoftAvoider()
	{
		return m_softAvoider;
	}

	/// <summary>
	/// Only the clothing and its variant come from the member here, and boots, headgear, gloves and
	/// holster are forced to their "None" items. This affects the graphics only: the stats loop
	/// below still reads all of the member's actual equipment.
	/// </summary>
	public void SetUpForCrewMemberDataNoGear(CrewMemberData cmd)
	{
		m_memberData = cmd;
		CrewEquipmentSetUp crewEquipmentSetUp = new CrewEquipmentSetUp();
		CrewEquipmentCatalogueItem item = m_memberData.GetEquipment().GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing);
		int variantIndex = m_memberData.GetEquipment().GetVariantIndex(CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing);
		crewEquipmentSetUp.SetItem(item, variantIndex);
		crewEquipmentSetUp.SetItem("CrewEquipment_Boots_None", 0);
		crewEquipmentSetUp.SetItem("CrewEquipment_Headgear_None", 0);
		crewEquipmentSetUp.SetItem("CrewEquipment_Gloves_None", 0);
		crewEquipmentSetUp.SetItem("CrewEquipment_Holster_None", 0);
		m_characterGraphics.SetFromEquipment(crewEquipmentSetUp);
		m_characterGraphics.SetFromAppearanceSetUp(m_memberData.GetAppearance());
		if (m_tractorBeamGrabbable != null)
		{
			m_tractorBeamGrabbable.SetObjectName(m_memberData.GetFullName());
		}
		// Armor and the two resistances are summed, while speed boosts compound. Boosts of 0.1 and
		// 0.2 give 1.1 × 1.2 = 1.32. Gravity is provided if any item provides it. With no items
		// the result is 0 armor, ×1 speed, no resistance and no gravity.
		float totalArmor = 0f;
		float speedMultiplier = 1f;
		float radiationResistance = 0f;
		float vacuumResistance = 0f;
		bool providesGravity = false;
		foreach (CrewEquipmentCatalogueItem equipmentItem in m_memberData.GetEquipment().GetAllItems())
		{
			totalArmor += equipmentItem.GetArmorValue();
			speedMultiplier *= 1f + equipmentItem.GetSpeedBoost();
			radiationResistance += equipmentItem.GetRadiationResistanceValue();
			vacuumResistance += equipmentItem.GetVacuumResistanceValue();
			providesGravity |= equipmentItem.ProvidesGravity();
		}
		// Health and movement are optional on an avatar, so each is checked for null. The defense
		// skill boost comes from the CrewRoleCatalogue singleton for this avatar.
		if (m_healthState != null)
		{
			float boostForSkill = Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_onboardDefenseSkill, this);
			m_healthState.SetDefenseStats(totalArmor, radiationResistance, vacuumResistance, boostForSkill);
		}
		if (m_characterMovement != null)
		{
			m_characterMovement.SetSpeedMultiplier(speedMultiplier, providesGravity);
		}
	}

	/// <summary>
	/// Unlike SetUpForCrewMemberDataNoGear, this shows the member's full equipment. The stat
	/// calculation is the same.
	/// </summary>
	public void SetUpFromMemberData(CrewMemberData cmd)
	{
		m_memberData = cmd;
		m_characterGraphics.SetFromEquipment(m_memberData.GetEquipment());
		m_characterGraphics.SetFromAppearanceSetUp(m_memberData.GetAppearance());
		if (m_tractorBeamGrabbable != null)
		{
			m_tractorBeamGrabbable.SetObjectName(m_memberData.GetFullName());
		}
		float totalArmor = 0f;
		float speedMultiplier = 1f;
		float radiationResistance = 0f;
		float vacuumResistance = 0f;
		bool providesGravity = false;
		foreach (CrewEquipmentCatalogueItem equipmentItem in m_memberData.GetEquipment().GetAllItems())
		{
			totalArmor += equipmentItem.GetArmorValue();
			speedMultiplier *= 1f + equipmentItem.GetSpeedBoost();
			radiationResistance += equipmentItem.GetRadiationResistanceValue();
			vacuumResistance += equipmentItem.GetVacuumResistanceValue();
			providesGravity |= equipmentItem.ProvidesGravity();
		}
		if (m_healthState != null)
		{
			float boostForSkill = Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_onboardDefenseSkill, this);
			m_healthState.SetDefenseStats(totalArmor, radiationResistance, vacuumResistance, boostForSkill);
		}
		if (m_characterMovement != null)
		{
			m_characterMovement.SetSpeedMultiplier(speedMultiplier, providesGravity);
		}
	}

	public InteractiveItem GetHealInteraction()
	{
		return m_healInteractive;
	}

	public FlashManager GetFlashManager()
	{
		return m_flashManagerMain;
	}

	public CrewMemberData GetCrewMemberData()
	{
		return m_memberData;
	}

	public OnBoardTarget GetSelfTarget()
	{
		return m_thisOnBoardTarget;
	}

	public PositionConverter GetPositionConverter()
	{
		return m_positionConverter;
	}

	public CharacterGraphics GetCharacterGraphics()
	{
		return m_characterGraphics;
	}

	public EnemyBoarderController GetEnemyBoarderController()
	{
		return m_enemyBoarderController;
	}

	public OnBoardTargetFinder GetTargetFinder()
	{
		return m_targetFinder;
	}

	public InstructionRunner GetInstructionRunner()
	{
		return m_instructionRunner;
	}

	public UISelectable GetSelectable()
	{
		return m_selectableItem;
	}

	public CharacterHealthState GetHealthState()
	{
		return m_healthState;
	}

	public CharacterOutlines GetOutlines()
	{
		return m_characterOutlines;
	}

	public CharacterInMissionController GetInMissionController()
	{
		return m_inMissionController;
	}

	public CharacterMovementController GetMovementController()
	{
		return m_characterMovement;
	}

	public CharacterAnimation GetAnimation()
	{
		return m_characterAnimation;
	}

	/// <summary>
	/// Selection is refused in the EscapePod and ExternalLoose movement modes, and for any health
	/// state other than the one with value 0.
	/// </summary>
	public bool CanSelect()
	{
		bool result = true;
		if (m_characterMovement.GetCurrentMovementMode() == CharacterMovementController.MovementMode.EscapePod || m_characterMovement.GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose)
		{
			result = false;
		}
		if (m_healthState.GetCurrentState() != 0)
		{
			result = false;
		}
		return result;
	}

	public CharacterFireController GetFireController()
	{
		return m_fireController;
	}

	public CharacterPhasePistolAttack GetPhasePistolAttack()
	{
		return m_phasePistolAttack;
	}

	public CharacterDefibrillatorPack GetDefibrillator()
	{
		return m_defibrillator;
	}

	/// <summary>
	/// Returns m_tractorBeamObject. The separate m_tractorBeamGrabbable field is the one the setup
	/// methods name.
	/// </summary>
	public TractorBeamGrabbableObject GetTractorBeamGrabbable()
	{
		return m_tractorBeamObject;
	}

	/// <summary>
	/// An idle character beats a busy one. When both are idle or both are busy, the one with more
	/// combined primary and secondary XP wins, and the secondary role counts only when present.
	/// Ties favour the caller: 120 + 30 against 150 returns true, and it also returns true when the
	/// two are swapped.
	/// </summary>
	public bool TakesEscapePodPriorityOver(CharacterAvatar other)
	{
		bool isIdle = GetInstructionRunner().IsIdle();
		bool otherIsIdle = other.GetInstructionRunner().IsIdle();
		if (isIdle && !otherIsIdle)
		{
			return true;
		}
		if (!isIdle && otherIsIdle)
		{
			return false;
		}
		int totalXP = GetCrewMemberData().GetRolePrimary().GetXP();
		if (GetCrewMemberData().GetRoleSecondary() != null)
		{
			totalXP += GetCrewMemberData().GetRoleSecondary().GetXP();
		}
		int otherXP = other.GetCrewMemberData().GetRolePrimary().GetXP();
		if (other.GetCrewMemberData().GetRoleSecondary() != null)
		{
			otherXP += other.GetCrewMemberData().GetRoleSecondary().GetXP();
		}
		return totalXP >= otherXP;
	}
}
