/*
 * Opens the shared outer escape-pod hatch while at least one inner hatch has a launch pending,
 * closing it about seven seconds after the latest request unless cancelled sooner. Each
 * EscapePodHatch registers through SetLaunching and CancelLaunch, and Update ages the entries and
 * drives the animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class EscapePodExternalHatch : MonoBehaviour
{
    public class EscapePodLaunch
    {
        public EscapePodHatch m_fromHatch;
        public float m_timer;
    }

    [SerializeField]
    private Animator m_hatchAnimator;

    private List<EscapePodLaunch> m_allLaunches = new List<EscapePodLaunch>();
    private bool m_hatchIsOpen = false;

    /// <summary>
    /// At most one entry per inner hatch: a repeat request only resets its timer to 7 seconds.
    /// </summary>
    public void SetLaunching(EscapePodHatch eph)
    {
        foreach (var l in m_allLaunches)
        {
            if (l.m_fromHatch == eph)
            {
                l.m_timer = 7.0f;
                return;
            }
        }
        EscapePodLaunch newLaunch = new EscapePodLaunch();
        newLaunch.m_fromHatch = eph;
        newLaunch.m_timer = 7.0f;
        m_allLaunches.Add(newLaunch);
    }

    public void CancelLaunch(EscapePodHatch eph)
    {
        EscapePodLaunch foundLaunch = null;
        foreach (var l in m_allLaunches)
        {
            if (l.m_fromHatch == eph)
            {
                foundLaunch = l;
            }
        }
        if (foundLaunch != null)
        {
            m_allLaunches.Remove(foundLaunch);
        }
    }

    private void Update()
    {
        // Expired entries are collected first because removing from the list inside its own
        // foreach would throw.
        List<EscapePodLaunch> toRemove = new List<EscapePodLaunch>();
        foreach (var l in m_allLaunches)
        {
            l.m_timer -= Time.deltaTime;
            if (l.m_timer < 0.0f)
            {
                toRemove.Add(l);
            }
        }
        foreach (var r in toRemove)
        {
            m_allLaunches.Remove(r);
        }
        bool desiredHatchState = m_allLaunches.Count > 0;
        // The animator bool is written only when the desired state changes.
        if (m_hatchIsOpen != desiredHatchState)
        {
            m_hatchAnimator.SetBool("IsOpen", desiredHatchState);
            m_hatchIsOpen = desiredHatchState;
        }
    }
}
