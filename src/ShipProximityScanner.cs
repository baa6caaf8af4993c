/*
 * Drives a radar display that is active only while the comms station is occupied. Scanner objects
 * register and unregister themselves and are kept sorted by distance from the ship's base
 * transform. Each frame, UpdateBlips pairs, by index, the nearest objects within detection
 * distance with pooled blips. A two-state cycle waits for a skill-dependent ping delay and then
 * expands a ping ring over the spread time. During that spread it pulses each blip whose object
 * falls in the distance band swept that frame and raises the alert border for hostile objects. The
 * occupant's skill boost sets every tuning value between the minimum and maximum skill sets.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using Common;
using UnityEngine;

public class ShipProximityScanner : MonoBehaviour
{
	[Serializable]
	private class ProximityScannerValues
	{
		[SerializeField]
		public float m_maxRadarRange;

		[SerializeField]
		public float m_detectionDistance;

		[SerializeField]
		public float m_pingDelay;

		[SerializeField]
		public float m_pingSpreadTime;

		[SerializeField]
		public float m_fadeDelay;
	}

	private enum State
	{
		Waiting = 0,
		Pinging = 1
	}

	[SerializeField]
	private GameObject m_activeHierarchy;

	[SerializeField]
	private GameObject m_inactiveHierarchy;

	[SerializeField]
	private GameObject m_alertBorder;

	[SerializeField]
	private GameObject m_blipPrefab;

	[SerializeField]
	private Transform m_shipModelTransform;

	[SerializeField]
	private Transform m_blipParent;

	[SerializeField]
	private MeshFilter m_proximityMeshFilter;

	[SerializeField]
	private Transform m_pingTransform;

	[SerializeField]
	private SetActiveWrapper m_enemiesIncoming;

	/// <summary>
	/// Tuning values at skill boost 0 and at skill boost 1; each value used is a Mathf.Lerp between
	/// the two, which clamps the boost to the range 0 to 1.
	/// </summary>
	[SerializeField]
	private ProximityScannerValues m_minSkillValues;

	[SerializeField]
	private ProximityScannerValues m_maxSkillValues;

	[SerializeField]
	private CrewSkillAbilityFloat m_scannerSkill;

	private float m_time;

	private State m_state;

	private bool m_enabled;

	private bool m_isBorderActive;

	private Transform m_cameraTransform;

	private float m_radius;

	/// <summary>
	/// The cached prefab instance id is passed to the pool manager along with the prefab.
	/// </summary>
	private int m_blipPrefabInstanceId;

	/// <summary>
	/// Right after UpdateBlips, this list holds exactly one blip per in-range object, and
	/// m_blips[i] is paired with m_objects[i].
	/// </summary>
	private List<ShipProximityScannerBlip> m_blips = new List<ShipProximityScannerBlip>();

	private List<ShipProximityScannerObject> m_objects = new List<ShipProximityScannerObject>();

	private CharacterAvatar m_lastOccupiedBy;

	private float m_lastSkill;

	public void RegisterObject(ShipProximityScannerObject obj)
	{
		m_objects.Add(obj);
		Transform baseTransform = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetBaseTransform();
		// The comparer rounds the distance difference and clamps it to -1..1, so objects whose
		// distances differ by less than 0.5 compare as equal; e.g. 10.3 and 10.6 give round(-0.3)
		// = 0, while 10.0 and 10.6 give -1.
		m_objects.Sort((ShipProximityScannerObject a, ShipProximityScannerObject b) => Mathf.Clamp(Mathf.RoundToInt(Vector3.Distance(baseTransform.position, a.GetPosition()) - Vector3.Distance(baseTransform.position, b.GetPosition())), -1, 1));
	}

	public void RemoveObject(ShipProximityScannerObject obj)
	{
		// The list stays sorted, but distances change as things move, so it is re-sorted when
		// an object registers and on each blip update.
		m_objects.Remove(obj);
	}

	private void SetScannerEnabled(bool scannerEnabled)
	{
		// The hierarchies are toggled only on a change, which avoids SetActive calls every frame.
		if (scannerEnabled != m_enabled)
		{
			m_enabled = scannerEnabled;
			m_activeHierarchy.SetActive(scannerEnabled);
			m_inactiveHierarchy.SetActive(!scannerEnabled);
		}
	}

	private void Awake()
	{
		// Starts in the disabled state, matching the default false of m_enabled, so
		// SetScannerEnabled sees a real change when the station is first occupied.
		m_pingTransform.gameObject.SetActive(false);
		m_activeHierarchy.SetActive(false);
		m_inactiveHierarchy.SetActive(true);
		m_alertBorder.SetActive(false);
		m_cameraTransform = UnityEngine.Object.FindObjectOfType<CinemachineBrain>().transform;
		// Half the mesh width: the display radius onto which the full radar range is mapped.
		m_radius = 0.5f * m_proximityMeshFilter.mesh.bounds.size.x;
		m_blipPrefabInstanceId = m_blipPrefab.GetInstanceID();
		m_enemiesIncoming.Init(false);
	}

	private void Update()
	{
		CharacterAvatar occupiedBy = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
			.GetCommsStation()
			.GetOccupiedBy();
		bool scannerEnabled = occupiedBy != null;
		SetScannerEnabled(scannerEnabled);
		Transform baseTransform = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetBaseTransform();
		// Builds a look rotation from camera-local directions, with forward perpendicular to both
		// the ship's right axis and the camera's up.
		Vector3 cameraUp = m_cameraTransform.InverseTransformDirection(Vector3.up);
		Vector3 lookForward = Vector3.Cross(m_cameraTransform.InverseTransformDirection(baseTransform.right), cameraUp);
		m_blipParent.rotation = Quaternion.LookRotation(lookForward, cameraUp);
		// Tilts the ship model about its local x axis by the angle between world up and the ship's
		// forward.
		m_shipModelTransform.localRotation = Quaternion.AngleAxis(Vector3.Angle(Vector3.up, baseTransform.forward), Vector3.right);
		// The incoming time is read and then reset every frame, whether or not the scanner is on.
		float incomingTime = JalreFen.Singleton<TargetManager>.Instance.GetIncomingTime();
		JalreFen.Singleton<TargetManager>.Instance.ResetIncomingTime();
		if (m_enabled)
		{
			bool anyHostile = false;
			foreach (ShipProximityScannerObject scannerObject in m_objects)
			{
				anyHostile |= scannerObject.IsHostile();
			}
			if (!anyHostile)
			{
				SetBorderActive(active: false);
				// With no hostile object registered, the incoming warning shows while the reported
				// incoming time is under 30.
				m_enemiesIncoming.SetActiveFast(incomingTime < 30f);
			}
			else
			{
				m_enemiesIncoming.SetActiveFast(false);
			}
			UpdateBlips();
			float boostForSkill = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_scannerSkill, occupiedBy);
			// Waiting accumulates time until the skill-interpolated ping delay is reached, then
			// restarts m_time at zero for the ping expansion.
			if (m_state == State.Waiting)
			{
				m_time += Time.deltaTime;
				if (m_time >= Mathf.Lerp(m_minSkillValues.m_pingDelay, m_maxSkillValues.m_pingDelay, boostForSkill))
				{
					m_time = 0f;
					m_state = State.Pinging;
					m_pingTransform.localScale = Vector3.zero;
					m_pingTransform.gameObject.SetActive(true);
				}
			}
			else
			{
				if (m_state != State.Pinging)
				{
					return;
				}
				float pingSpreadTime = Mathf.Lerp(m_minSkillValues.m_pingSpreadTime, m_maxSkillValues.m_pingSpreadTime, boostForSkill);
				float radarRange = Mathf.Lerp(m_minSkillValues.m_maxRadarRange, m_maxSkillValues.m_maxRadarRange, boostForSkill);
				if (m_time < pingSpreadTime)
				{
					float nextTime = Mathf.Max(0f, m_time + Time.deltaTime);
					// The band swept this frame runs from the ring's radius now to its radius
					// after this frame; e.g. range 100, spread 2 s, m_time 1.0 and a delta of 0.02
					// give a band from 50 to 51.
					float bandStart = radarRange * m_time / pingSpreadTime;
					float bandEnd = radarRange * nextTime / pingSpreadTime;
					// On the frame that completes the spread, the band end becomes the
					// skill-interpolated detection distance instead of the ring radius.
					if (nextTime > pingSpreadTime)
					{
						bandEnd = Mathf.Lerp(m_minSkillValues.m_detectionDistance, m_maxSkillValues.m_detectionDistance, boostForSkill);
					}
					float fadeVisibleTime = Mathf.Lerp(m_minSkillValues.m_fadeDelay, m_maxSkillValues.m_fadeDelay, boostForSkill);
					for (int i = 0; i < m_blips.Count; i++)
					{
						ShipProximityScannerBlip blip = m_blips[i];
						// Indexes m_objects by the blip index, relying on the pairing that
						// UpdateBlips built just before.
						ShipProximityScannerObject scannerObject = m_objects[i];
						// Distance is capped at the radar range, so objects beyond it count as
						// sitting on the ring's outer edge.
						float distance = Mathf.Min(Vector3.Distance(scannerObject.GetPosition(), baseTransform.position), radarRange);
						if (distance >= bandStart && distance <= bandEnd)
						{
							scannerObject.DoScannerPulse();
							// The ship-local offset is clamped to the radar range and then scaled
							// so that range maps to m_radius; e.g. range 100, m_radius 0.5 and an
							// object 40 units ahead put the blip 0.2 units out.
							Vector3 blipPosition = Vector3.ClampMagnitude(baseTransform.InverseTransformPoint(scannerObject.GetPosition()), radarRange);
							blipPosition = blipPosition / radarRange * m_radius;
							blip.DoPulse(blipPosition, fadeVisibleTime);
							if (scannerObject.IsHostile())
							{
								SetBorderActive(active: true);
							}
						}
					}
					// The ring scale uses the time from before this frame's step, so it grows
					// linearly from 0 to 1 over the spread.
					m_pingTransform.localScale = Vector3.one * m_time / pingSpreadTime;
					m_time = nextTime;
				}
				else
				{
					m_time = 0f;
					m_state = State.Waiting;
					m_pingTransform.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// While the scanner is off, the warning is hidden and each enemy target is told every
			// frame that the scanner is off.
			m_enemiesIncoming.SetActiveFast(false);
			foreach (TargetIdentifier target in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
			{
				target.SetScannerOff();
			}
		}
	}

	private void UpdateBlips()
	{
		CharacterAvatar occupiedBy = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
			.GetCommsStation()
			.GetOccupiedBy();
		// The skill boost is recomputed only when the occupant changes; otherwise the cached value
		// is reused.
		float skill = m_lastSkill;
		if (occupiedBy != m_lastOccupiedBy)
		{
			m_lastOccupiedBy = occupiedBy;
			skill = (m_lastSkill = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_scannerSkill, occupiedBy));
		}
		float detectionDistance = Mathf.Lerp(m_minSkillValues.m_detectionDistance, m_maxSkillValues.m_detectionDistance, skill);
		int inRangeCount = m_objects.Count;
		Transform baseTransform = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetBaseTransform();
		// An exact distance sort on transform positions, unlike RegisterObject, which uses
		// GetPosition.
		m_objects.Sort((ShipProximityScannerObject a, ShipProximityScannerObject b) => Vector3.Distance(baseTransform.position, a.transform.position).CompareTo(Vector3.Distance(baseTransform.position, b.transform.position)));
		for (int i = 0; i < m_objects.Count; i++)
		{
			// Because the list is sorted, the first object beyond detection distance ends the scan
			// and inRangeCount becomes its index; if every object is in range, it stays at the
			// full count.
			if (Vector3.Distance(baseTransform.position, m_objects[i].transform.position) < detectionDistance)
			{
				// Blips are taken from the pool only when there are too few, so existing blips are
				// reused and pointed at their new object.
				if (m_blips.Count <= i)
				{
					GameObject fromPool = JalreFen.Singleton<PoolManager>.Instance.GetFromPool(m_blipPrefab, m_blipPrefabInstanceId);
					fromPool.transform.SetParent(m_blipParent);
					fromPool.transform.localScale = Vector3.one;
					ShipProximityScannerBlip blip = fromPool.GetComponent<ShipProximityScannerBlip>();
					blip.Initialize();
					m_blips.Add(blip);
				}
				m_blips[i].SetAssociatedObject(m_objects[i]);
			}
			else
			{
				inRangeCount = i;
				break;
			}
		}
		// Surplus blips beyond the in-range count go back to the pool; e.g. with 5 blips and 3
		// objects in range, the blips at indices 3 and 4 are returned.
		int excessCount = m_blips.Count - inRangeCount;
		if (excessCount > 0)
		{
			for (int j = inRangeCount; j < m_blips.Count; j++)
			{
				JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(m_blips[j].gameObject);
			}
			m_blips.RemoveRange(inRangeCount, excessCount);
		}
	}

	private void SetBorderActive(bool active)
	{
		// Acts only on a change, so the spotted-fighter speech is requested once each time the
		// border turns on, not on every pulse.
		if (m_isBorderActive != active)
		{
			m_isBorderActive = active;
			m_alertBorder.CustomActivate(active);
			if (active)
			{
				CharacterAvatar occupiedBy = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations()
					.GetCommsStation()
					.GetOccupiedBy();
				if (occupiedBy != null)
				{
					JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FighterSpotted, occupiedBy);
				}
			}
		}
	}
}
