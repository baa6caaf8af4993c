/*
 * A jump gate in an area that leads to one target area. Its state drives the enabled hierarchy and
 * four animator bools on every Tick, and the attached repairable object forces it into Broken and
 * back to Available. Each Tick also turns it to face its target on the map and clears a stale
 * navigation tag. While the comms station is occupied, Tick marks the gate as the safe, fast or
 * main next hop toward the mission target, using AreaManager's route tables. Tagging the gate
 * makes it the ship's navigation object.
 */
using UnityEngine;

public class HyperspaceWaypoint : NavigationObject
{
    public enum State
    {
        Disabled,
        Available,
        Charging,
        Charged,
        Broken
    }

    [SerializeField] private AreaData m_targetArea = null;
    [SerializeField] private TaggableItem m_taggableItem = null;
    [SerializeField] private GameObject m_enabledHierarchy = null;
    [SerializeField] private Transform m_directionAlignment = null;
    [SerializeField] private bool m_overrideAlignDirection = false;
    [SerializeField] private Transform m_shipLocatorEnterHyperspace = null;
    [SerializeField] private Transform m_shipLocatorExitHyperspace = null;
    [SerializeField] private ExternalRepairableObject m_repairable = null;
    [SerializeField] private MissionObjectLocator m_objectLocator = null;

    [SerializeField] private Animator[] m_animators = null;

    /// <summary>
    /// Created in Awake and advanced on every Tick.
    /// </summary>
    private HyperspaceWaypointQueue m_queue = null;

    private AnimatorBoolSetter m_isDisabled = new AnimatorBoolSetter("IsDisabled", false);
    private AnimatorBoolSetter m_isCharging = new AnimatorBoolSetter("IsCharging", false);
    private AnimatorBoolSetter m_isCharged = new AnimatorBoolSetter("IsCharged", false);
    private AnimatorBoolSetter m_isBroken = new AnimatorBoolSetter("IsBroken", false);

    private bool m_autoClose = false;
    private float m_autoCloseCountdown = 0.0f;

    /// <summary>
    /// Set once orientation has been computed, so the two getters skip recomputing it; Tick ignores
    /// it and recomputes every frame.
    /// </summary>
    private bool m_hasInitialised = false;

    /// <summary>
    /// Mission target the toggle display was last worked out for; the route lookup reruns only when
    /// ObjectiveManager's target differs, and null forces a rerun next time.
    /// </summary>
    private AreaData m_currentMissionTargetArea = null;

    private State m_currentState;
    private bool m_enabled = true;

    public AreaData GetHomeArea()
    {
        return m_objectLocator.GetCurrentAreaData();
    }
    
    /// <summary>
    /// Ignored while Broken, so only Tick's repair check can leave that state.
    /// </summary>
    public void SetState(State s)
    {
        if (m_currentState == State.Broken) return;

        m_currentState = s;
        m_enabledHierarchy.SetActive(m_currentState != State.Disabled);
    }

    public TaggableItem GetTaggableItem() { return m_taggableItem; }

    public HyperspaceWaypointQueue GetQueue() { return m_queue; }

    public Transform GetShipLocatorEnterHyperspace() { return m_shipLocatorEnterHyperspace; }
    public Transform GetShipLocatorExitHyperspace() { return m_shipLocatorExitHyperspace; }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, 250f);
    }

    /// <summary>
    /// With setText false the label keeps whatever text it had.
    /// </summary>
    public void SetTargetArea(AreaData area, bool setText = true) 
    {
        m_targetArea = area;

        if (m_targetArea != null && setText)
        {
            m_taggableItem.SetText(m_targetArea.GetFullNameFormattedTwoLine());
        }
    }

    public void SetOverrideEnabled(bool enabled) { m_enabled = enabled; }


    /// <summary>
    /// Orientation is settled before the exit locator's world position is read. The look direction
    /// runs from the home area to the target on the map, with map y becoming world z; a home at
    /// (0,0) and a target at (0,5) give (0,0,5), facing world +Z.
    /// </summary>
    public Vector3 GetIncomingSpawnPosition()
    {
        if (!m_hasInitialised && !m_overrideAlignDirection)
        {
            // We need to determine our orientation at this point
            Vector3 lookDir = m_targetArea.GetMapPosition() - m_objectLocator.GetCurrentAreaData().GetMapPosition();
            lookDir.z = lookDir.y;
            lookDir.y = 0.0f;

            m_directionAlignment.rotation = Quaternion.LookRotation(lookDir);
            m_hasInitialised = true;
        }

        return GetShipLocatorExitHyperspace().transform.position;
    }

    /// <summary>
    /// Same one-time orientation as GetIncomingSpawnPosition; with m_overrideAlignDirection set,
    /// the alignment transform keeps its authored rotation.
    /// </summary>
    public Vector3 GetForwardDirection()
    {
        if (!m_hasInitialised && !m_overrideAlignDirection)
        {
            // We need to determine our orientation at this point
            Vector3 lookDir = m_targetArea.GetMapPosition() - m_objectLocator.GetCurrentAreaData().GetMapPosition();
            lookDir.z = lookDir.y;
            lookDir.y = 0.0f;

            m_directionAlignment.rotation = Quaternion.LookRotation(lookDir);
            m_hasInitialised = true;
        }

        return m_directionAlignment.forward;
    }
    
    #region UnityBehaviours

    /// <summary>
    /// The queue must exist before Tick runs, since Tick calls UpdateQueue on it every frame.
    /// </summary>
    private void Awake()
    {
        m_queue = new HyperspaceWaypointQueue(this);
        m_taggableItem.OnTagComplete += OnNavigationTagged;

        if (m_targetArea != null)
        {
            m_taggableItem.SetText(m_targetArea.GetFullNameFormattedTwoLine());
        }

        // Skipped when m_targetArea is null; a target set later through SetTargetArea is not checked here.
        if (m_targetArea != null && m_targetArea.IsHiddenArea()) { gameObject.SetActive(false); }
    }

    /// <summary>
    /// Runs when the tag completes: points the ship's navigation system at this waypoint and fires
    /// the crew line for a tagged beacon.
    /// </summary>
    private void OnNavigationTagged()
    {
        ShipSystems shipSystems = ContextControl.Instance.GetShipSpawner().GetShipSystems();
        shipSystems.GetNavigationSystem().SetNavigationObject(this);

        CrewMiscSpeechTriggers.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconTagged, null, null);
    }

    public override void Tick()
    {
        base.Tick();
        m_queue.UpdateQueue();

        // Repair state overrides everything else. While the repairable object is not fully
        // repaired, the gate stays Broken with its enabled hierarchy hidden. Once it is repaired,
        // the gate returns to Available rather than to its earlier state.
        if (!m_repairable.IsFullyRepaired() && m_currentState != State.Broken)
        {
            m_currentState = State.Broken;
            m_enabledHierarchy.SetActive(false);
        }
        else if (m_repairable.IsFullyRepaired() && m_currentState == State.Broken)
        {
            m_currentState = State.Available;
            m_enabledHierarchy.SetActive(true);
        }

        // Countdown started by InstantOpen; when it runs out the gate goes back to Available,
        // unless it is Broken, in which case SetState does nothing.
        if (m_autoClose)
        {
            m_autoCloseCountdown -= Time.deltaTime;
            if (m_autoCloseCountdown < 0.0f)
            {
                m_autoClose = false;
                SetState(State.Available);
            }
        }

        m_isDisabled.SetValue(m_currentState == State.Disabled);
        // Charging stays true while Charged, so Charged shows as Charging plus Charged.
        m_isCharging.SetValue(m_currentState == State.Charging || m_currentState == State.Charged);
        m_isCharged.SetValue(m_currentState == State.Charged);
        m_isBroken.SetValue(m_currentState == State.Broken);

        m_isDisabled.Update(m_animators);
        m_isCharging.Update(m_animators);
        m_isCharged.Update(m_animators);
        m_isBroken.Update(m_animators);

        ShipSystems shipSystems = ContextControl.Instance.GetShipSpawner().GetShipSystems();
        ShipNavigationSystem navSystem = shipSystems.GetNavigationSystem();
        PlayerShipMotionControl motionController = shipSystems.GetMotionController();
        CommsStation comms = shipSystems.GetShipStations().GetCommsStation();

        // Recomputed every frame, so a change of target or home area is picked up without
        // re-initialising.
        if (!m_overrideAlignDirection)
        {
            // We need to determine our orientation at this point
            Vector3 lookDir = m_targetArea.GetMapPosition() - m_objectLocator.GetCurrentAreaData().GetMapPosition();
            lookDir.z = lookDir.y;
            lookDir.y = 0.0f;

            m_directionAlignment.rotation = Quaternion.LookRotation(lookDir);
            m_hasInitialised = true;
        }

        // A completed tag is cleared unless this waypoint is the navigation system's tagged
        // option, or is the charged waypoint while hyperspace is in a state other than Off.
        if (navSystem.GetCurrentlyTaggedNavigationOption() != this)
        {
            if (motionController.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off ||
                motionController.GetChargedHyperspaceWaypoint() != this)
            {
                if (m_taggableItem.IsTagComplete())
                {
                    m_taggableItem.ClearTag();
                }
            }
        }

        // Route hints appear only while the gate is not Disabled and someone occupies the comms
        // station; otherwise the hint is hidden and the cached target is reset.
        if (m_currentState != State.Disabled && comms.GetOccupiedBy() != null)
        {
            AreaData currentMissionTarget = ObjectiveManager.Instance.GetTargetArea();
            if (m_currentMissionTargetArea != currentMissionTarget)
            {
                AreaData currentArea = AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
                m_currentMissionTargetArea = currentMissionTarget;
                
                int safeLength;
                AreaData safestNext = AreaManager.Instance.GetSafestRoute(currentArea, currentMissionTarget, out safeLength);
                
                int fastLength;
                AreaData fastestNext = AreaManager.Instance.GetFastestRoute(currentArea, currentMissionTarget, out fastLength);

                // If this is the direction we're supposed to be going, we need to show that
                if (safestNext == m_targetArea || fastestNext == m_targetArea)
                {
                    if (safestNext == fastestNext)
                    {
                        // If we can return to base afterwards, mark as main branch
                        if (ObjectiveManager.Instance.HasReturnToBaseObjective())
                            m_taggableItem.SetToggleDisplayIndex(3);
                        else 
                            m_taggableItem.SetToggleDisplayIndex(2);
                    }
                    else if (safestNext == m_targetArea)
                    {
                        // Mark as safe option
                        m_taggableItem.SetToggleDisplayIndex(1);
                    }
                    else
                    {
                        // Mark as fast option
                        m_taggableItem.SetToggleDisplayIndex(0);
                    }
                }
                else
                {
                    m_taggableItem.SetToggleDisplayIndex(-1);
                }
            }
        }
        else
        {
            m_currentMissionTargetArea = null;
            m_taggableItem.SetToggleDisplayIndex(-1);
        }
    }

    #endregion

    #region NavigationBehaviours

    public override void StartNavigateUsing(ShipSystems shipSystems)
    {
        shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionOrbit(shipSystems, this, 200f, 300f), true);
    }

    public AreaData GetTargetArea() { return m_targetArea; }

    #endregion

    public ExternalRepairableObject GetRepairableObject() { return m_repairable; }

    /// <summary>
    /// Skips the charge-up by forcing the charged animator bool and the instant-open trigger, sets
    /// Charged, and arms a 5-second auto-close that Tick counts down.
    /// </summary>
    public void InstantOpen()
    {
        m_isCharged.SetValue(true);
        m_isCharged.Update(m_animators);

        foreach (var animator in m_animators)
        {
            animator.SetTrigger("OpenChargedInstant");
        }

        SetState(State.Charged);
        m_autoClose = true;
        m_autoCloseCountdown = 5.0f;
    }
}
