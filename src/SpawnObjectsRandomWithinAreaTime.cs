/*
 * Spawns pooled prefabs at random times and random positions inside, or on the surface of, a box
 * or ellipsoid around this object, until the summed waits reach m_totalTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnObjectsRandomWithinAreaTime : MonoBehaviour
{
	[SerializeField] private GameObject[] m_prefabs;
	[SerializeField] private Vector3 m_radius;
	[SerializeField] private bool m_isSquare;
	[SerializeField] private float m_minTimeBetween;
	[SerializeField] private float m_maxTimeBetween;
	[SerializeField] private float m_totalTime;
	[SerializeField] private bool m_spawnOnEdgesOnly;

	private List<int> m_orPrefabs = new List<int>();

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(transform.position, m_radius);
	}

	private IEnumerator Start ()
	{
		foreach (GameObject prefab in m_prefabs)
		{
			// Instance IDs are cached in prefab order, so each index pairs a prefab with its pool
			// key.
			m_orPrefabs.Add (prefab.GetInstanceID ());
		}

		float summedTime = 0f;

		while (summedTime < m_totalTime)
		{
			float rnd = UnityEngine.Random.Range (m_minTimeBetween, m_maxTimeBetween);

			// With both delays at zero the loop would never advance time, so spawning stops.
			if (m_minTimeBetween == 0f && m_maxTimeBetween == 0f)
			{
				break;
			}

			yield return new WaitForSeconds (rnd);

			summedTime += rnd;

			Vector3 offset = m_isSquare ? new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) : UnityEngine.Random.insideUnitSphere;

			if (m_spawnOnEdgesOnly)
			{
				offset = UnityEngine.Random.onUnitSphere;

				if (m_isSquare)
				{
					// Dividing by the largest component pushes a sphere point onto the cube
					// surface; for example, (0.6, 0.8, 0) becomes (0.75, 1, 0).
					float maxOffsetComponent = Mathf.Max (new float[]{ Mathf.Abs (offset.x), Mathf.Abs (offset.y), Mathf.Abs (offset.z) });
					
					if (maxOffsetComponent != 0)
					{
						offset = offset / maxOffsetComponent;
					}
				}
			}

			// m_radius holds full extents, so halving the offset keeps it inside the gizmo box.
			offset = new Vector3 (offset.x * m_radius.x, offset.y * m_radius.y, offset.z * m_radius.z) * 0.5f;

			int prefabIdx = UnityEngine.Random.Range(0, m_prefabs.Length);

			GameObject newObject = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(m_prefabs[prefabIdx], m_orPrefabs[prefabIdx]);

			newObject.transform.parent = transform;
			newObject.transform.localPosition = (offset);
		}
	}
}
