/*
 * A tractor-beam release outside the ship starts the drone, but only in m_targetArea. It becomes
 * ungrabbable and shows its active hierarchy, and from then on Update flies it forward while
 * turning toward a fixed heading. A release in any other area only shows the wrong-area hierarchy.
 */
using UnityEngine;

public class AntimatterHarvestingDrone : MonoBehaviour
{
    [SerializeField]
    private TractorBeamGrabbableObject m_tractorGrabbable;

    [SerializeField]
    private GameObject m_activeHierarchy;

    [SerializeField]
    private GameObject m_wrongAreaHierarchy;

    [SerializeField]
    private AreaData m_targetArea;

    [SerializeField]
    private float m_maxSpeed;

    [SerializeField]
    private float m_acceleration;

    [SerializeField]
    private float m_rotateSpeedDegreesPerSecond;

    /// <summary>
    /// Starts at zero and rises by m_acceleration per second until it reaches m_maxSpeed.
    /// </summary>
    private float m_currentSpeed;

    private bool m_flyTowardPulsar = false;

    private void Start()
    {
        m_tractorGrabbable.OnTractorBeamRelease += OnReleased;
    }

    void OnReleased(bool onBoardShip)
    {
        if (!onBoardShip)
        {
            if (AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() == m_targetArea)
            {
                m_tractorGrabbable.SetGrabbable(false, false);
                m_flyTowardPulsar = true;
                m_activeHierarchy.SetActive(true);
            }
            else
            {
                m_wrongAreaHierarchy.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if (m_flyTowardPulsar)
        {
            var shipPos = ContextControl.Instance.GetShipSpawner().GetShipSystems().transform.position;
            // Only the direction of the main environmental object from the world origin is used,
            // not its distance.
            var suns = AreaManager.Instance.GetCurrentAreaInformation().GetMainEnvironmentalObject().transform.position.normalized;
            // The drone-to-ship offset is added to that direction scaled by 100000, so the far
            // term dominates. A ship 1000 units away tilts the heading by well under a degree.
            var newDir = (shipPos - transform.position + 100000.0f * suns).normalized;

            // Movement uses the current forward and last frame's speed, before this frame's turn
            // and speed-up are applied.
            transform.position += transform.forward * m_currentSpeed * Time.deltaTime;
            // Turning is capped at m_rotateSpeedDegreesPerSecond times the frame time in degrees,
            // so the drone curves toward newDir rather than snapping.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(newDir), m_rotateSpeedDegreesPerSecond * Time.deltaTime);
            m_currentSpeed = Mathf.Min(m_currentSpeed + m_acceleration * Time.deltaTime, m_maxSpeed);

        }
    }
}
