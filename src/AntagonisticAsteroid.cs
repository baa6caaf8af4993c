/*
 * Launches one asteroid at the player's ship and manages how big it looks over its life. SetUp
 * must run first: it zeroes the scale node, picks a mesh set and gives the rigidbody a velocity
 * aimed ahead of the ship. After that, Update grows the asteroid in while it is within 300 units
 * of the ship. Once it is farther away, Update runs down a lifetime that shrinks it and then
 * destroys it.
 */
using System;
using JalreFen;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

public class AntagonisticAsteroid : MonoBehaviour
{
	[SerializeField]
	private float m_lifetimeDistant = 5.0f;
	[SerializeField]
	private float m_velocity = 80.0f;
	[SerializeField]
	private float m_velocityInfront = 20.0f;
	[SerializeField]
	private float m_angVel = 10.0f;
	[SerializeField]
	private float m_pushTime = 5.0f;
	[SerializeField]
	private Mesh[] m_meshes;
	[SerializeField]
	private MeshFilter[] m_meshRenderer;
	[SerializeField]
	private int m_meshCount;
	[SerializeField]
	private Rigidbody m_rigidBody;
	[SerializeField]
	private AsteroidDamageCollider m_damageCollider;
	[SerializeField]
	private Transform m_scaleNode;

	private float m_lifetimeCounter;
	private float m_pushCounter;
	private Vector3 m_velocityTarget;
	
	public void SetUp (bool shouldMiss, bool infront)
	{
		m_pushCounter = 0.0f;
		m_lifetimeCounter = m_lifetimeDistant;

		m_scaleNode.localScale = Vector3.zero;

		int index = UnityEngine.Random.Range(0,m_meshCount);
		for(int i=0; i<(m_meshRenderer.Length); ++i)
		{
			// m_meshes is laid out in sets of m_meshRenderer.Length entries, one set per variant;
			// with 3 renderers and index 2 the renderers get meshes 6, 7 and 8.
			m_meshRenderer[i].mesh = m_meshes[(index*m_meshRenderer.Length)+i];
		}

		float vel = infront?m_velocityInfront:m_velocity;

		Vector3 attackTargetPosition = AimingUtils.GetAimAheadTarget(
			transform.position,
			Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position,
			Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity(),
			vel,
			false);

		if(shouldMiss)
		{
			// Moves the aim point 50 units in a random direction so the asteroid passes near the
			// ship instead of hitting it.
			attackTargetPosition = attackTargetPosition + UnityEngine.Random.onUnitSphere * 50.0f;
		}

		Vector3 towards = attackTargetPosition - transform.position;
		// Falls back to a random heading when the aim point is NaN or equals the current position,
		// because normalizing a NaN or zero vector gives no usable direction.
		if (float.IsNaN(towards.x) == false && float.IsNaN(towards.y) == false && float.IsNaN(towards.z) == false
			&& towards.sqrMagnitude > 0.0f)
		{

			m_velocityTarget = towards.normalized * vel;

			m_rigidBody.velocity = m_velocityTarget;
			m_rigidBody.angularVelocity = UnityEngine.Random.insideUnitSphere * m_angVel;
		}
		else
		{
			m_velocityTarget = UnityEngine.Random.onUnitSphere * vel;
			m_rigidBody.velocity = m_velocityTarget;
			m_rigidBody.angularVelocity = UnityEngine.Random.insideUnitSphere * m_angVel;
		}
	}

	private void Update()
	{
		float dist = (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position - transform.position).magnitude;

		if(dist > 300.0f)
		{
			m_lifetimeCounter -= Time.deltaTime;

			// Only the last second of lifetime shows as shrinking: a counter of 0.4 scales the
			// asteroid to 0.4, and it is destroyed once the counter drops below zero.
			if(m_lifetimeCounter < 1.0f)
			{
				m_scaleNode.localScale = Vector3.one * Mathf.Clamp01(m_lifetimeCounter);
			}

			if(m_lifetimeCounter < 0.0f)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			m_pushCounter += Time.deltaTime;
			m_scaleNode.localScale = Vector3.one * Mathf.Clamp01(m_pushCounter);
		}
	}
}
