/*
 * Tracks a room's air and breaches. The room's size is taken from its colliders at Start and
 * becomes the starting air amount, which callers then read and set. Breaches are registered from
 * outside, and they control purging and where objects are pulled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipRoomAtmosphere : MonoBehaviour
{
	List<BreachPoint> m_breaches = new List<BreachPoint>();
	[SerializeField] ShipRoomArea m_room;
	float m_roomVolume = 0f;

	float m_roomVolumeRemaining;

	/// <summary>
	/// Purging happens only while the room has at least one breach and air remains.
	/// </summary>
	public bool IsPurgingObjects()
	{
		return m_breaches.Count > 0 && m_roomVolumeRemaining > 0f;
	}

	public void RegisterBreach(BreachPoint value)
	{
		m_breaches.Add(value);
	}

	public bool IsBreached()
	{
		return m_breaches.Count > 0;
	}

	public List<BreachPoint> GetBreaches()
	{
		return m_breaches;
	}

	public Vector3 GetPullToPosition()
	{
		float totalDistance = 0f;
		Vector3 totalPosition = new Vector3();

		foreach (BreachPoint bp in m_breaches)
		{
			totalDistance += Vector3.Distance(bp.GetTransform().position, transform.position);
			totalPosition += bp.GetTransform().position;
		}

		totalPosition = totalPosition / (float)m_breaches.Count;

		Vector3 result = totalPosition;

		foreach (BreachPoint bp in m_breaches)
		{
			// Each breach pulls the averaged point toward itself with weight 1 minus its share of
			// the summed distances. Breaches 2 and 6 away get weights 0.75 and 0.25, so the nearer
			// one pulls harder.
			Vector3 offset = ((1f - (Vector3.Distance(bp.GetTransform().position, transform.position) / totalDistance))) * (bp.GetTransform().position - totalPosition);
			result += offset;
		}

		return result;
	}

	public void ClearBreaches()
	{
		m_breaches.Clear();
	}

	public float GetCurrentRoomVolume()
	{
		return m_roomVolumeRemaining;
	}

	public void SetCurrentRoomVolume(float value)
	{
		m_roomVolumeRemaining = value;
	}

	public float GetRoomOxygenNormalised()
	{
		return m_roomVolumeRemaining / m_roomVolume;
	}

	public float GetMaximumRoomVolume()
	{
		return m_roomVolume;
	}

	// Use this for initialization
	void Start ()
	{
		foreach (Collider col in m_room.GetRoomColliders())
		{
			// Size is the sum of each collider's bounds diagonal; bounds of 2 by 3 by 6 add 7.
			m_roomVolume += col.bounds.size.magnitude;
		}

		m_roomVolumeRemaining = m_roomVolume;
	}
}
