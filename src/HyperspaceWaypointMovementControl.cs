/*
 * Moves a deployed gate into place in two timed phases and reports the outcome through events.
 * DoDeploy reparents it under the current area's spawning hierarchy, lifts it m_lerpUpDist along
 * its forward while turning it so its old up becomes forward, then blends to the target's pose. It
 * then snaps exactly onto the target and raises OnDeployGateSuccess. DoDestroy plays an explosion,
 * destroys the object and raises OnDeployGateFailure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HyperspaceWaypointMovementControl : MonoBehaviour
{
    [SerializeField] private float m_lerpUpTime = 0.0f;
    [SerializeField] private float m_lerpUpDist = 0.0f;
    [SerializeField] private float m_lerpToPointTime = 0.0f;

    private Vector3 m_velocity;

    public event System.Action OnDeployGateSuccess;
    public event System.Action OnDeployGateFailure;
    
    #region Deployment

    public void DoDeploy(Transform target)
    {
        StartCoroutine(DoMovement(target));
    }

    public void DoDestroy()
    {
        JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(CommonObjectPoolReferences.ExplosionType.Medium, transform.position, 1.0f);
        Destroy(gameObject);

        if (OnDeployGateFailure != null) { OnDeployGateFailure(); }
    }

    private IEnumerator DoMovement(Transform target)
    {
        transform.parent = AreaManager.Instance.GetCurrentSpawningHierarchy(false);

        float time = 0.0f;
        Vector3 initialPos = transform.position;
        Quaternion initialRot = transform.rotation;

        Vector3 targetPos = transform.position + (transform.forward * m_lerpUpDist);
        Quaternion targetRot = Quaternion.LookRotation(transform.up, transform.forward);

        // time advances after the yield, so the first frame uses 0; a zero duration skips the loop
        // and the snap below places the gate at once.
        while (time < m_lerpUpTime)
        {
            transform.SetPositionAndRotation(Vector3.Lerp(initialPos, targetPos, time / m_lerpUpTime), Quaternion.Lerp(initialRot, targetRot, time / m_lerpUpTime));
            yield return null;
            time += Time.deltaTime;
        }

        transform.SetPositionAndRotation(targetPos, targetRot);

        time = 0.0f;
        initialPos = transform.position;
        initialRot = transform.rotation;

        while (time < m_lerpToPointTime)
        {
            // The target's position and rotation are read every frame, so a moving target is
            // followed.
            transform.SetPositionAndRotation(Vector3.Lerp(initialPos, target.position, time / m_lerpToPointTime), Quaternion.Lerp(initialRot, target.rotation, time / m_lerpToPointTime));
            yield return null;
            time += Time.deltaTime;
        }

        transform.SetPositionAndRotation(target.position, target.rotation);

        if (OnDeployGateSuccess != null) { OnDeployGateSuccess(); }
    }

    #endregion
}
