/*
 * On enable, moves m_rootTransform to a random point inside a sphere around the current area's
 * central point. When the area has several central points, one is chosen by m_positioningType and
 * the smaller radius m_radius[1] is used; otherwise m_radius[0] around the only point.
 */
using UnityEngine;

public class PlaceObjectWithinSectorCentre : MonoBehaviour
{
    enum PositioningType
    {
        Any,
        NearToPlayer,
        FurtherFromPlayer
    }

    [SerializeField]
    private Transform m_rootTransform;

    /// <summary>
    /// Index 0 is used with a single central point, index 1 with several, so the array needs at
    /// least two entries.
    /// </summary>
    [SerializeField]
    private float[] m_radius = new float[]{550.0f, 300.0f};

    [SerializeField]
    private PositioningType m_positioningType;

    private void OnEnable()
    {
        var centrePoints = AreaManager.Instance.GetCurrentAreaInformation().GetCentralPoint();
        // Any chooses among all points, but Near and Further compare only the first two.
        if (centrePoints.Length > 1)
        {
            Vector3 finalCentre = Vector3.zero;
            var playerPos = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform.position;
            switch (m_positioningType)
            {
                case PositioningType.Any:
                    finalCentre = centrePoints[Random.Range(0, centrePoints.Length)];
                    break;
                case PositioningType.FurtherFromPlayer:
                    // The comparison is strict, so at equal distances Further picks index 1 and
                    // Near picks index 0.
                    if((centrePoints[0] - playerPos).magnitude > (centrePoints[1] - playerPos).magnitude)
                    {
                        finalCentre = centrePoints[0];
                    }
                    else
                    {
                        finalCentre = centrePoints[1];
                    }
                    break;
                case PositioningType.NearToPlayer:
                    if ((centrePoints[0] - playerPos).magnitude > (centrePoints[1] - playerPos).magnitude)
                    {
                        finalCentre = centrePoints[1];
                    }
                    else
                    {
                        finalCentre = centrePoints[0];
                    }
                    break;
            }

            // With the defaults, the result lies anywhere within 300 units of the chosen centre.
            var position = Random.insideUnitSphere * m_radius[1];
            position += finalCentre;

            m_rootTransform.position = position;
        }
        else
        {
            var position = Random.insideUnitSphere * m_radius[0];
            // Requires at least one central point; the position lies within 550 units with the
            // defaults.
            position += centrePoints[0];

            m_rootTransform.position = position;
        }
    }

}
