using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Moves a character over the nav mesh. The nav position (ship-local, the space of the character's
/// parent) is kept separately from the body, which follows it unless the character is locked to a
/// station, sitting in an escape pod or still walking back onto the mesh after an off-mesh warp.
/// Walks follow a WalkPath that can cross one airlock into a neighbouring nav mesh area; reaching
/// that airlock queues its traversal ahead of the walking instruction.
/// </summary>
public class CharacterMovementController : MonoBehaviour
{
	public enum MovementMode
	{
		Internal,
		ExternalLaddering,
		ExternalLoose,
		ExternalLandableStation,
		EscapePod,
		Locked,
		Exit
	}

	public class WalkPathNode
	{
		public Vector3 m_position;
		public NavMeshArea m_navMeshArea;
		/// <summary>
		/// Set on the node where the path enters an airlock; reaching it starts the traversal.
		/// </summary>
		public ShipTraversableAirlock m_airlock;
	}

	/// <summary>
	/// A planned route in nav mesh space. m_simpleWalkPath runs from the start to the destination.
	/// A path is reused while its target, target area and starting area stay the same, and it
	/// remembers how far along it the character has got.
	/// </summary>
	public class WalkPath
	{
		public bool m_isValid;
		public List<WalkPathNode> m_walkPathNodes = new List<WalkPathNode>();
		public List<Vector3> m_simpleWalkPath = new List<Vector3>();
		public Vector3 m_target;
		public NavMeshArea m_targetArea;
		public NavMeshArea m_fromArea;
		public int m_currentNode;

		public float GetPathLength()
		{
			float length = 0f;
			for (int i = 1; i < m_simpleWalkPath.Count; i++)
			{
				length += (m_simpleWalkPath[i] - m_simpleWalkPath[i - 1]).magnitude;
			}
			return length;
		}

		/// <summary>
		/// A path stands for the area it ends in. This also lets a bare null second argument to
		/// GetWalkPath pick the cached-path overload.
		/// </summary>
		public static implicit operator NavMeshArea(WalkPath walkPath)
		{
			return walkPath != null ? walkPath.m_targetArea : null;
		}
	}

	private const float c_nodeReachedDistance = 0.1f;
	private const float c_softSlowDistance = 0.5f;
	private const float c_motionDrag = 2f;

	[SerializeField]
	private CharacterAvatar m_avatar;

	[SerializeField]
	private float m_walkSpeed = 2f;

	[SerializeField]
	private float m_turnSpeed = 10f;

	[SerializeField]
	private float m_softAvoidStrength = 1f;

	private MovementMode m_mode = MovementMode.Internal;
	private NavMeshArea m_navMeshArea;
	private Vector3 m_navPosition;
	private Quaternion m_navRotation = Quaternion.identity;
	private float m_speedMultiplier = 1f;
	private bool m_jetpacking;

	private Vector3 m_motionVelocity;
	private float m_anchoringFactor;

	private bool m_isOffNavMesh;
	private Vector3 m_offNavMeshPosition;
	private Quaternion m_offNavMeshRotation = Quaternion.identity;

	private Transform m_lockedTo;
	private Transform m_parentBeforeLock;
	private bool m_hasParentOverride;

	private ShipRoomArea m_currentRoom;
	private List<ShipRoomArea> m_roomsInside = new List<ShipRoomArea>();
	private ShipExternalDoor m_touchingExternalDoor;

	private bool m_hasNavPosition;

	/// <summary>
	/// Spawners parent the character after it is created, so the starting nav position is read
	/// here unless a warp has already placed it.
	/// </summary>
	private void Start()
	{
		if (!m_hasNavPosition)
		{
			m_navPosition = transform.localPosition;
			m_navRotation = transform.localRotation;
			m_hasNavPosition = true;
		}
	}

	public MovementMode GetCurrentMovementMode()
	{
		return m_mode;
	}

	public void SetNavMeshArea(NavMeshArea area)
	{
		m_navMeshArea = area;
	}

	/// <summary>
	/// jetpacking lets the character keep walking normally without gravity.
	/// </summary>
	public void SetSpeedMultiplier(float multiplier, bool jetpacking)
	{
		m_speedMultiplier = multiplier;
		m_jetpacking = jetpacking;
	}

	public Vector3 GetNavMeshAgentPosition()
	{
		return m_navPosition;
	}

	public ShipRoomArea GetRoomArea()
	{
		return m_currentRoom;
	}

	public void SetInitialRoom(ShipRoomArea room)
	{
		if (room != null)
		{
			m_currentRoom = room;
		}
	}

	/// <summary>
	/// The room entered last and not yet left is current; leaving every room keeps the last one.
	/// </summary>
	public void EnterArea(ShipRoomArea room)
	{
		m_roomsInside.Remove(room);
		m_roomsInside.Add(room);
		m_currentRoom = room;
	}

	public void LeaveArea(ShipRoomArea room)
	{
		m_roomsInside.Remove(room);
		if (m_roomsInside.Count > 0)
		{
			m_currentRoom = m_roomsInside[m_roomsInside.Count - 1];
		}
	}

	public void ExternalDoorCollision(ShipExternalDoor door)
	{
		m_touchingExternalDoor = door;
	}

	public void ExternalDoorCollisionEnd(ShipExternalDoor door)
	{
		if (m_touchingExternalDoor == door)
		{
			m_touchingExternalDoor = null;
		}
	}

	public bool IsOnBoardShip()
	{
		return m_mode != MovementMode.ExternalLoose && m_mode != MovementMode.ExternalLaddering && m_mode != MovementMode.ExternalLandableStation && m_mode != MovementMode.EscapePod;
	}

	/// <summary>
	/// A character on the outside of the hull lets go and drifts loose. Unless told to ignore
	/// them, being inside a room on the hull keeps the character attached.
	/// </summary>
	public void DetachIfOutside(bool ignoreConstraintRooms)
	{
		if (m_mode == MovementMode.ExternalLaddering)
		{
			if (!ignoreConstraintRooms && m_roomsInside.Count > 0)
			{
				return;
			}
			m_mode = MovementMode.ExternalLoose;
		}
	}

	public void SetExternalLaddering()
	{
		m_mode = MovementMode.ExternalLaddering;
		m_lockedTo = null;
		RestoreParent();
		ApplyToTransform();
	}

	public void DisembarkShip(LandableStation station)
	{
		m_mode = MovementMode.ExternalLandableStation;
	}

	/// <summary>
	/// The character is parented to the pod's attach point and stays there.
	/// </summary>
	public void SetEscapePod(Transform attachTransform)
	{
		m_mode = MovementMode.EscapePod;
		transform.SetParent(attachTransform, false);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Holds the body on lockTo (when given) and, with a parent override, reparents it there until
	/// unlocked.
	/// </summary>
	public void LockMovement(Transform lockTo = null, Transform parentOverride = null)
	{
		m_mode = MovementMode.Locked;
		m_lockedTo = lockTo;
		if (parentOverride != null)
		{
			if (!m_hasParentOverride)
			{
				m_parentBeforeLock = transform.parent;
				m_hasParentOverride = true;
			}
			transform.SetParent(parentOverride, true);
		}
		FollowLock();
	}

	public void UnlockMovementToDefault()
	{
		m_mode = MovementMode.Internal;
		m_lockedTo = null;
		RestoreParent();
		ApplyToTransform();
	}

	private void RestoreParent()
	{
		if (m_hasParentOverride)
		{
			transform.SetParent(m_parentBeforeLock, true);
			m_hasParentOverride = false;
			m_parentBeforeLock = null;
		}
	}

	private void FollowLock()
	{
		if (m_lockedTo != null)
		{
			transform.position = m_lockedTo.position;
			transform.rotation = m_lockedTo.rotation;
		}
	}

	private Quaternion WorldToNavRotation(Quaternion worldRotation)
	{
		Transform parent = transform.parent;
		return parent != null ? Quaternion.Inverse(parent.rotation) * worldRotation : worldRotation;
	}

	/// <summary>
	/// Places the nav position at once; rotation is a world rotation.
	/// </summary>
	public void WarpToPosition(Vector3 navMeshPosition, Quaternion rotation)
	{
		m_navPosition = navMeshPosition;
		m_navRotation = WorldToNavRotation(rotation);
		m_hasNavPosition = true;
		m_motionVelocity = Vector3.zero;
		ApplyToTransform();
	}

	/// <summary>
	/// Takes the facing from the transform, turned half round when flipRotation is set.
	/// </summary>
	public void WarpToPosition(Vector3 navMeshPosition, Transform rotationFrom, bool flipRotation)
	{
		WarpToPosition(navMeshPosition, rotationFrom.rotation, flipRotation, rotationFrom.up);
	}

	public void WarpToPosition(Vector3 navMeshPosition, Quaternion rotation, bool flipRotation, Vector3 up)
	{
		if (flipRotation)
		{
			rotation = Quaternion.AngleAxis(180f, up) * rotation;
		}
		WarpToPosition(navMeshPosition, rotation);
	}

	/// <summary>
	/// Puts the body somewhere off the nav mesh; WalkTowardsNavMeshPositionIsFinished walks it back
	/// to the nav position.
	/// </summary>
	public void WarpNonNavMesh(Vector3 position, Quaternion rotation)
	{
		m_isOffNavMesh = true;
		m_offNavMeshPosition = position;
		m_offNavMeshRotation = WorldToNavRotation(rotation);
		ApplyToTransform();
	}

	public bool WalkTowardsNavMeshPositionIsFinished()
	{
		if (!m_isOffNavMesh)
		{
			return true;
		}
		Vector3 offset = m_navPosition - m_offNavMeshPosition;
		float distance = offset.magnitude;
		float step = GetSpeed() * Time.deltaTime;
		if (distance <= step)
		{
			m_isOffNavMesh = false;
			ApplyToTransform();
			return true;
		}
		m_offNavMeshPosition += offset / distance * step;
		Vector3 flat = new Vector3(offset.x, 0f, offset.z);
		if (flat.sqrMagnitude > 0.0001f)
		{
			m_offNavMeshRotation = Quaternion.Slerp(m_offNavMeshRotation, Quaternion.LookRotation(flat), Mathf.Clamp01(m_turnSpeed * Time.deltaTime));
		}
		m_avatar.GetAnimation().SetWalking(GetSpeed());
		ApplyToTransform();
		return false;
	}

	public void BlendTo(Vector3 navMeshPosition, float t)
	{
		m_navPosition = Vector3.Lerp(m_navPosition, navMeshPosition, t);
		ApplyToTransform();
	}

	/// <summary>
	/// Turns towards a ship-local direction; height is ignored.
	/// </summary>
	public void RotateTowards(Vector3 direction)
	{
		Vector3 flat = new Vector3(direction.x, 0f, direction.z);
		if (flat.sqrMagnitude > 0.0001f)
		{
			m_navRotation = Quaternion.Slerp(m_navRotation, Quaternion.LookRotation(flat), Mathf.Clamp01(m_turnSpeed * Time.deltaTime));
			ApplyToTransform();
		}
	}

	public void RotateBasedOnNode(Transform node)
	{
		RotateTowards(WorldToNavRotation(node.rotation) * Vector3.forward);
	}

	public void AddMotionVelocityGravity(Vector3 velocity)
	{
		m_motionVelocity += velocity;
	}

	/// <summary>
	/// Only characters outside the ship are moved by this.
	/// </summary>
	public void AddMotionVelocityVacuum(Vector3 velocity)
	{
		if (!IsOnBoardShip())
		{
			m_motionVelocity += velocity;
		}
	}

	/// <summary>
	/// Holds the character against drift for this frame only: 1 cancels it completely.
	/// </summary>
	public void SetAnchoringFactorForFrame(float factor)
	{
		m_anchoringFactor = Mathf.Max(m_anchoringFactor, factor);
	}

	public WalkPath GetWalkPath(Vector3 target)
	{
		return GetWalkPath(target, null, null);
	}

	public WalkPath GetWalkPath(Vector3 target, WalkPath existing)
	{
		return GetWalkPath(target, null, existing);
	}

	/// <summary>
	/// A null area means the character's current area. A target in another area is reached through
	/// the airlock connecting the two; with no such airlock the path is invalid.
	/// </summary>
	public WalkPath GetWalkPath(Vector3 target, NavMeshArea targetArea, WalkPath existing = null)
	{
		if (targetArea == null)
		{
			targetArea = m_navMeshArea;
		}
		if (existing != null && existing.m_isValid && existing.m_target == target && existing.m_targetArea == targetArea && existing.m_fromArea == m_navMeshArea)
		{
			return existing;
		}
		WalkPath path = new WalkPath();
		path.m_target = target;
		path.m_targetArea = targetArea;
		path.m_fromArea = m_navMeshArea;
		if (targetArea == m_navMeshArea || m_navMeshArea == null || targetArea == null)
		{
			path.m_isValid = AddLeg(path, m_navPosition, target, targetArea, null);
		}
		else
		{
			ShipTraversableAirlock airlock = m_navMeshArea.GetAirLockToArea(targetArea);
			if (airlock != null)
			{
				ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
				Vector3 entry = shipSystems.WorldToNavMeshPoint(airlock.GetEntryPosition(m_navMeshArea).position);
				Transform farSide;
				airlock.GetNavMeshArea(m_navMeshArea, out farSide);
				Vector3 exit = shipSystems.WorldToNavMeshPoint(farSide.position);
				path.m_isValid = AddLeg(path, m_navPosition, entry, m_navMeshArea, airlock) && AddLeg(path, exit, target, targetArea, null);
			}
		}
		if (!path.m_isValid)
		{
			path.m_walkPathNodes.Clear();
			path.m_simpleWalkPath.Clear();
		}
		return path;
	}

	private static bool AddLeg(WalkPath path, Vector3 from, Vector3 to, NavMeshArea area, ShipTraversableAirlock airlockAtEnd)
	{
		NavMeshPath navPath = new NavMeshPath();
		if (!NavMesh.CalculatePath(from, to, NavMesh.AllAreas, navPath) || navPath.status == NavMeshPathStatus.PathInvalid)
		{
			return false;
		}
		Vector3[] corners = navPath.corners;
		for (int i = 0; i < corners.Length; i++)
		{
			// The first corner is where the character already is, so only the first leg adds it,
			// as the start of the simple path.
			if (i == 0)
			{
				if (path.m_simpleWalkPath.Count == 0)
				{
					path.m_simpleWalkPath.Add(corners[i]);
				}
				else
				{
					path.m_simpleWalkPath.Add(corners[i]);
					WalkPathNode farSideNode = new WalkPathNode();
					farSideNode.m_position = corners[i];
					farSideNode.m_navMeshArea = area;
					path.m_walkPathNodes.Add(farSideNode);
				}
				continue;
			}
			WalkPathNode node = new WalkPathNode();
			node.m_position = corners[i];
			node.m_navMeshArea = area;
			if (i == corners.Length - 1)
			{
				node.m_airlock = airlockAtEnd;
			}
			path.m_walkPathNodes.Add(node);
			path.m_simpleWalkPath.Add(corners[i]);
		}
		return true;
	}

	public bool WalkTowardsWithThresholdIsFinished(WalkPath path, float threshold, InstructionBase instruction, bool isSoft = false)
	{
		return Walk(path, threshold, instruction, isSoft, null, false, Vector3.zero);
	}

	public bool WalkTowardsWithThresholdIsFinishedDoSoftAvoid(WalkPath path, float threshold, InstructionBase instruction, bool isSoft, SoftAvoider softAvoider)
	{
		return Walk(path, threshold, instruction, isSoft, softAvoider, false, Vector3.zero);
	}

	/// <summary>
	/// Walks the path while facing faceDirection, with the strafing animation. With asFinish the
	/// character is put exactly on the destination once within the threshold.
	/// </summary>
	public bool StrafeWalkRelativeToTarget(WalkPath path, float threshold, Vector3 faceDirection, bool asFinish = true)
	{
		bool finished = Walk(path, threshold, null, false, null, true, faceDirection);
		if (finished && asFinish && path != null && path.m_isValid)
		{
			m_navPosition = path.m_target;
			ApplyToTransform();
		}
		return finished;
	}

	/// <summary>
	/// Steps along offset (ship-local, from the current position) while facing faceDirection.
	/// </summary>
	public void StrafeWalkInDirection(Vector3 offset, Vector3 faceDirection)
	{
		if (!CanWalk())
		{
			return;
		}
		Vector3 flat = new Vector3(offset.x, 0f, offset.z);
		float distance = flat.magnitude;
		if (distance > 0.0001f)
		{
			float step = Mathf.Min(GetSpeed() * Time.deltaTime, distance);
			m_navPosition += flat / distance * step;
			m_avatar.GetAnimation().SetStrafing(Quaternion.Inverse(m_navRotation) * (flat / distance));
		}
		RotateTowards(faceDirection);
		ApplyToTransform();
	}

	private bool CanWalk()
	{
		return m_mode == MovementMode.Internal || m_mode == MovementMode.ExternalLaddering || m_mode == MovementMode.ExternalLandableStation || m_mode == MovementMode.Exit;
	}

	private float GetSpeed()
	{
		return m_walkSpeed * m_speedMultiplier;
	}

	/// <summary>
	/// One frame of walking. True once the character is within threshold of the destination, or
	/// when there is no valid path to walk.
	/// </summary>
	private bool Walk(WalkPath path, float threshold, InstructionBase instruction, bool isSoft, SoftAvoider softAvoider, bool strafe, Vector3 faceDirection)
	{
		if (path == null || !path.m_isValid || path.m_walkPathNodes.Count == 0)
		{
			return true;
		}
		if (!CanWalk())
		{
			return false;
		}
		while (path.m_currentNode < path.m_walkPathNodes.Count - 1)
		{
			WalkPathNode node = path.m_walkPathNodes[path.m_currentNode];
			Vector3 toNode = node.m_position - m_navPosition;
			toNode.y = 0f;
			if (toNode.magnitude > c_nodeReachedDistance)
			{
				break;
			}
			path.m_currentNode++;
			if (node.m_airlock != null)
			{
				// Leaving an inside area marks the character as exiting; the traversal then runs
				// before the walking instruction carries on from the far side.
				if (m_navMeshArea == null || !m_navMeshArea.IsExternalToShip())
				{
					m_mode = MovementMode.Exit;
				}
				m_avatar.GetInstructionRunner().QueueSubAction(new CharacterInstructionTraverseAirlock(m_avatar, node.m_airlock), instruction);
				return false;
			}
		}
		bool isLast = path.m_currentNode == path.m_walkPathNodes.Count - 1;
		Vector3 offset = path.m_walkPathNodes[path.m_currentNode].m_position - m_navPosition;
		offset.y = 0f;
		float distance = offset.magnitude;
		if (isLast && distance <= threshold)
		{
			return true;
		}
		float speed = GetSpeed();
		if (isSoft && isLast)
		{
			speed *= Mathf.Clamp(distance / c_softSlowDistance, 0.2f, 1f);
		}
		Vector3 direction = distance > 0.0001f ? offset / distance : Vector3.zero;
		Vector3 move = direction * Mathf.Min(speed * Time.deltaTime, distance);
		if (softAvoider != null)
		{
			Vector3 push = softAvoider.GetAvoidance() * m_softAvoidStrength * speed * Time.deltaTime;
			push.y = 0f;
			move += push;
		}
		m_navPosition += move;
		if (strafe)
		{
			m_avatar.GetAnimation().SetStrafing(Quaternion.Inverse(m_navRotation) * direction);
			RotateTowards(faceDirection);
		}
		else
		{
			m_avatar.GetAnimation().SetWalking(speed);
			RotateTowards(direction);
		}
		ApplyToTransform();
		return false;
	}

	private void Update()
	{
		// Standing in an open, breached external door blows the character out of the ship.
		if (m_touchingExternalDoor != null && m_mode == MovementMode.Internal && m_touchingExternalDoor.IsOpenWithBreach())
		{
			m_mode = MovementMode.ExternalLoose;
		}
		if (m_motionVelocity != Vector3.zero && m_mode != MovementMode.Locked && m_mode != MovementMode.EscapePod)
		{
			m_navPosition += m_motionVelocity * (1f - Mathf.Clamp01(m_anchoringFactor)) * Time.deltaTime;
			m_motionVelocity *= Mathf.Clamp01(1f - c_motionDrag * Time.deltaTime);
			if (m_motionVelocity.sqrMagnitude < 0.0001f)
			{
				m_motionVelocity = Vector3.zero;
			}
			ApplyToTransform();
		}
		m_anchoringFactor = 0f;
		if (m_mode == MovementMode.Locked)
		{
			FollowLock();
		}
	}

	private void ApplyToTransform()
	{
		// A locked body still shows its walk in from off the nav mesh (boarders entering locked),
		// unless it is held on a transform.
		if ((m_mode == MovementMode.Locked && (m_lockedTo != null || !m_isOffNavMesh)) || m_mode == MovementMode.EscapePod)
		{
			return;
		}
		if (m_isOffNavMesh)
		{
			transform.localPosition = m_offNavMeshPosition;
			transform.localRotation = m_offNavMeshRotation;
		}
		else
		{
			transform.localPosition = m_navPosition;
			transform.localRotation = m_navRotation;
		}
	}
}
