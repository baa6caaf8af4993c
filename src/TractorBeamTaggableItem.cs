/*
 * Makes a tractor-beam grabbable object taggable as a navigation target while the ship is in
 * range. Completing the tag sets this as the navigation object, and each Tick clears a stale tag
 * before updating taggability.
 */
using UnityEngine;
using JalreFen;

public class TractorBeamTaggableItem : NavigationObject
{
	[SerializeField]
	private TaggableItem m_taggableItem;
	[SerializeField]
	private TractorBeamGrabbableObject m_tractorBeamItem;

	private void Awake()
	{
		m_taggableItem.OnTagComplete += OnNavigationTagged;
	}

	private void OnNavigationTagged()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem()
			.SetNavigationObject(this);
	}

	public override void Tick()
	{
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem()
			.GetCurrentlyTaggedNavigationOption() != this && m_taggableItem.IsTagComplete())
		{
			m_taggableItem.ClearTag();
		}
		bool inRange = IsInRange();
		// SetTaggable is called only when the range result changes.
		if (m_taggableItem.IsTaggable() != inRange)
		{
			m_taggableItem.SetTaggable(inRange);
		}
	}

	public override void StartNavigateUsing(ShipSystems shipSystems)
	{
		// The instruction interrupts current navigation and passes 28f with the grabbable item.
		shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionAlignForTractorBeam(shipSystems, this, 28f, m_tractorBeamItem), interrupt: true);
	}

	private bool IsInRange()
	{
		// The distance is straight-line between the ship and this object, and exactly 10000 units
		// still counts as in range.
		return (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position - base.transform.position).magnitude <= 10000f;
	}
}
