/*
 * A ship item tracks which room trigger volumes it overlaps and whether it is touching an external
 * door. While that door is open, the item is reparented out of the ship every frame. While its
 * room's atmosphere is purging, the item computes a nav mesh path to the pull position and pushes
 * its rigidbody toward the first path corner that is not at its own position. Room lookups fall
 * back to the last room left, so an item that has just exited every room volume still reports that
 * room and still gets pulled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ShipLooseItem : MonoBehaviour
{
	[SerializeField]
	private Rigidbody m_rigidBody;

	[SerializeField]
	private Transform m_hoverWithinCylinderTransform;

	[SerializeField]
	private float m_vacuumForce;

	[SerializeField]
	private float m_normalHeight;

	[SerializeField]
	private float m_noGravityHeightMin;

	[SerializeField]
	private float m_noGravityHeightMax;

	private float m_time;

	private bool m_detachedFromShip;

	private ShipExternalDoor m_externalDoorCollision;

	/// <summary>
	/// Rooms currently overlapped, in entry order. GetRoomArea reports the oldest overlap.
	/// </summary>
	private List<ShipRoomArea> m_allShipRoomAreas = new List<ShipRoomArea>();

	/// <summary>
	/// Set only when an exit empties the overlap list. It stays null until the item has entered and
	/// left at least one room.
	/// </summary>
	private ShipRoomArea m_lastShipRoomArea;

	public bool IsDetachedFromShip()
	{
		return m_detachedFromShip;
	}

	public ShipRoomArea GetRoomArea()
	{
		// With no overlapping room, the last room left is returned; this is null if the item never
		// entered one.
		if (m_allShipRoomAreas.Count == 0)
		{
			return m_lastShipRoomArea;
		}
		return m_allShipRoomAreas[0];
	}

	private void OnTriggerEnter(Collider other)
	{
		ShipRoomArea roomArea = other.GetComponent<ShipRoomArea>();
		if (roomArea != null)
		{
			m_allShipRoomAreas.Add(roomArea);
		}
		ShipExternalDoor externalDoor = other.GetComponent<ShipExternalDoor>();
		if (externalDoor != null)
		{
			m_externalDoorCollision = externalDoor;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		ShipRoomArea roomArea = other.GetComponent<ShipRoomArea>();
		if (roomArea != null)
		{
			// A count of one before removal means this exit leaves no overlaps, so the room is
			// remembered first.
			if (m_allShipRoomAreas.Count == 1)
			{
				m_lastShipRoomArea = roomArea;
			}
			m_allShipRoomAreas.Remove(roomArea);
		}
		ShipExternalDoor externalDoor = other.GetComponent<ShipExternalDoor>();
		// Leaving a door other than the recorded one does not clear it, so only the most recently
		// entered door is tracked.
		if (externalDoor != null && m_externalDoorCollision == externalDoor)
		{
			m_externalDoorCollision = null;
		}
	}

	private void DetachFromShip()
	{
		m_detachedFromShip = true;
		// Moves the item under the current area's spawning hierarchy, so it no longer moves with
		// the ship.
		base.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true);
	}

	private void AttachToShip()
	{
		m_detachedFromShip = false;
		base.transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
		// Zeroes velocity so the item does not keep motion it gained outside the ship.
		m_rigidBody.velocity = Vector3.zero;
	}

	private void Update()
	{
		// Runs every frame the door stays open, so the item is reparented repeatedly, not just
		// once.
		if (m_externalDoorCollision != null && m_externalDoorCollision.IsOpen())
		{
			DetachFromShip();
		}
		if (GetRoomArea() != null && GetRoomArea().GetAtmosphere().IsPurgingObjects())
		{
			Vector3 position = GetRoomArea().GetAtmosphere().GetPullToPosition();
			Vector3 pullTarget = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems()
				.WorldToNavMeshPoint(position);
			Vector3 start = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems()
				.WorldToNavMeshPoint(base.transform.position);
			// Only the start height is zeroed after conversion. The target keeps its converted
			// height.
			start.y = 0f;
			NavMeshPath navMeshPath = new NavMeshPath();
			// A mask of int.MaxValue allows every nav mesh area. If no path is found, corners is
			// empty and no force is applied.
			NavMesh.CalculatePath(start, pullTarget, int.MaxValue, navMeshPath);
			if (navMeshPath.corners.Length != 0)
			{
				Vector3[] corners = navMeshPath.corners;
				// Corners within 0.2 of the start, such as one at the start itself, are skipped.
				// The force goes toward the first farther corner, converted back to a world
				// direction and reapplied each frame.
				foreach (Vector3 corner in corners)
				{
					Vector3 toCorner = corner - start;
					if (toCorner.magnitude > 0.2f)
					{
						m_rigidBody.AddForce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(toCorner.normalized) * m_vacuumForce);
						break;
					}
				}
			}
		}
	}
}
