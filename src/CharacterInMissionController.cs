/*
 * Drives one crew member's behaviour during a mission by turning orders, health events and station
 * use into instructions queued on the InstructionRunner. The health events subscribed in Start run
 * the same leave-station and drop-item steps that orders use, then queue a dead or incapacitated
 * instruction. Station state is shared between m_currentStation, m_isLeavingStation and
 * m_returnToStation. Entering sets the current station, and leaving clears it and may remember it.
 * Revive, through TryReturnToStation, turns the remembered station back into an interaction order.
 * Update runs each frame to match tractor-beam grabbability, spacesuit graphics and held-item
 * animations to the movement mode and the carried item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CharacterInMissionController : MonoBehaviour
{
    [SerializeField]
    private CharacterAvatar m_avatar;

    [SerializeField]
    private InstructionRunner m_instructions;

    [SerializeField]
    private CharacterHealthState m_healthState;

    [SerializeField]
    private TractorBeamGrabbableObject m_tractorBeamGrabbable;

    [SerializeField]
    private GameObject m_characterShadow;

    /// <summary>
    /// Distance in world units from the ship systems' transform beyond which a loose character
    /// becomes grabbable; with 25, a character 30 units out can be grabbed and one 20 units out
    /// cannot.
    /// </summary>
    [SerializeField]
    private float m_grabbableDistance = 25f;

    private Station m_currentStation;
    /// <summary>
    /// Station to go back to after a revive; set only by LeaveStation with doReturnTo, and cleared
    /// when any interaction order is given or when the station no longer offers an interaction.
    /// </summary>
    private Station m_returnToStation;
    private CarryableItem m_currentlyCarriedItem;
    private bool m_shouldEvacuate;
    /// <summary>
    /// Progress value, icon and flag are written together by SetCurrentActionProgress and only read
    /// back by the getters; this class never changes them itself.
    /// </summary>
    private float m_currentProgress;
    private string m_currentProgressIcon;
    private bool m_isActionInProgress;

    private bool m_isLockedToStation;

    private bool m_markedAsSpeaking;
    /// <summary>
    /// Set by EnterStation when any enemy-team target stood within 7.5 units at the moment of
    /// entering; reset on every entry.
    /// </summary>
    private bool m_enteredWhilePhasmidsNearby;
    /// <summary>
    /// True from the start of an animated LeaveStation until its exit animation completes; blocks a
    /// second LeaveStation in the meantime.
    /// </summary>
    private bool m_isLeavingStation;

    private void Start()
    {
        // Subscriptions are made in Start and are not removed in this class; they route the three
        // health events to the handlers below.
        m_healthState.OnIncapacitated += DoIncapacitated;
        m_healthState.OnDead += DoDead;
        m_healthState.OnRevive += DoRevive;
    }

    private void DoIncapacitated(DamageInformation di)
    {
        if (m_currentStation != null)
        {
            // Leaving with doReturnTo true records the station so DoRevive can send the crew
            // member back; the leave is animated, not immediate.
            LeaveStation(m_currentStation, false, true);
        }

        DropItem();

        CharacterInstructionIncapacitated cii = new CharacterInstructionIncapacitated(m_avatar);
        m_instructions.QueueAction(cii);

        JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeechYelp(StaticSpeechSets.CrewmanIncapacitatedSelf, m_avatar);
    }

    public bool GetShouldEvacuate()
    {
        return m_shouldEvacuate;
    }

    public void SetShouldEvacuate(bool evacuate)
    {
        m_shouldEvacuate = evacuate;
    }

    public void PickUpItem(CarryableItem item)
    {
        // Dropping first keeps at most one carried item; picking up while already holding
        // something drops the old item at the avatar.
        DropItem();
        m_currentlyCarriedItem = item;
    }

    public void DropItem()
    {
        if (m_currentlyCarriedItem != null)
        {
            m_currentlyCarriedItem.Drop(m_avatar);
            m_currentlyCarriedItem = null;
        }
    }

    private void DoDead(DamageInformation di)
    {
        if (m_currentStation != null)
        {
            // Unlike incapacitation, death leaves without recording a return station, so there is
            // nothing for a revive to return to.
            LeaveStation(m_currentStation, false, false);
        }

        DropItem();

        CharacterInstructionDead cii = new CharacterInstructionDead(m_avatar);
        m_instructions.QueueAction(cii);
    }

    private void DoRevive()
    {
        // Cancels the queued instructions, then goes back to the station remembered at
        // incapacitation, if one is still recorded.
        m_instructions.CancelAll();
        TryReturnToStation();
    }

    public void GiveWalkOrder(Vector3 targetPosition, NavMeshArea targetNavMeshArea)
    {
        // An order given at a station that refuses leaving is ignored without feedback; otherwise
        // the walk target is projected onto the ship's nav mesh before queuing.
        if (m_currentStation == null || m_currentStation.CanLeaveStation())
        {
            if (m_currentStation != null)
            {
                LeaveStation(m_currentStation, false, false);
            }

            CharacterInstructionWalkToLocation cptl = new CharacterInstructionWalkToLocation(m_avatar, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(targetPosition), targetNavMeshArea);
            m_instructions.QueueAction(cptl);
        }
    }

    public CarryableItem GetCurrentCarriedItem()
    {
        return m_currentlyCarriedItem;
    }

    public void GiveInteractionOrder(InteractiveItem.InteractionContract contract)
    {
        // Clearing first means a return order issued from TryReturnToStation is used only once; a
        // later leave must record the station again.
        m_returnToStation = null;

        if (m_currentStation != null)
        {
            LeaveStation(m_currentStation, false, false);
        }

        CharacterInstructionInteractWithItem cii = new CharacterInstructionInteractWithItem(m_avatar, contract);
        m_instructions.QueueAction(cii);
    }

    public void SetCurrentActionProgress(float progress, bool inProgress, string icon)
    {
        m_currentProgressIcon = icon;
        m_isActionInProgress = inProgress;
        m_currentProgress = progress;
    }

    public bool IsActionInProgress()
    {
        return m_isActionInProgress;
    }

    public string GetProgressActionIcon()
    {
        return m_currentProgressIcon;
    }

    public float GetCurrentActionProgress()
    {
        return m_currentProgress;
    }

    public void SetLockedToStation(bool locked)
    {
        m_isLockedToStation = locked;
    }

    public bool IsLockedToStation()
    {
        return m_isLockedToStation;
    }

    public bool EnteredWhilePhasmidsNearby()
    {
        return m_enteredWhilePhasmidsNearby;
    }

    public void EnterStation(Station s, bool immediate, InteractionPosition ip)
    {
        // The shadow is hidden while stationed and shown again in LeaveStation.
        m_characterShadow.SetActive(false);

        m_enteredWhilePhasmidsNearby = false;
        List<OnBoardTarget> targets = JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam);

        foreach(OnBoardTarget target in targets)
        {
            // The |= keeps the flag true once any enemy-team target is within 7.5 units; targets
            // at 9 and 6 units give true, targets at 8 and 10 give false.
            m_enteredWhilePhasmidsNearby |= Vector3.Distance(transform.position, target.transform.position) < 7.5f;
        }

        DropItem();

        // Immediate entry seats the avatar at once: the current station, entry trigger, movement
        // lock and scale all take effect in this frame.
        if (immediate)
        {
            m_currentStation = s;
            s.SetImmediateInStation(m_avatar);
            m_avatar.GetAnimation().DoTrigger(s.GetEnterStationTrigger());

            Transform stationCrewTransformOverride = s.GetStationCrewParentOverrideTransform();

            // A station-provided override transform is used as both movement-lock arguments;
            // otherwise the station's own transform is used with null as the second argument.
            if (stationCrewTransformOverride != null)
            {
                m_avatar.GetMovementController().LockMovement(stationCrewTransformOverride, stationCrewTransformOverride);
            }
            else
            {
                m_avatar.GetMovementController().LockMovement(s.transform, null);
            }

            m_avatar.transform.localScale = Vector3.one * s.GetCrewMemberRootScale();
        }
        else
        {
            // The animated entry runs the same locking and scaling steps plus SetFullyInStation in
            // its completion callback, which fires when the entry-trigger state exits.
            CharacterInstructionAnimationNonInterruptable ciani = new CharacterInstructionAnimationNonInterruptable(m_avatar, () =>
            {
                Transform stationCrewTransformOverride = s.GetStationCrewParentOverrideTransform();

                if (stationCrewTransformOverride != null)
                {
                    m_avatar.GetMovementController().LockMovement(stationCrewTransformOverride, stationCrewTransformOverride);
                }
                else
                {
                    m_avatar.GetMovementController().LockMovement(s.transform, null);
                }

                m_avatar.transform.localScale = Vector3.one * s.GetCrewMemberRootScale();
                s.SetFullyInStation(m_avatar);
            }, 
            (CharacterAvatar x) =>
            {
                // Per-frame update: mirrors the animation when the interaction position asks for
                // it and keeps the at-station animation flag set.
                if (ip.GetMirrorAnimations())
                {
                    x.GetAnimation().SetFlipped();
                }

                x.GetAnimation().SetAtStation();
            }, 
            null, 
            (CharacterAvatar x) =>
            {
                // On begin, movement is locked with null arguments and the entry trigger fires;
                // the instruction then lerps to the interaction start position over 0.25 seconds
                // and scales toward the station's crew root scale.
                x.GetMovementController().LockMovement(null, null);
                x.GetAnimation().DoTrigger(s.GetEnterStationTrigger());
            }, s.GetEnterStationTrigger(), s.GetInteractionStartPosition(m_avatar.transform.position).transform, 0.25f, false, s.GetCrewMemberRootScale());
            // Set before the animation runs, so GetCurrentStation reports the station right away,
            // while GetCurrentStationFullySeated stays null until the completion callback.
            m_currentStation = s;
            m_instructions.QueueAction(ciani);
        }
    }

    public AreaData GetCurrentArea()
    {
        // Chooses the area source by movement mode: the escape pod's area while in one, the area
        // stored on the grabbable while loose outside (refreshed in Update), and otherwise the
        // area manager's current area.
        CharacterMovementController.MovementMode mode = m_avatar.GetMovementController().GetCurrentMovementMode();

        if (mode == CharacterMovementController.MovementMode.EscapePod)
        {
            return ((EscapePodStation)m_currentStation).GetCurrentArea();
        }
        else if (mode == CharacterMovementController.MovementMode.ExternalLoose)
        {
            return m_tractorBeamGrabbable.GetCurrentArea();
        }
        else
        {
            return JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
        }
    }

    private void Update()
    {
        // While floating loose outside, every frame cancels all instructions so no queued order
        // runs, and the character is grabbable only beyond m_grabbableDistance from the ship
        // systems.
        if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLoose)
        {
            m_instructions.CancelAll();

            m_tractorBeamGrabbable.SetGrabbable(Vector3.Distance(m_avatar.transform.position, JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position) > m_grabbableDistance, false);
            m_tractorBeamGrabbable.SetCurrentAreaData(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
        }
        else
        {
            m_tractorBeamGrabbable.SetGrabbable(false, false);
        }

        // Spacesuit graphics follow the carried item each frame, so dropping or swapping the suit
        // removes them on the next Update.
        bool isWearingSpacesuit = false;

        if (m_currentlyCarriedItem != null && 
            m_currentlyCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.SpaceSuit)
        {
            isWearingSpacesuit = true;
        }

        m_avatar.GetCharacterGraphics().SetSpacesuit(isWearingSpacesuit);

        // Holding animations are set every frame for rifles and extinguishers; other categories
        // set neither.
        if (m_currentlyCarriedItem != null)
        {
            if (m_currentlyCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.ProjectileWeapon)
            {
                m_avatar.GetAnimation().SetIsHoldingRifle();
            }
            else if (m_currentlyCarriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.FireExtinguisher)
            {
                m_avatar.GetAnimation().SetIsHoldingExtinguisher();
            }
        }
    }

    /// <summary>
    /// Returns true when an interaction order was issued; a station that no longer offers an
    /// interaction for this avatar is forgotten and false is returned.
    /// </summary>
    public bool TryReturnToStation()
    {
        if (m_returnToStation != null)
        {
            InteractiveItem.InteractionOption io = m_returnToStation.GetInteraction(m_avatar);
            if (io != null)
            {
                GiveInteractionOrder(m_returnToStation.CreateContract(m_avatar, io));
                return true;
            }
            else
            {
                m_returnToStation = null;
            }
        }
        return false;
    }

    private EscapePodStation GetFreeEscapePod()
    {
        // Linear search for the nearest escape pod in Normal state that offers this avatar an
        // interaction, or null if none qualifies; the closest == null check admits the first
        // candidate regardless of the zero starting distance.
        float dist = 0f;
        EscapePodStation closest = null;

        foreach (EscapePodStation eps in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations())
        {
            if (eps.GetState() == EscapePodStation.State.Normal &&
                eps.GetInteraction(m_avatar) != null)
            {
                float distToThis = Vector3.Distance(m_avatar.transform.position, eps.transform.position);
                if (closest == null || distToThis < dist)
                {
                    closest = eps;
                    dist = distToThis;
                }
            }
        }

        return closest;
    }

    public Station GetCurrentStation()
    {
        return m_currentStation;
    }

    public Station GetCurrentStationFullySeated()
    {
        Station s = GetCurrentStation();
        // Returns null while the entry is still animating or whenever the station does not report
        // the avatar fully in it.
        if (s != null && s.IsFullyInStation(m_avatar))
        {
            return s;
        }
        return null;
    }

    public void TraverseAirlock(ShipTraversableAirlock sta, CharacterInstructionBase subActionOf)
    {
        // Without a parent instruction, the airlock traversal is queued as a top-level action;
        // with one, it becomes a sub-action of that instruction.
        if (subActionOf == null)
        {
            m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionTraverseAirlock(m_avatar, sta));
        }
        else
        {
            m_avatar.GetInstructionRunner().QueueSubAction(new CharacterInstructionTraverseAirlock(m_avatar, sta), subActionOf);

        }
    }

    public bool IsMarkedAsSpeaking()
    {
        return m_markedAsSpeaking;
    }

    public void MarkAsSpeaking(bool speaking)
    {
        if (speaking != m_markedAsSpeaking)
        {
            m_markedAsSpeaking = speaking;
        }            
    }

    public bool IsLeavingStation()
    {
        return m_isLeavingStation;
    }

    public void LeaveStation(Station s, bool immediate = false, bool doReturnTo = false)
    {
        // Ignored when the station refuses leaving or a leave is already animating, so repeated
        // calls during the exit do not queue duplicate instructions.
        if (s.CanLeaveStation() && !m_isLeavingStation)
        {
            if (doReturnTo) //Remember the station we are leaving so we can return to it later
            {
                // Read before m_currentStation is cleared below; it records the controller's
                // current station, not the s argument.
                m_returnToStation = m_currentStation;
            }

            m_characterShadow.SetActive(true);

            // Immediate leaving restores default movement, unit scale and the station's state in
            // one call.
            if (immediate)
            {
                m_currentStation = null;
                m_avatar.GetMovementController().UnlockMovementToDefault();
                m_avatar.transform.localScale = Vector3.one;
                s.FinishLeavingStation(m_avatar);
            }
            else
            {
                // Animated leaving queues two instructions: one waits for the station to be ready
                // and then starts leaving, and the other plays the exit animation.
                // m_currentStation is cleared now, while m_isLeavingStation stays true until the
                // animation completes.
                m_isLeavingStation = true;
                m_currentStation = null;
                // The exit spot is picked at random once and reused by both callbacks.
                InteractionPosition node = s.GetInteractionStartPositionRandom();

                CharacterInstructionWaitForStationReady cwfsr = new CharacterInstructionWaitForStationReady(m_avatar, s, () =>
                {
                    s.StartLeavingStation(m_avatar);
                });

                m_instructions.QueueAction(cwfsr);

                CharacterInstructionAnimationNonInterruptable ciani = new CharacterInstructionAnimationNonInterruptable(m_avatar, () =>
                {
                    // On completion the avatar is warped to the exit node's nav mesh point,
                    // unlocked and scaled back to 1 before the station finishes the leave.
                    m_avatar.GetMovementController().WarpToPosition(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(node.transform.position), node.transform, true);
                    m_avatar.GetMovementController().UnlockMovementToDefault();
                    m_avatar.transform.localScale = Vector3.one;
                    m_isLeavingStation = false;
                    s.FinishLeavingStation(m_avatar);
                }, 
                (CharacterAvatar x) =>
                {
                    if (node.GetMirrorAnimations())
                    {
                        x.GetAnimation().SetFlipped();
                    }
                }, null, (CharacterAvatar x) =>
                {
                    x.GetAnimation().DoTrigger(s.GetExitStationTrigger());
                    s.StartLeavingAnimation(x);
                }, s.GetExitStationTrigger());
                m_instructions.QueueAction(ciani);
            }
        }
    }
}
