/*
 * Keeps this object at its starting position plus the ship's position, read afresh each frame, so
 * it follows the ship.
 */
using UnityEngine;


public class TrackOffsetToPlayer : MonoBehaviour
{
    private Vector3 m_initialPosition;

    private void Start()
    {
        m_initialPosition = transform.position;
    }

    private void Update()
    {
        transform.position = m_initialPosition + JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
    }
}
