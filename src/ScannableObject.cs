/*
 * A navigation target the ship flies to and scans. Tagging its marker makes it the ship's
 * navigation object and triggers crew speech. StartNavigateUsing queues an instruction that aligns
 * the ship at the scan distance. StartScanning turns off the soft collider; SetScanned turns it
 * back on, marks the object scanned, clears a completed tag and raises OnObjectScanned. Tick keeps
 * the tag marker's distance readout and taggable state in line with the ship.
 */
using System;
using UnityEngine;


public class ScannableObject : NavigationObject
{
	[SerializeField]
	private TaggableItem m_taggableItem;

	[SerializeField]
	private MissionObjectLocator m_locator;

	[SerializeField]
	private float m_scanDistance;

	public event Action OnObjectScanned;

	[SerializeField]
	[NamedText]
	private string m_itemName;

	[SerializeField]
	private SoftCollider m_softCollider;
	[SerializeField]
	private Transform m_navigateToNode;
	[SerializeField]
	private Transform m_alignToScanNode;

	private bool m_isScanned;

	public bool IsScanned()
    {
		return m_isScanned;
    }

	public MissionObjectLocator GetLocator()
	{
		return m_locator;
	}

	public Transform GetNavigateTowardNode()
    {
		// Falls back to this object's own transform when no node is assigned; GetAlignToNode does
		// the same.
		if(m_navigateToNode != null)
        {
			return m_navigateToNode;
        }
		return transform;
    }

	public Transform GetAlignToNode()
    {
		if (m_alignToScanNode != null)
		{
			return m_alignToScanNode;
		}
		return transform;
	}

	public void StartScanning()
	{
		if (m_softCollider != null)
		{
			m_softCollider.SetSoftColliderEnabled(false);
		}
	}

	public void SetScanned()
	{
		// This guard makes scanning one-shot: later calls neither re-enable the collider nor raise
		// the event again.
		if (!m_isScanned)
		{
			if (m_softCollider != null)
			{
				m_softCollider.SetSoftColliderEnabled(true);
			}

			m_isScanned = true;
			if (m_taggableItem.IsTagComplete())
			{
				m_taggableItem.ClearTag();
			}

			if(OnObjectScanned != null)
            {
				OnObjectScanned();
            }
		}
	}

    public override void StartNavigateUsing(ShipSystems sns)
    {
		sns.GetNavigationSystem().AddInstruction(new NavigationInstructionAlignToScannableObject(sns, this, m_scanDistance), true);
    }

	void Awake()
    {
		// Awake subscribes and sets the label, so m_taggableItem has to be assigned before this
		// object wakes.
		m_taggableItem.OnTagComplete += OnNavigationTagged;
		m_taggableItem.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_itemName).GetProcessed());
	}

	void OnNavigationTagged()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().SetNavigationObject(this);
		JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconTagged, null, null);
	}

	public override void Tick()
	{
        base.Tick();
		if(m_taggableItem.GetInstantiatedUITagMarker() != null)
		{
			var scannable = m_taggableItem.GetInstantiatedUITagMarker().GetComponent<ScannableTagMarker>();
			// Distance left beyond the scan range: at 105 units with a scan distance of 100 this
			// is 5, so the object is not scannable; within 0.1 it becomes scannable.
			float distanceRemaining = (GetNavigateTowardNode().position - JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position).magnitude - m_scanDistance;
			scannable.SetDistanceScannable(distanceRemaining);
			scannable.SetScannable(distanceRemaining <= 0.1f);

			// A completed tag is dropped once the ship's tagged navigation option is some other
			// object.
			if(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != this)
            {
				if (m_taggableItem.IsTagComplete())
				{
					m_taggableItem.ClearTag();
				}
			}

			if (m_isScanned)
            {
				m_taggableItem.SetTaggable(false);
			}
			else
            {
				m_taggableItem.SetTaggable(true);
			}

		}
    }
}
