/*
 * Holds the state of an object the ship's tractor beam can pick up: whether it is grabbable,
 * currently held, or on board the ship. SetGrabbed and SetReleased reparent the root transform,
 * swap which child hierarchy is shown, and raise OnTractorBeamGrab or OnTractorBeamRelease, which
 * the pod, trap and deposit classes listen to. While the object is off the ship, the object
 * locator records the area it was left in.
 */
using WingroveAudio;

using UnityEngine;

public class TractorBeamGrabbableObject : ITractorBeamAlignmentTarget
{
	[SerializeField]
	private GameObject m_hierarchyWhenEnabled;

	[SerializeField]
	private GameObject m_hierarchyToDisableWhenGrabbed;

	[SerializeField]
	private bool m_startGrabbable;

	[SerializeField]
	private float m_closePosition;

	[SerializeField]
	private Transform m_rootTransform;

	[SerializeField]
	private MissionObjectLocator m_objectLocator;

	[SerializeField]
	private bool m_isBlockingItem;

	[SerializeField]
	private SoftCollider m_softCollider;

	[SerializeField]
	private bool m_placeOnShipAtStart;

	[SerializeField]
	private bool m_unejectable;

	[SerializeField]
	private bool m_focusCctvOnEject;

	[SerializeField]
	private bool m_destroyIfDisabledOutOfShip;

	private bool m_isGrabbable;
	private bool m_isGrabbedByBeam;
	private bool m_isOnBoardShip;

	public event System.Action OnTractorBeamGrab;
	public event System.Action<bool> OnTractorBeamRelease;

	private void Awake()
	{
		// m_isGrabbable starts false, so with m_startGrabbable off this call changes nothing and
		// m_hierarchyWhenEnabled keeps its scene state.
		SetGrabbable(m_startGrabbable, true);
		if (m_placeOnShipAtStart)
		{
			SetGrabbable(false, false);
			SetReleased(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetMainObjectTransform(), true);
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().SetBlockingItem(this);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}

	public override SoftCollider GetSoftCollider()
	{
		return m_softCollider;
	}

	public void SetUnejectable(bool unejectable)
	{
		m_unejectable = unejectable;
	}

	public bool IsUnejectable()
	{
		return m_unejectable;
	}

	public void SetCurrentAreaData(AreaData ad)
	{
		m_objectLocator.SetCurrentAreaData(ad);
	}

	public AreaData GetCurrentArea()
	{
		if (!m_isOnBoardShip)
		{
			return m_objectLocator.GetCurrentAreaData();
		}
		else
		{
			return JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
		}
	}

    private void OnDisable()
    {
		if (m_destroyIfDisabledOutOfShip && !m_isOnBoardShip)
        {
			Destroy(gameObject);
        }
    }

    public void SetGrabbable(bool grabbable, bool andRelease = false)
    {
        // Acts only on a change of state. Turning grabbable off while the object is held releases
        // it into the current spawning hierarchy, outside the ship, but only when andRelease is
        // true.
        if (grabbable != m_isGrabbable)
        {
            m_isGrabbable = grabbable;
            m_hierarchyWhenEnabled.SetActive(m_isGrabbable);

            if (!m_isGrabbable)
            {
                if (m_isGrabbedByBeam)
                {
                    if (andRelease)
                    {
                        SetReleased(null, false);
                    }
                }
            }
        }
    }

    public bool IsGrabbed()
    {
        return m_isGrabbedByBeam;
    }

    public bool IsBlockingItem()
	{
        return m_isBlockingItem;
	}

	public void SetGrabbed(Transform parentingTransform)
    {
		m_rootTransform.parent = parentingTransform;
		m_isGrabbedByBeam = true;
		m_hierarchyToDisableWhenGrabbed.SetActive(false);

		if (OnTractorBeamGrab != null)
		{
			OnTractorBeamGrab();
		}

		// andRelease is false here, so the object stays held; the grab event has already fired by
		// this point.
		SetGrabbable(false, false);
	}

	public bool IsOnBoardShip()
	{
		return m_isOnBoardShip;
	}

	public Transform GetBaseTransform()
	{
		return m_rootTransform;
	}

    public void SetReleased(Transform newParent, bool isInShip = false)
    {
		if (newParent != null)
		{
			m_rootTransform.parent = newParent;
		}
		else
		{
			// A null parent sends the object to the area manager's current spawning hierarchy.
			m_rootTransform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true);
		}

		m_isGrabbedByBeam = false;
		m_hierarchyToDisableWhenGrabbed.SetActive(true);

		// The event fires before m_isOnBoardShip is updated, so a handler calling IsOnBoardShip
		// still sees the previous value and must use the isInShip argument instead.
		if (OnTractorBeamRelease != null)
		{
			OnTractorBeamRelease(isInShip);
		}

		m_isOnBoardShip = isInShip;

		if (!m_isOnBoardShip)
        {
			m_objectLocator.SetCurrentAreaData(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
        }
	}

    public override void SetAligned(bool isAligned, TractorBeam tb)
	{
		if (isAligned)
		{
			tb.SetTarget(this);
		}
		else
		{
			tb.SetNoLongerTarget(this);
		}
	}

	public override bool IsEngaged()
	{
		return IsGrabbed();
	}

	public bool FocusEjection()
    {
		return m_focusCctvOnEject;
    }
}
