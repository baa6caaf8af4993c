/*
 * Makes a fire piece interactable only for a character carrying a fire extinguisher; completing
 * the interaction queues an extinguish instruction for that character aimed at the fire piece.
 */
using UnityEngine;

public class FireInteractive : InteractiveItem {
    [SerializeField]
    private OnBoardFirePiece m_firePiece;

    /// <summary>
    /// One shared option object is returned to every eligible character.
    /// </summary>
    private InteractionOption m_interaction = new InteractionOption(true);

    public override InteractiveItem.InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        CarryableItem c = forCharacter.GetInMissionController().GetCurrentCarriedItem();
            
        if (c != null && c.GetItemCategory() == CarryableItem.CarryableItemCategory.FireExtinguisher)
        {
            return m_interaction;
        }

        // Null means no interaction is offered.
        return null;
    }

    /// <summary>
    /// Re-checks the carried item, so dropping or swapping the extinguisher invalidates the
    /// contract.
    /// </summary>
    public override bool IsContractStillValid(InteractiveItem.InteractionContract ic)
    {
        CarryableItem c = ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem();

        return c != null && c.GetItemCategory() == CarryableItem.CarryableItemCategory.FireExtinguisher;
    }

    public override void FinishContractInternal(InteractiveItem.InteractionContract ic, InteractionPosition ip)
    {
        ic.m_forCharacter.GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(ic.m_forCharacter, m_firePiece), false);
    }
}
