/*
 * Drives an external ship door from counted open requests and counted breach blocks. Update
 * compares the wanted open state with the current one and plays the open or close animation and
 * sound when it changes. Separately, it registers a breach point with the ship's environmental
 * control system when the door is open and no block is held, and clears it otherwise. The drain
 * rate given to that breach is computed in Awake from the total size of the ship's room colliders.
 */
using UnityEngine;

public class ShipExternalDoor : MonoBehaviour
{
    [SerializeField]
    private ShipRoomArea m_room;

    [SerializeField]
    [Tooltip("The total time it would take to purge the entire ship's atmosphere. Helps to better calculate an appropriate rate at which to drain atmosphere.")]
    private float m_totalShipDrainTime;

    [SerializeField]
    private AnimationClip m_openAnimation;

    [SerializeField]
    private AnimationClip m_closeAnimation;

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_dragEffectEnable;

    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;

    [SerializeField]
    private Collider m_physicsBlocker;

    [SerializeField]
    private Transform m_breachPoint;

    private bool m_externalDoorOpen;
    private float m_drainRate;

    /// <summary>
    /// Count of outstanding RequestOpen calls; each must be matched by an EndOpenRequest, and the
    /// door is wanted open while the count is above zero.
    /// </summary>
    private int m_openRequests;
    /// <summary>
    /// While above zero, the door can open without creating a breach.
    /// </summary>
    private int m_breachBlockedCounter;

    /// <summary>
    /// Tracks the context menu's own single request, so toggling adds or removes exactly one
    /// request.
    /// </summary>
    private bool m_editorDoorRequest;
    private bool m_isOpenWithBreach;

    [ContextMenu("Toggle Door Open")]
    public void ToggleDoor()
    {
        if (!m_editorDoorRequest)
        {
            m_editorDoorRequest = true;
            RequestOpen();
        }
        else
        {
            m_editorDoorRequest = false;
            EndOpenRequest();
        }
    }

    public void SetBreachBlocked(bool breachBlocked)
    {
        if (breachBlocked)
            m_breachBlockedCounter++;
        else
            m_breachBlockedCounter--;
    }

    public bool IsOpen()
    {
        // True whenever the door is open, even when breaching is blocked.
        return m_externalDoorOpen;
    }

    public bool IsOpenWithBreach()
    {
        return m_isOpenWithBreach;
    }

    public void RequestOpen()
    {
        m_openRequests++;
    }

    public void EndOpenRequest()
    {
        m_openRequests--;
    }

    private void Update()
    {
        bool shouldBeOpen = m_openRequests > 0;
        // A blocked door can be open without a breach, e.g. two open requests and one block give
        // an open door with no breach.
        bool shouldBeOpenWithBreach = m_openRequests > 0 && m_breachBlockedCounter == 0;
        if (m_externalDoorOpen != shouldBeOpen)
        {
            m_externalDoorOpen = shouldBeOpen;
            SetOpen(shouldBeOpen);
        }
        // Checked separately from the open state, so adding or removing a block on an already open
        // door registers or clears the breach.
        if(m_isOpenWithBreach != shouldBeOpenWithBreach)
        {
            m_isOpenWithBreach = shouldBeOpenWithBreach;
            SetBreach(shouldBeOpenWithBreach);
        }
    }

    private void SetOpen(bool open)
    {
        if (open)
        {
            WingroveAudio.WingroveRoot.Instance.PostEventGO("EXTERNAL_DOOR_OPEN", m_audioVoice.GetAudioVoiceTarget());
            m_animation.Play(m_openAnimation.name);
        }
        else
        {
            WingroveAudio.WingroveRoot.Instance.PostEventGO("EXTERNAL_DOOR_CLOSE", m_audioVoice.GetAudioVoiceTarget());
            m_animation.Play(m_closeAnimation.name);
        }
    }

    private void SetBreach(bool breach)
    {
        if(breach)
        {
            // The breach is keyed by m_breachPoint, the transform that ClearBreach matches on
            // later.
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEnvironmentControls().RegisterBreach(new BreachPoint(m_room, m_breachPoint, m_drainRate));
            // The physics blocker is disabled for as long as the breach is active.
            m_physicsBlocker.enabled = false;
        }
        else
        {
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEnvironmentControls().ClearBreach(m_breachPoint);
            m_physicsBlocker.enabled = true;
        }
    }

    public void SetBreachEffectEnabled(bool enabled)
    {
        m_dragEffectEnable.SetActive(enabled);
    }

    private void Awake()
    {
        m_dragEffectEnable.SetActive(false);
        // Uses the same collider diagonal sum as the environmental system, so the breach rate
        // scales with ship size; e.g. a sum of 60 with a 10 second drain time gives 6 per second.
        float totalRoomArea = 0.0f;
        foreach (ShipRoomArea area in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup().GetAllRooms())
        {
            foreach (BoxCollider collider in area.GetComponents<BoxCollider>())
            {
                totalRoomArea += collider.size.magnitude;
            }
        }
        m_drainRate = totalRoomArea / m_totalShipDrainTime;
    }
}
