/*
 * Chooses and holds a target for its owner from OnBoardTargetManager's list for m_searchForTeam.
 * UpdateTarget picks the nearest visible target that is not stealthed, favouring the current one,
 * and briefly keeps a current target it cannot see. That call also adds Time.deltaTime to the
 * unseen timer, so its timings assume one call per frame. HasLineOfSight reports whether the last
 * check could see the current target.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardTargetFinder : MonoBehaviour
{
    [SerializeField] private OnBoardTarget.TargetTeam m_searchForTeam;

    [SerializeField] private LayerMask m_visibilityLayer;

    private OnBoardTarget m_currentTarget;

    /// <summary>
    /// Zero means the current target was visible at the last check. The timer grows while the
    /// target is hidden.
    /// </summary>
    private float m_timeSinceSeen = 0.0f;

    private Vector3 m_lastKnownTargetPosition;

    private bool m_ignoreSeated;

    public void SetIgnoreSeated(bool ignore)
    {
        m_ignoreSeated = ignore;
    }

    public void UpdateTarget()
    {
        List<OnBoardTarget> potentialTargets = JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(m_searchForTeam);

        if (m_currentTarget != null && m_currentTarget.IsStealthed())
        {
            m_currentTarget = null;
        }

        float minDistance = float.MaxValue;
        OnBoardTarget closestTarget = null;
        foreach (OnBoardTarget potentialTarget in potentialTargets)
        {
            if (!potentialTarget.IsStealthed())
            {
                Vector3 directionToTarget = potentialTarget.transform.position - transform.position;

                float distanceToTarget = directionToTarget.magnitude;

                float distanceBias = 1.0f;

                // The bias only affects the comparison, and minDistance always stores the real
                // distance. For example, with a best-so-far of 8, the current target at 10
                // compares as 7.5 and takes over.
                if (potentialTarget == m_currentTarget)
                {
                    distanceBias = 0.75f;
                }

                if (distanceToTarget * distanceBias < minDistance)
                {
                    Vector3 rayOrigin = transform.position + (transform.up * 0.5f);

                    // A hit on the visibility layer means something blocks the straight line to
                    // the target.
                    bool enemyHit = Physics.Raycast(rayOrigin, directionToTarget.normalized, out RaycastHit enemyHitInfo, distanceToTarget, m_visibilityLayer);

                    bool playerHit = true;

                    CharacterInMissionController inMissionController = potentialTarget.GetAvatar().GetInMissionController();

                    // For a character seated at any station other than an escape pod, a second ray
                    // checks the station's interaction point, raised by 0.5. The target counts as
                    // visible if either ray is clear. m_ignoreSeated skips this second ray.
                    if (!m_ignoreSeated && inMissionController != null && inMissionController.GetCurrentStation() != null && inMissionController.GetCurrentStation().GetStationType() != ShipStations.StationType.EscapePod)
                    {
                        Vector3 toStation = inMissionController.GetCurrentStation().GetInteractionStartPosition(transform.position).transform.position + (transform.up * 0.5f) - rayOrigin;

                        playerHit = Physics.Raycast(rayOrigin, toStation.normalized, out RaycastHit playerHitInfo, toStation.magnitude, m_visibilityLayer);
                    }    

                    if (!enemyHit || !playerHit)
                    {
                        minDistance = (potentialTarget.transform.position - transform.position).magnitude;

                        closestTarget = potentialTarget;
                    }
                    else if (potentialTarget == m_currentTarget && m_timeSinceSeen < 2.0f)
                    {
                        minDistance = (potentialTarget.transform.position - transform.position).magnitude;

                        closestTarget = potentialTarget;
                    }
                }
            }
        }

        // Switching to a different target, including to null, restarts the unseen timer.
        if (m_currentTarget != closestTarget)
        {
            m_currentTarget = closestTarget;
            m_timeSinceSeen = 0.0f;
        }

        if (m_currentTarget != null)
        {
            // This follow-up check starts 0.15 to the right of the selection ray's origin. It runs
            // the seated-station ray whatever m_ignoreSeated is set to.
            Vector3 rayOrigin = transform.position + transform.up * 0.5f + transform.right * 0.15f;

            Vector3 directionToTarget = m_currentTarget.transform.position - transform.position;

            bool enemyHit = Physics.Raycast(rayOrigin, directionToTarget.normalized, directionToTarget.magnitude, m_visibilityLayer);

            bool playerHit = true;

            CharacterInMissionController inMissionController = m_currentTarget.GetAvatar().GetInMissionController();

            if (inMissionController != null && inMissionController.GetCurrentStation() != null && inMissionController.GetCurrentStation().GetStationType() != ShipStations.StationType.EscapePod)
            {
                Vector3 toStation = inMissionController.GetCurrentStation().GetInteractionStartPosition(transform.position).transform.position + (transform.up * 0.5f) - rayOrigin;

                playerHit = Physics.Raycast(rayOrigin, toStation.normalized, toStation.magnitude, m_visibilityLayer);
            }

            if (!enemyHit || !playerHit)
            {
                m_timeSinceSeen = 0.0f;
            }
            else
            {
                m_timeSinceSeen += Time.deltaTime;

                // More than 3 seconds unseen drops the target entirely.
                if (m_timeSinceSeen > 3.0f)
                {
                    m_currentTarget = null;
                }
            }
        }
    }

    public bool HasLineOfSight()
    {
        // Exact comparison with zero works because the timer is reset by assigning 0.0f.
        return m_timeSinceSeen == 0.0f && m_currentTarget != null;
    }

    public OnBoardTarget GetCurrentTarget()
    {
        return m_currentTarget;
    }
}
