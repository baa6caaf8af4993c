/*
 * Makes a taggable item a navigation target that flies the ship into a booked alignment slot.
 * Completing the tag makes this object the ship's navigation object, and StartNavigateUsing queues
 * the slot instruction.
 */
using System;
using JalreFen;
using UnityEngine;

public class NavigateToAlignmentTaggableItem : NavigationObject {
    [SerializeField]
    private TaggableItem m_taggableItem;

    [SerializeField]
    [NamedText]
    private string m_namedTextKey;

    [SerializeField]
    private ShipAlignmentSlotBooking m_slotBooking;

    private void Awake() {
        m_taggableItem.OnTagComplete += new Action(OnTagged);
        // The label is set only when a named text key is assigned.
        if (m_namedTextKey != null) {
            m_taggableItem.SetText(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_namedTextKey).GetProcessed());
        }
    }

    private void OnTagged() {
        Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetNavigationObject(this);
    }

    public override void StartNavigateUsing(ShipSystems shipSystems) {
        shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionOccupySlotBookedAlignment(shipSystems, this, m_slotBooking), true);
    }

    public override void Tick() {
        base.Tick();
        // Once another option becomes the tagged navigation choice, this item's completed tag is
        // dropped so that only one option shows as tagged.
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != this && m_taggableItem.IsTagComplete()) {
            m_taggableItem.ClearTag();
        }
    }
}
