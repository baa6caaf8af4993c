/*
 * Navigation waypoint that becomes taggable only after a main item is tagged. Tagging it makes it
 * the player's navigation target, and navigating to it aligns the ship with its target.
 */
using UnityEngine;

public class MothershipTaggableWaypoint : NavigationObject
{
	[SerializeField] private TaggableItem m_taggableItem;
	[SerializeField] private TargetIdentifier m_targetIdentifier;
	[SerializeField] private TaggableItem m_mainTaggableItem;

	void Awake ()
	{
		m_taggableItem.OnTagComplete += OnNavigationTagged;
	}

	void OnNavigationTagged ()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetNavigationObject(this);
		// Also fires the crew speech for a tagged beacon.
		JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger (CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconTagged, null, null);
	}

	public override void Tick ()
	{
		base.Tick ();

		m_taggableItem.SetTaggable (m_mainTaggableItem.IsTagComplete ());

		// A finished tag is cleared once another navigation option is selected, so only the
		// current choice stays tagged.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption () != this)
		{
			if (m_taggableItem.IsTagComplete())
			{
				m_taggableItem.ClearTag ();
			}
		}
	}

	public override void StartNavigateUsing (ShipSystems shipSystems)
	{
		shipSystems.GetNavigationSystem ().AddInstruction (new NavigationInstructionAlignWithShip (shipSystems, this, transform, m_targetIdentifier), true);
	}
}
