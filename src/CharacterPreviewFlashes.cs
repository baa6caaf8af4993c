/*
 * Drives equipment flashes on a character preview. Each catalogue item type picks one of five
 * flash managers, which receives the preview or purchase flash setting. Preview flashes are
 * tracked per slot so that the next preview, or ResetPreview, can wind them down. Purchase flashes
 * are fired without keeping a handle. Every public Preview and Purchase call clears the tracked
 * preview flashes first, so only one preview's flashes are tracked at a time.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class CharacterPreviewFlashes : MonoBehaviour
{
	[SerializeField]
	private FlashManager m_headgear;

	[SerializeField]
	private FlashManager m_gloves;

	[SerializeField]
	private FlashManager m_body;

	[SerializeField]
	private FlashManager m_boots;

	[SerializeField]
	private FlashManager m_holster;

	[SerializeField]
	private SkinnedMeshRenderer[] m_bodyRenderers;

	[SerializeField]
	private FlashManagerFlashSetting m_previewFlash;

	[SerializeField]
	private FlashManagerFlashSetting m_purchaseFlash;

	[SerializeField]
	private CharacterAvatar m_avatar;

	/// <summary>
	/// These are the handles returned by AddOrUpdateFlash for the current preview, one per slot;
	/// null means no preview flash is tracked for that slot.
	/// </summary>
	private FlashManager.ActiveFlash m_currentFlashHeadgear;

	private FlashManager.ActiveFlash m_currentFlashGloves;

	private FlashManager.ActiveFlash m_currentFlashBody;

	private FlashManager.ActiveFlash m_currentFlashBoots;

	private FlashManager.ActiveFlash m_currentFlashHolster;

	/// <summary>
	/// A tracked flash with zero duration gets its duration, time remaining and fade all set to 1;
	/// a null handle, or a flash with a nonzero duration, is left unchanged.
	/// </summary>
	private void ResetFlash(FlashManager.ActiveFlash af)
	{
		if (af != null)
		{
			if (af.m_duration == 0f)
			{
				af.m_duration = (af.m_timeRemaining = (af.m_fadeEffect = 1f));
			}
		}
	}

	/// <summary>
	/// Handles are dropped after resetting, so the next FlashFor on a slot passes null to
	/// AddOrUpdateFlash instead of reusing the old flash.
	/// </summary>
	public void ResetPreview()
	{
		ResetFlash(m_currentFlashHeadgear);
		m_currentFlashHeadgear = null;
		ResetFlash(m_currentFlashGloves);
		m_currentFlashGloves = null;
		ResetFlash(m_currentFlashBody);
		m_currentFlashBody = null;
		ResetFlash(m_currentFlashBoots);
		m_currentFlashBoots = null;
		ResetFlash(m_currentFlashHolster);
		m_currentFlashHolster = null;
	}

	private void Start()
	{
		m_avatar.GetCharacterGraphics().SetPreviewFlash();
	}

	public void Preview(CrewEquipmentCatalogueItem item, int variantIndex)
	{
		ResetPreview();
		FlashFor(item, m_previewFlash, variantIndex);
	}

	public void Preview(CrewEquipmentCataloguePreset preset)
	{
		ResetPreview();
		// Each pair carries its own variant, so every item in the preset is checked and flashed
		// separately; two items of the same type share one slot handle.
		foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair item in preset.GetAllPresetItems())
		{
			FlashFor(item.m_item, m_previewFlash, item.m_variantIndex);
		}
	}

	public void Purchase(CrewEquipmentCatalogueItem item)
	{
		ResetPreview();
		FlashForPurchase(item, m_purchaseFlash);
	}

	public void Purchase(CrewEquipmentCataloguePreset preset)
	{
		ResetPreview();
		foreach (CrewEquipmentCataloguePreset.PresetItemVariantPair item in preset.GetAllPresetItems())
		{
			FlashForPurchase(item.m_item, m_purchaseFlash);
		}
	}

	/// <summary>
	/// Null is passed as the existing flash and the result is discarded, so purchase flashes are
	/// never tracked and ResetPreview never touches them. Types outside the five handled cases
	/// flash nothing.
	/// </summary>
	private void FlashForPurchase(CrewEquipmentCatalogueItem item, FlashManagerFlashSetting setting)
	{
		m_avatar.GetCrewMemberData();
		switch (item.GetCrewEquipmentType())
		{
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear:
			m_headgear.AddOrUpdateFlash(setting, null);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing:
			m_body.AddOrUpdateFlash(setting, null);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Gloves:
			m_gloves.AddOrUpdateFlash(setting, null);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Boots:
			m_boots.AddOrUpdateFlash(setting, null);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem:
			m_holster.AddOrUpdateFlash(setting, null);
			break;
		}
	}

	private void FlashFor(CrewEquipmentCatalogueItem item, FlashManagerFlashSetting setting, int variant)
	{
		CrewMemberData crewMemberData = m_avatar.GetCrewMemberData();
		// There is no flash when both the item and the variant match what the crew member already
		// wears in that slot; a different variant of the same item still flashes.
		if (crewMemberData.GetEquipment().GetItem(item.GetCrewEquipmentType()) == item && crewMemberData.GetEquipment().GetVariantIndex(item.GetCrewEquipmentType()) == variant)
		{
			return;
		}
		switch (item.GetCrewEquipmentType())
		{
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear:
			m_currentFlashHeadgear = m_headgear.AddOrUpdateFlash(setting, m_currentFlashHeadgear);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing:
			m_currentFlashBody = m_body.AddOrUpdateFlash(setting, m_currentFlashBody);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Gloves:
			m_currentFlashGloves = m_gloves.AddOrUpdateFlash(setting, m_currentFlashGloves);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.Boots:
			m_currentFlashBoots = m_boots.AddOrUpdateFlash(setting, m_currentFlashBoots);
			break;
		case CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem:
			m_currentFlashHolster = m_holster.AddOrUpdateFlash(setting, m_currentFlashHolster);
			break;
		}
	}
}
