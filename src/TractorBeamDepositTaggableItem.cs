/*
 * Makes a tractor-beam deposit slot selectable as a navigation target. Awake subscribes to tag
 * completion and sets the tag label from the language catalogue, and completing a tag makes this
 * the ship's navigation object. Each Tick recomputes whether the slot can be tagged and clears a
 * tag the navigation system no longer points at. StartNavigateUsing, and
 * TryToMoveIntoAlignmentFromOrbit when its checks pass, queue an interrupting alignment
 * instruction for the deposit with 8f as its numeric argument.
 */
using UnityEngine;
using JalreFen;

public class TractorBeamDepositTaggableItem : NavigationObject
{
	[SerializeField]
	private TractorBeamDeposit m_tractorBeamDeposit;
	[SerializeField]
	private TaggableItem m_taggableItem;
	[SerializeField]
	[NamedText]
	private string m_depositSlotName;

	private void Awake()
	{
		m_taggableItem.OnTagComplete += OnNavigationTagged;
		m_taggableItem.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_depositSlotName).GetProcessed());
	}

	private void OnNavigationTagged()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem()
			.SetNavigationObject(this);
	}

	public override void Tick()
	{
		base.Tick();
		TractorBeamGrabbableObject blockingItem = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam()
			.GetBlockingItem();
		bool canDeposit = blockingItem != null && m_tractorBeamDeposit.IsAvailableForDeposit(blockingItem);
		bool isOccupied = m_tractorBeamDeposit.GetOccupiedBy() != null;
		// The slot is taggable when it is empty and accepts the beam's held item, or when it is
		// occupied and extractable; an empty slot with nothing held stays untaggable.
		m_taggableItem.SetTaggable((!isOccupied && canDeposit) || (isOccupied && m_tractorBeamDeposit.IsExtractable()));
		if (m_taggableItem.IsTagComplete() && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != this)
		{
			m_taggableItem.ClearTag();
		}
	}

	public void TryToMoveIntoAlignmentFromOrbit()
	{
		if (m_taggableItem.IsTagComplete())
		{
			TractorBeam tractorBeam = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam();
			// Alignment is queued only when the slot is empty, this object is being orbited and
			// the held item fits.
			if (m_tractorBeamDeposit.GetOccupiedBy() == null && IsBeingOrbited() && m_tractorBeamDeposit.IsAvailableForDeposit(tractorBeam.GetBlockingItem()))
			{
				ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
				shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionAlignForTractorBeamDepositable(shipSystems, this, 8f, m_tractorBeamDeposit), interrupt: true);
			}
		}
	}

	public override void StartNavigateUsing(ShipSystems shipSystems)
	{
		shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionAlignForTractorBeamDepositable(shipSystems, this, 8f, m_tractorBeamDeposit), interrupt: true);
	}
}
