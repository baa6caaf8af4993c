using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps idle walkers from bunching up: each avoider pushes away from every other enabled avoider
/// closer than its radius, harder the closer they are.
/// </summary>
public class SoftAvoider : MonoBehaviour
{
	private static List<SoftAvoider> s_allAvoiders = new List<SoftAvoider>();

	[SerializeField]
	private PositionConverter m_positionConverter;

	[SerializeField]
	private float m_radius = 0.6f;

	[SerializeField]
	private float m_strength = 1f;

	private void OnEnable()
	{
		s_allAvoiders.Add(this);
	}

	private void OnDisable()
	{
		s_allAvoiders.Remove(this);
	}

	public Vector3 GetShipLocalPosition()
	{
		return m_positionConverter.GetShipLocalPosition();
	}

	/// <summary>
	/// The ship-local push for this frame, flattened to the walking plane. Zero with nobody close.
	/// </summary>
	public Vector3 GetAvoidance()
	{
		Vector3 myPosition = GetShipLocalPosition();
		Vector3 push = Vector3.zero;
		foreach (SoftAvoider other in s_allAvoiders)
		{
			if (other == this)
			{
				continue;
			}
			Vector3 offset = myPosition - other.GetShipLocalPosition();
			offset.y = 0f;
			float distance = offset.magnitude;
			if (distance < m_radius && distance > 0.0001f)
			{
				push += offset / distance * (1f - distance / m_radius) * m_strength;
			}
		}
		return push;
	}
}
