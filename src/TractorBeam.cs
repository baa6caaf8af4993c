/*
 * Front end for the ship's tractor beam. It holds the current grab target, a blocking item and an
 * optional deposit target, and turns grab and eject requests into instructions queued on an
 * InstructionRunner. The beam counts as active while that runner is busy, and Update raises
 * OnTractorBeamFinish once the runner goes idle after a run. The instructions receive this
 * component, and the getters expose its doors, transforms, voice and beam position.
 */
using UnityEngine;

public class TractorBeam : MonoBehaviour
{
    [SerializeField]
    private Transform m_pullTowardsMainTransform;
    [SerializeField]
    private Transform m_pullTowardsFinalTransform;
    [SerializeField]
    private Transform[] m_pullTowardsSmallTransforms;
    [SerializeField]
    private ShipOpenableDoor m_internalDoor;
    [SerializeField]
    private ShipExternalDoor m_cargoBayDoor;
    [SerializeField]
    private Transform m_shipHierarchyTransform;
    [SerializeField]
    private Transform m_ejectPos;
    [SerializeField]
    private ShipAlignmentSlotBooking m_slotBooking;
    [SerializeField]
    private SimpleBeamDisplay m_tractorBeamDisplay;
    [SerializeField]
    private ShipRoomArea m_cargoBayRoom;
    [SerializeField]
    private WingroveAudio.WingroveAudioVoice m_audioVoice;
    [SerializeField]
    private InstructionRunner m_instructionRunner;

    private TractorBeamGrabbableObject m_toGrab;
    private TractorBeamGrabbableObject m_blockingItem;
    private int m_smallTransformIndex = 0;
    private Vector3 m_tractorBeamLocalPosition;
    private TractorBeamDeposit m_depositTarget = null;

    private bool m_isRunning = false;
    private bool m_isAligning = false;

    public event System.Action OnTractorBeamFinish;

    public Transform GetEjectPosition()
    {
        return m_ejectPos;
    }

    public ShipRoomArea GetCargoBayRoom()
    {
        return m_cargoBayRoom;
    }

    public ShipExternalDoor GetExternalDoor() 
    {
        return m_cargoBayDoor;
    }

    public Transform GetTargetExternalTransform()
    {
        return m_pullTowardsMainTransform;
    }

    public ShipOpenableDoor GetInternalDoor()
    {
        return m_internalDoor;
    }

    public WingroveAudio.WingroveAudioVoice GetVoice()
    {
        return m_audioVoice;
    }

    /// <summary>
    /// The running flag is cleared before cancelling, so Update raises no OnTractorBeamFinish for a
    /// cancelled run.
    /// </summary>
    public void Cancel()
    {
        if (m_isRunning)
        {
            m_isRunning = false;
            m_instructionRunner.CancelAll();
        }
    }

    public Transform GetShipHierarchyTransform()
    {
        return m_shipHierarchyTransform;
    }

    public void SetTarget(TractorBeamGrabbableObject target)
    {
        m_toGrab = target;
    }

    /// <summary>
    /// Clears the target only if it is still the given object, so releasing an old target cannot
    /// drop a newer one.
    /// </summary>
    public void SetNoLongerTarget(TractorBeamGrabbableObject target)
    {
        if (m_toGrab == target)
        {
            m_toGrab = null;
        }
    }

    private bool m_doorsSet = false;

    /// <summary>
    /// Ignored while the beam is active, so the deposit target cannot change mid-run.
    /// </summary>
    public void SetDepositTarget(TractorBeamDeposit depositTarget)
    {
        if (!IsTractorBeamActive())
        {
            m_depositTarget = depositTarget;
        }
    }

    public bool WillDeposit()
    {
        return m_depositTarget != null;
    }

    public TractorBeamGrabbableObject GetTarget()
    {
        return m_toGrab;
    }

    public TractorBeamGrabbableObject GetBlockingItem()
    {
        return m_blockingItem;
    }

    public bool HasBlockingItem()
    {
        return m_blockingItem != null;
    }

    public void SetBlockingItem(TractorBeamGrabbableObject item)
    {
        m_blockingItem = item;
    }

    public bool IsTractorBeamActive()
    {
        return !m_instructionRunner.IsIdle();
    }

    /// <summary>
    /// A non-blocking grab first advances a round-robin index over the small pull-towards
    /// transforms; with three of them, successive grabs use 1, 2, 0, 1 and so on. A blocking grab
    /// leaves the index alone and is pulled to the final transform.
    /// </summary>
    public void GrabObject()
    {
        if (!IsTractorBeamActive() && m_toGrab != null)
        {
            m_isRunning = true;

            if (!m_toGrab.IsBlockingItem())
            {
                m_smallTransformIndex++;
                if (m_smallTransformIndex == m_pullTowardsSmallTransforms.Length)
                {
                    m_smallTransformIndex = 0;
                }
            }

            m_instructionRunner.QueueAction(new TractorBeamInstructionGrabTarget(m_instructionRunner, this, m_toGrab), false);
        }
    }

    public void EjectObject()
    {
        if (!IsTractorBeamActive() && m_blockingItem != null)
        {
            m_isRunning = true;

            m_instructionRunner.QueueAction(new TractorBeamInstructionEjectTargetStart(m_instructionRunner, this, m_blockingItem, m_depositTarget), false);
        }
    }

    public void SetIsAligning(bool isAligning)
    {
        m_isAligning = isAligning;
    }

    public bool IsAligning()
    {
        return m_isAligning;
    }

    /// <summary>
    /// Needs the cargo-bay dock alignment to be available. A blocking item can be grabbed only
    /// while no blocking item is held.
    /// </summary>
    public bool CanGrab()
    {
        return m_toGrab != null && !IsTractorBeamActive() && m_slotBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false) && (!m_toGrab.IsBlockingItem() || m_blockingItem == null);
    }

    public bool CanEjectOrDeposit()
    {
        // Nothing can be ejected or deposited while the navigation system reports the ship as
        // landed.
        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt() != null)
        {
            return false;
        }

        return m_slotBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false) && m_blockingItem != null && !IsTractorBeamActive();
    }

    public bool IsUnejectable()
    {
        return m_blockingItem.IsUnejectable();
    }

    /// <summary>
    /// Like CanEjectOrDeposit, but without the landing check, and it also refuses unejectable
    /// items.
    /// </summary>
    public bool CanEject()
    {
        return m_slotBooking.IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false) && m_blockingItem != null && !IsTractorBeamActive() && !m_blockingItem.IsUnejectable();
    }

    /// <summary>
    /// The beam point is stored in this object's local space so it moves with the ship. Local zero
    /// is this object's own position.
    /// </summary>
    public Vector3 GetTractorBeamWorldSpace()
    {
        return transform.localToWorldMatrix.MultiplyPoint(m_tractorBeamLocalPosition);
    }

    public void SetTractorBeamWorldSpace(Vector3 tractorBeamWorldSpace)
    {
        m_tractorBeamLocalPosition = transform.worldToLocalMatrix.MultiplyPoint(tractorBeamWorldSpace);
    }

    public void ResetTractorBeamPosition()
    {
        m_tractorBeamLocalPosition = Vector3.zero;
    }

    public void HideBeam()
    {
        m_tractorBeamDisplay.Hide();
    }

    public void ShowBeam()
    {
        // Draws the beam from this object's position to the stored beam point.
        m_tractorBeamDisplay.SetUp(transform.position, GetTractorBeamWorldSpace(), 1f);
    }

    public Transform GetTargetTransform(bool isBlocking)
    {
        if (isBlocking)
        {
            return m_pullTowardsFinalTransform;
        }
        else
        {
            return m_pullTowardsSmallTransforms[m_smallTransformIndex];
        }
    }

    void Update()
    {
        // Fires once per run: the running flag is cleared after the event, and new runs are
        // refused while the runner is busy.
        if (m_isRunning && m_instructionRunner.IsIdle())
        {
            if (OnTractorBeamFinish != null)
            {
                OnTractorBeamFinish.Invoke();
            }

            m_isRunning = false;
        }
    }

    public Transform GetMainObjectTransform()
    {
        return m_pullTowardsFinalTransform;
    }
}
