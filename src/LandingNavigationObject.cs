/*
 * A navigation target that, once its taggable item is tagged, becomes the ship's navigation object
 * and leads to a landing at its related station. Each Tick recomputes whether it can be tagged,
 * clears stale tags, and triggers or untriggers ending music. StartNavigateUsing cancels any
 * hyperspace charge and gives the ship a landing instruction built from the landing positions,
 * allowed alignments and orbit size.
 */
using System.Runtime.CompilerServices;
using JalreFen;
using UnityEngine;

public class LandingNavigationObject : NavigationObject
{
	[SerializeField]
	private TaggableItem m_taggableItem;

	[SerializeField]
	private LandableStation m_relatedStation;

	[SerializeField]
	private bool m_triggerEndingMusic;

	[SerializeField]
	private MusicSelectionRuleTriggerName m_landingEndMission;

	/// <summary>
	/// Set when this object is tagged and cleared once the navigation system reports it as the
	/// current option; while it is clear, Tick removes a tag that no longer applies.
	/// </summary>
	private bool m_didQueue;

	private bool m_audioTriggered;

	private void Awake()
	{
		m_taggableItem.OnTagComplete += OnNavigationTagged;
	}

	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
		m_taggableItem.SetTaggable(false);
	}

	private void OnNavigationTagged()
	{
		Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetNavigationObject(this);
		Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconTagged, null, null);
		m_didQueue = true;
	}

    public override void Tick()
    {
        base.Tick();
        // Taggable when the tag is already complete, or when the ship is in normal flight with no
        // active enemies and the station is landable or is the mission end with no outward
        // objectives left. Example: mission end, objectives done, normal flight and one enemy give
        // false unless already tagged.
        m_taggableItem.SetTaggable((!Singleton<ObjectiveManager>.Instance.DoAnyOutwardsMissionObjectivesRemain() && this.m_relatedStation.IsMissionEnd() || this.m_relatedStation.IsCurrentlyLandable()) && (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight && Singleton<TargetManager>.Instance.GetNumActiveEnemies() == 0) || this.m_taggableItem.IsTagComplete());
        if (this.m_taggableItem.IsTagComplete())
        {
            if (!this.m_didQueue)
            {
                ShipNavigationSystem navigationSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem();
                // The tag is cleared when another option is now selected or the ship is already
                // landed at this station.
                if (navigationSystem.GetCurrentlyTaggedNavigationOption() != this || navigationSystem.GetLandedAt() == this.m_relatedStation)
                {
                    this.m_taggableItem.ClearTag();
                }
            }
            else if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() == this)
            {
                this.m_didQueue = false;
            }
            // The music triggers at most once per tag; when the tag is gone, the else branch
            // untriggers it so a later tag can trigger it again.
            if (!this.m_audioTriggered && this.m_triggerEndingMusic && Singleton<ObjectiveManager>.Instance.HasReturnToBaseObjective())
            {
                Singleton<MusicSelectionRules>.Instance.Trigger(this.m_landingEndMission);
                WingroveAudio.WingroveRoot.Instance.PostEvent("CUT_STINGS_SHORT");
                this.m_audioTriggered = true;
                return;
            }
        }
        else if (this.m_audioTriggered)
        {
            Singleton<MusicSelectionRules>.Instance.Untrigger(this.m_landingEndMission);
            this.m_audioTriggered = false;
        }
    }

    public override void StartNavigateUsing(ShipSystems shipSystems)
	{
		if (shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging)
		{
			shipSystems.GetMotionController().CancelHyperspaceCharge();
		}
		shipSystems.GetMotionController().AddInstruction(new PlayerShipMotionInstructionDoLanding(shipSystems, this.m_landingPositions, this.m_alignmnentsAllowed, this, this.m_relatedStation, this.m_orbitSize, this.m_landingEndMission), true);
	}

	[SerializeField]
	private float m_orbitSize = 320f;

	[SerializeField]
	private Transform[] m_landingPositions;

	/// <summary>
	/// By default two alignments are allowed: forward and its reverse.
	/// </summary>
	[SerializeField]
	private Vector3[] m_alignmnentsAllowed = new Vector3[]
	{
		Vector3.forward,
		-Vector3.forward
	};
}
