/*
 * A probe deployed by releasing it from the tractor beam away from the ship. In the target area it
 * becomes ungrabbable, waits a launch delay, shows its ejected hierarchy and flies toward a point
 * offset from the ship. It then activates its scan hierarchy and raises OnScanComplete. Released
 * outside the target area, it stays grabbable.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using Common;
using JalreFen;

public class QuadrantMappingProbe : MonoBehaviour
{
    [SerializeField]
    private AreaData m_targetArea;

    [SerializeField]
    private TractorBeamGrabbableObject m_grabbable;

    [SerializeField]
    private GameObject m_scanInitiateHierarchy;

    [SerializeField]
    private GameObject m_ejectedHierarchy;

    [SerializeField]
    private Vector3 m_positionToTravelRelativeToShip;

    [SerializeField]
    private float m_launchDelay;

    [SerializeField]
    private float m_travelTime;

    [SerializeField]
    private AnimationCurve m_accelerationCurve;

    public event Action OnScanComplete;

    private void Start()
    {
        this.m_grabbable.OnTractorBeamRelease += new Action<bool>(this.CheckDeploy);
    }

    private void CheckDeploy(bool onBoardShip)
    {
        // A release onto the ship changes nothing.
        if (!onBoardShip)
        {
            if (Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == this.m_targetArea)
            {
                this.m_grabbable.SetGrabbable(false, false);
                base.StartCoroutine(this.DoScan());
            }
            else
            {
                this.m_grabbable.SetGrabbable(true, false);
            }
        }
    }

    private IEnumerator DoScan()
    {
        yield return new WaitForSeconds(this.m_launchDelay);
        this.m_ejectedHierarchy.SetActive(true);
        Vector3 initialPos = transform.position;
        for (float timer = 0f; timer < this.m_travelTime; timer += Time.deltaTime)
        {
            // The destination is recomputed every frame from the ship's position, so the probe
            // follows the ship while it moves.
            Vector3 targetPos = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position + this.m_positionToTravelRelativeToShip;
            // The curve maps normalized time to interpolation progress. Example: with a travel
            // time of 4 s, at timer 1 the curve is evaluated at 0.25.
            transform.position = Vector3.Lerp(initialPos, targetPos, this.m_accelerationCurve.Evaluate(timer / this.m_travelTime));
            yield return null;
        }
        this.m_scanInitiateHierarchy.CustomActivate(true, null, null);
        if (OnScanComplete != null)
        {
            OnScanComplete();
        }
        yield break;
    }
}
