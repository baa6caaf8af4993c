/*
 * Turns a set of objects on and off by their distance from the player ship. An object is active
 * when it is at least m_minDistance and under m_maxDistance away. Start sets the first states
 * through Init, and Update rechecks them every frame with SetActiveFast.
 */
using UnityEngine;

/// <summary>
/// This script is responsible for setting other objects active when the player gets near
/// </summary>
public class SetActiveAtPlayerDistance : MonoBehaviour
{
    [SerializeField]
    private SetActiveWrapper[] m_objects;
    [SerializeField]
    private float              m_minDistance;
    [SerializeField]
    private float              m_maxDistance = 500.0f;

    private Transform      m_playerTransform; 

    private void Start()
    {
        m_playerTransform = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform;
        foreach (var item in m_objects)
        {
            var distance = Vector3.Distance(m_playerTransform.position, item.transform.position );
            // With bounds of 0 and 500, an object exactly 500 units away is inactive because the
            // upper bound is exclusive.
            item.Init( distance >= m_minDistance && distance < m_maxDistance );
        }
    }

    private void Update()
    {
        foreach (var item in m_objects)
        {
            var distance = Vector3.Distance(m_playerTransform.position, item.transform.position);
            item.SetActiveFast(distance >= m_minDistance && distance < m_maxDistance);
        }
    }
}
