/*
 * Each late update puts this object on the line from the ship toward the copied transform, at a
 * distance remapped through a curve, and copies that transform's rotation.
 */
using UnityEngine;

public class AudioListenerPositionBalancer : MonoBehaviour
{
    [SerializeField]
    Transform m_transformToCopy;
    [SerializeField]
    AnimationCurve m_distanceCurve;
    [SerializeField]
    float m_maxDistanceIn;
    [SerializeField]
    float m_maxDistanceOut;

    void LateUpdate()
    {
        Vector3 shipPos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
        Vector3 diffMaxPos = m_transformToCopy.position - shipPos;
        // With m_maxDistanceIn 100, a point 50 away evaluates the curve at 0.5; farther points
        // clamp to 1.
        float distPositionPercent = Mathf.Clamp01(diffMaxPos.magnitude / m_maxDistanceIn);

        float distNewPos = m_distanceCurve.Evaluate(distPositionPercent) * m_maxDistanceOut;

        Vector3 newPos = shipPos + diffMaxPos.normalized * distNewPos;
        transform.SetPositionAndRotation(newPos, m_transformToCopy.rotation);
    }
}
