using System;
using UnityEngine;

/// <summary>
/// Lets a crew member carrying a medical kit revive this character while it is incapacitated. A
/// progress overlay is shown over the body.
/// </summary>
public class CharacterInteractiveRevive : InteractiveItem
{
	// Token: 0x0600167E RID: 5758 RVA: 0x0004FE68 File Offset: 0x0004E068
	private void Start()
	{
		// Each instance creates its own overlay, hides it, and makes it track this transform.
		Transform overlayTransform = global::UnityEngine.Object.Instantiate<GameObject>(this.m_healOverlayPrefab).transform;
		this.m_healOverlay = overlayTransform.GetComponent<ShipSystemOverlayWithProgress>();
		this.m_healOverlay.SetEnabled(false);
		overlayTransform.GetComponent<TrackUIElementToWorldObject>().SetUp(base.transform);
	}

	// Token: 0x0600167F RID: 5759 RVA: 0x0004FEB0 File Offset: 0x0004E0B0
	public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		CarryableItem currentCarriedItem = forCharacter.GetInMissionController().GetCurrentCarriedItem();
		bool hasMedicalKit = currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit;
		if (this.m_characterSelf.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated && hasMedicalKit)
		{
			return this.m_interaction;
		}
		return null;
	}

	// Token: 0x06001680 RID: 5760 RVA: 0x00006527 File Offset: 0x00004727
	public override bool ShowContractProgress()
	{
		return true;
	}

	// Token: 0x06001681 RID: 5761 RVA: 0x0000BA3D File Offset: 0x00009C3D
	public override string GetContractProgressIcon()
	{
		return "UI_StatusOverlay_InProgress_IconHeal";
	}

	// Token: 0x06001682 RID: 5762 RVA: 0x0004FF00 File Offset: 0x0004E100
	public override InteractiveItem.ContractState PumpContract(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		// The healing flash is started only once per contract. The flag is reset on start, cancel
		// and failed finish.
		if (!this.m_flashIsStarted)
		{
			this.m_characterSelf.GetHealthState().GetDamageFlash().StartHealingFlash();
			this.m_flashIsStarted = true;
		}
		ic.m_forCharacter.GetAnimation().SetIsHealing();
		ic.m_forCharacter.GetMovementController().SetAnchoringFactorForFrame(0.8f);
		// This has to be called every frame the revive continues.
		this.m_characterSelf.GetHealthState().SetIsRevivingThisFrame();
		float healRate = 1f;
		// A defibrillator doubles the rate. The revive takes 5 s by hand and 2.5 s with one.
		if (ic.m_forCharacter.GetDefibrillator().HasDefibrilator())
		{
			healRate = 2f;
			ic.m_forCharacter.GetAnimation().SetIsHoldingHolsterItem();
			ic.m_forCharacter.GetAnimation().EnableHolsterParticleSystem();
		}
		this.m_healTime += Time.deltaTime * healRate;
		this.m_healOverlay.SetEnabled(true);
		this.m_healOverlay.SetProgress(Mathf.Clamp01(this.m_healTime / 5f));
		if (this.m_healTime > 5f)
		{
			return InteractiveItem.ContractState.InteractionFinished;
		}
		return InteractiveItem.ContractState.InteractionStillRunning;
	}

	// Token: 0x0600167C RID: 5756 RVA: 0x0000B4FE File Offset: 0x000096FE
	public override float GetContractProgress()
	{
		return Mathf.Clamp01(this.m_healTime / 5f);
	}

	// Token: 0x06001677 RID: 5751 RVA: 0x0000B912 File Offset: 0x00009B12
	public override void StartContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		this.m_healTime = 0f;
		this.m_flashIsStarted = false;
	}

	// Token: 0x06001678 RID: 5752 RVA: 0x0004FFF8 File Offset: 0x0004E1F8
	public override bool IsContractStillValid(InteractiveItem.InteractionContract ic)
	{
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		// The contract ends if the kit is dropped or the target stops being incapacitated.
		return currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit && this.m_characterSelf.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated;
	}

	// Token: 0x06001679 RID: 5753 RVA: 0x00050048 File Offset: 0x0004E248
	public override void FinishContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		this.m_healOverlay.SetEnabled(false);
		CarryableItem currentCarriedItem = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();
		// The revive only succeeds, and a kit charge is only used, if the rescuer is still
		// carrying a medical kit. Otherwise the flash just stops.
		if (currentCarriedItem != null && currentCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
		{
			this.m_characterSelf.GetHealthState().GetDamageFlash().StopHealingFlash(true);
			this.m_characterSelf.GetHealthState().Revive(ic.m_forCharacter.GetDefibrillator().HasDefibrilator());
			currentCarriedItem.GetComponent<MedicalKit>().UseCharge();
			return;
		}
		this.m_characterSelf.GetHealthState().GetDamageFlash().StopHealingFlash(false);
		this.m_flashIsStarted = false;
	}

	// Token: 0x0600167A RID: 5754 RVA: 0x000500E8 File Offset: 0x0004E2E8
	public override void CancelContract(InteractiveItem.InteractionContract ic)
	{
		this.m_characterSelf.GetHealthState().GetDamageFlash().StopHealingFlash(false);
		this.m_flashIsStarted = false;
		this.m_healOverlay.SetEnabled(false);
		base.CancelContract(ic);
	}

	// Token: 0x04000FCF RID: 4047
	[SerializeField]
	private CharacterAvatar m_characterSelf;

	// Token: 0x04000FD0 RID: 4048
	[SerializeField]
	private GameObject m_healOverlayPrefab;

	// Token: 0x04000FD1 RID: 4049
	private ShipSystemOverlayWithProgress m_healOverlay;

	// Token: 0x04000FD2 RID: 4050
	private float m_healTime;

	// Token: 0x04000FD3 RID: 4051
	private bool m_flashIsStarted;

	// Token: 0x04000FD4 RID: 4052
	private InteractiveItem.InteractionOption m_interaction = new InteractiveItem.InteractionOption(false);
}
