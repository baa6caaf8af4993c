using UnityEngine;

/// <summary>
/// Offered only while this character is on fire and the interacting character is carrying a fire
/// extinguisher.
/// </summary>
public class CharacterInteractiveExtinguish : InteractiveItem
{
	// Token: 0x06001683 RID: 5763 RVA: 0x0000BA79 File Offset: 0x00009C79
	public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		if (this.m_characterSelf.GetFireController().IsOnFire() && forCharacter.GetInMissionController().GetCurrentCarriedItem() != null && forCharacter.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == CarryableItem.CarryableItemCategory.FireExtinguisher)
		{
			return this.m_interaction;
		}
		return null;
	}

	// Token: 0x06001684 RID: 5764 RVA: 0x0000BBB0 File Offset: 0x00009DB0
	public override void StartContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
	{
		// Queues the extinguish instruction on the rescuer, aimed at this character's fire
		// controller.
		ic.m_forCharacter.GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(ic.m_forCharacter, this.m_characterSelf.GetFireController()), true);
	}

	// Token: 0x04000FCD RID: 4045
	[SerializeField]
	private CharacterAvatar m_characterSelf;

	// Token: 0x04000FCE RID: 4046
	private InteractiveItem.InteractionOption m_interaction = new InteractiveItem.InteractionOption(true);
}
