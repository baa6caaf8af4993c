/*
 * Each frame places this object relative to the current area's main environmental object. The base
 * is either the average of the area's central points or the ship's position. Optionally the main
 * object's position is reduced to its direction at a fixed distance.
 */
using UnityEngine;


public class TrackPositionToAreaMainObject : MonoBehaviour
{
    [SerializeField]
    private bool m_offsetToAreaCentre;

    [SerializeField]
    private bool m_doScaleDistance;

    [SerializeField]
    private float m_distanceScale;

    private void Update()
    {
        Vector3 mainObjectPosition = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetMainEnvironmentalObject().transform.position;

        if(m_doScaleDistance)
        {
            // Keeps only the direction: a main object at (0, 0, 2000) with a scale of 500 gives
            // (0, 0, 500).
            mainObjectPosition = m_distanceScale * mainObjectPosition.normalized;
        }

        if (m_offsetToAreaCentre)
        {
            Vector3 position = Vector3.zero;
            foreach(Vector3 p in JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetCentralPoint())
            {
                position += p;
            }
            // Mean of the central points, e.g. (0, 0, 0) and (10, 0, 0) give (5, 0, 0).
            position /= JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetCentralPoint().Length;
            transform.position = position + mainObjectPosition;
        }
        else
        {
            transform.position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position + mainObjectPosition;
        }
    }
}
