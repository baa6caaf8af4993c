/*
 * Base component for items that crew characters interact with through contracts. Awake hooks the
 * optional UI selectable so that a click flashes a path preview and raises OnClick, and so that
 * hovering shows path previews. Both previews run from the selected crew character's nearest start
 * position, converted into the ship systems transform's local space. CreateContract adds a
 * contract to the item's active list, and FinishContract and CancelContract remove it. Whether a
 * contract is still in that list is all HasContractBeenCancelled checks. SetInteractive and
 * SetNotInteractive toggle the selectable, the optional collider and the 3D icon animator, and
 * OnEnable and OnDisable register the item with ContextControl.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class InteractiveItem : MonoBehaviour
{
    /// <summary>
    /// Optional selectable that supplies click and hover events; Awake caches whether it is present
    /// in m_hasSelectableItem.
    /// </summary>
    [SerializeField]
    InteractiveItemUISelectable m_selectableItem;

    /// <summary>
    /// When false, the item keeps one contract: a new contract cancels the current one, and hover
    /// previews the other holder's path.
    /// </summary>
    [SerializeField]
    bool m_multiContractAllowed;

    /// <summary>
    /// Candidate places to start an interaction; every lookup below returns null when this array is
    /// empty.
    /// </summary>
    [SerializeField]
    InteractionPosition[] m_interactionStartPositions;

    /// <summary>
    /// Nav mesh area passed to path previews and copied into each contract; Awake fills it from the
    /// ship systems default when unset.
    /// </summary>
    [SerializeField]
    NavMeshArea m_containerAreaOverride;

    /// <summary>
    /// Animator driven through the "IsShowing" bool and the "OnSelect" trigger.
    /// </summary>
    [SerializeField]
    Animator m_interactionIcon3d;

    /// <summary>
    /// Enabled or disabled by SetInteractive, but only when m_useCollider is set.
    /// </summary>
    [SerializeField]
    Collider m_colliderEnable;
    [SerializeField]
    bool m_useCollider;

    /// <summary>
    /// Last "IsShowing" value sent to the icon, so the animator bool is only written when it
    /// changes; starts false.
    /// </summary>
    bool m_hierarchyIsEnabled;
    bool m_hasInteractionIcon3d;
    bool m_hasSelectableItem;

    /// <summary>
    /// The constructor argument is stored as-is in m_isInstant, which makes StartContract report
    /// the interaction finished at once.
    /// </summary>
    public class InteractionOption
    {
        public bool m_isInstant;

        public InteractionOption(bool useSecondaryTransform)
        {
            m_isInstant = useSecondaryTransform;
        }
    }

    /// <summary>
    /// One character's interaction with one item, with the station the character was at when the
    /// contract was created.
    /// </summary>
    public class InteractionContract
    {
        public bool m_started;
        public InteractionOption m_io;
        public CharacterAvatar m_forCharacter;
        public float m_progressDisplay;
        public InteractiveItem m_forItem;
        public NavMeshArea m_navMeshArea;
        public Station m_previousStation;
    }

    /// <summary>
    /// Returning null for a character makes SetInteractive switch the item off for that character.
    /// </summary>
    public abstract InteractionOption GetInteraction(CharacterAvatar forCharacter);

    public event Action<InteractiveItem> OnClick;

    public NavMeshArea GetContainerAreaOverride()
    {
        return m_containerAreaOverride;
    }

    public virtual void Awake()
    {
        if (m_selectableItem != null)
        {
            m_hasSelectableItem = true;
            // The preview and icon trigger only happen when OnClick has a subscriber, so an
            // unobserved click does nothing.
            m_selectableItem.OnClick += () =>
            {
                if (OnClick != null)
                {

                    Transform cm = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;

                    Vector3 endPosOneWP = GetInteractionStartPosition(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter().GetPositionConverter().GetWorldPosition()).transform.position;
                    Vector3 convertCameraNav = cm.InverseTransformPoint(endPosOneWP);

                    Vector3 convertItemNav = cm.InverseTransformPoint(transform.position);
                    // Flattening the item's local height to zero keeps the target on the nav plane
                    // used by the preview.
                    convertItemNav.y = 0f;

                    JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().DoFlash(convertCameraNav, m_containerAreaOverride, convertItemNav);

                    if (m_interactionIcon3d != null)
                    {
                        m_interactionIcon3d.SetTrigger("OnSelect");
                    }

                    OnClick(this);
                }
            };

            m_selectableItem.OnHoverPreviewPath += this.PreviewHoverPath;
        }

        if (m_interactionIcon3d != null)
        {
            m_hasInteractionIcon3d = true;
        }

        // Skipped when no ContextControl instance exists, leaving the override null.
        if (m_containerAreaOverride == null && JalreFen.Singleton<ContextControl>.Instance != null)
        {
            m_containerAreaOverride = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea();
        }
    }

    /// <summary>
    /// Previews the selected character's path to the nearest start position. If this
    /// single-contract item is held by a different character, it also shows that character's path
    /// in the second preview and returns; otherwise it hides the second preview.
    /// </summary>
    void PreviewHoverPath()
    {
        Transform cm = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;

        Vector3 endPosOneWP = GetInteractionStartPosition(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter().GetPositionConverter().GetWorldPosition()).transform.position;
        Vector3 convertCameraNav = cm.InverseTransformPoint(endPosOneWP);

        Vector3 convertItemNav = cm.InverseTransformPoint(transform.position);
        convertItemNav.y = 0f;

        JalreFen.Singleton<ContextControl>.Instance.GetPathPreview().SetPath(JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter(), convertCameraNav, m_containerAreaOverride, convertItemNav);

        if (!m_multiContractAllowed)
        {
            if (m_currentContracts.Count > 0)
            {
                // Only the first contract is checked, because a single-contract item holds at most
                // one after CreateContract.
                if (m_currentContracts[0].m_forCharacter != JalreFen.Singleton<ContextControl>.Instance.GetCurrentlySelectedCrewCharacter())
                {
                    Vector3 endPosOtherWP = GetInteractionStartPosition(m_currentContracts[0].m_forCharacter.GetPositionConverter().GetWorldPosition()).transform.position;
                    Vector3 convert = cm.InverseTransformPoint(endPosOtherWP);

                    JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetPath(m_currentContracts[0].m_forCharacter, convert, m_containerAreaOverride, convertItemNav);
                    return;
                }
            }
        }

        JalreFen.Singleton<ContextControl>.Instance.GetPathPreviewOther().SetShowing(false);
    }

    public virtual void OnEnable()
    {
        if (JalreFen.Singleton<ContextControl>.Instance != null)
        {
            JalreFen.Singleton<ContextControl>.Instance.RegisterInteractive(this);
        }
    }

    public virtual void OnDisable()
    {
        if (JalreFen.Singleton<ContextControl>.Instance != null)
        {
            JalreFen.Singleton<ContextControl>.Instance.RemoveInteractive(this);
        }
    }

    /// <summary>
    /// Active contracts in creation order; index 0 is the one cancelled or previewed for
    /// single-contract items.
    /// </summary>
    List<InteractionContract> m_currentContracts = new List<InteractionContract>();

    /// <summary>
    /// For example, on a single-contract item held by character A, a call for B first cancels A's
    /// contract, which resets A's action progress. It then adds B's new, unstarted contract,
    /// leaving a count of one.
    /// </summary>
    public InteractionContract CreateContract(CharacterAvatar forCharacter, InteractionOption io)
    {
        if (m_currentContracts.Count > 0 && !m_multiContractAllowed)
        {
            CancelContract(m_currentContracts[0]);
        }

        InteractionContract result = new InteractionContract();
        result.m_started = false;
        result.m_io = io;
        result.m_forCharacter = forCharacter;
        result.m_forItem = this;
        result.m_navMeshArea = m_containerAreaOverride;
        result.m_previousStation = forCharacter.GetInMissionController().GetCurrentStation();

        m_currentContracts.Add(result);

        return result;
    }

    /// <summary>
    /// Hooks for subclasses, called from StartContract and FinishContract; both do nothing by
    /// default.
    /// </summary>
    public virtual void StartContractInternal(InteractionContract ic, InteractionPosition ip)
    {
    }

    public virtual void FinishContractInternal(InteractionContract ic, InteractionPosition ip)
    {
    }

    /// <summary>
    /// Progress display hooks; the defaults report no progress, hide it and give no icon.
    /// </summary>
    public virtual float GetContractProgress()
    {
        return 0f;
    }

    public virtual bool ShowContractProgress()
    {
        return false;
    }

    public virtual string GetContractProgressIcon()
    {
        return null;
    }

    public enum ContractState
    {
        InteractionStillRunning,
        InteractionFinished
    };

    /// <summary>
    /// The start hook always runs, even for instant options, before the state is decided.
    /// </summary>
    public ContractState StartContract(InteractionContract ic, InteractionPosition ip)
    {
        StartContractInternal(ic, ip);

        if (ic.m_io.m_isInstant)
        {
            return ContractState.InteractionFinished;
        }

        return ContractState.InteractionStillRunning;
    }

    /// <summary>
    /// The default finishes on the first call; subclasses return InteractionStillRunning to keep
    /// going.
    /// </summary>
    public virtual ContractState PumpContract(InteractionContract ic, InteractionPosition ip)
    {
        return ContractState.InteractionFinished;
    }

    /// <summary>
    /// The hook runs before removal, so while it runs the contract still counts as active.
    /// </summary>
    public void FinishContract(InteractionContract ic, InteractionPosition ip)
    {
        FinishContractInternal(ic, ip);
        m_currentContracts.Remove(ic);
    }

    public virtual bool IsContractStillValid(InteractionContract ic)
    {
        return true;
    }

    /// <summary>
    /// Reports true for any contract not in the active list, which includes contracts already
    /// finished.
    /// </summary>
    public bool HasContractBeenCancelled(InteractionContract ic)
    {
        if (!m_currentContracts.Contains(ic))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Resets the owning character's action progress to zero before dropping the contract; removing
    /// a contract that is not listed changes nothing.
    /// </summary>
    public virtual void CancelContract(InteractionContract ic)
    {
        ic.m_forCharacter.GetInMissionController().SetCurrentActionProgress(0f, false, null);
        m_currentContracts.Remove(ic);
    }

    public int GetNumCurrentContracts()
    {
        return m_currentContracts.Count;
    }

    /// <summary>
    /// The collider is left as it is here; only SetInteractive changes it.
    /// </summary>
    public void SetNotInteractive()
    {
        if (m_hasSelectableItem)
        {
            m_selectableItem.SetInteractionEnabled(false);
        }

        if (m_hasInteractionIcon3d)
        {
            if (m_hierarchyIsEnabled)
            {
                m_interactionIcon3d.SetBool("IsShowing", false);
                m_hierarchyIsEnabled = false;
            }
        }
    }

    public void SetInteractive(CharacterAvatar ca)
    {
        bool isInteractive = true;
        if (GetInteraction(ca) == null)
        {
            isInteractive = false;
        }

        if (m_hasSelectableItem)
        {
            m_selectableItem.SetInteractionEnabled(isInteractive);
        }

        if(m_useCollider)
        {
            m_colliderEnable.enabled = isInteractive;
        }

        if (m_hasInteractionIcon3d)
        {
            // Writing the bool only on a change avoids re-triggering the icon animation on every
            // call.
            if (isInteractive != m_hierarchyIsEnabled)
            {
                m_interactionIcon3d.SetBool("IsShowing", isInteractive);
                m_hierarchyIsEnabled = isInteractive;
            }
        }
    }

    public virtual InteractionPosition GetInteractionStartPositionRandom()
    {
        if (m_interactionStartPositions.Length > 0)
            return m_interactionStartPositions[UnityEngine.Random.Range(0, m_interactionStartPositions.Length)];

        return null;
    }

    public virtual InteractionPosition GetInteractionStartPosition()
    {
        if (m_interactionStartPositions.Length > 0)
            return m_interactionStartPositions[0];

        return null;
    }

    /// <summary>
    /// Returns the position nearest worldPosition; with positions 3 and 5 units away it returns the
    /// first. Because the test is strictly less-than, a tie keeps the earlier array entry.
    /// </summary>
    public InteractionPosition GetInteractionStartPosition(Vector3 worldPosition)
    {
        if (m_interactionStartPositions.Length < 1)
        {
            return null;
        }
        // With a single position no distance check is needed.
        if (m_interactionStartPositions.Length == 1)
        {
            return m_interactionStartPositions[0];
        }

        float closestDist = float.MaxValue;
        InteractionPosition closestIp = null;

        foreach (InteractionPosition ip in m_interactionStartPositions)
        {
            Vector3 dist = ip.transform.position - worldPosition;

            if (dist.magnitude < closestDist)
            {
                closestDist = dist.magnitude;
                closestIp = ip;
            }
        }

        return closestIp;
    }
}
