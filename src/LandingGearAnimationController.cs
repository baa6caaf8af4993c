/*
 * Swaps the ship's landing legs between a real object parented here and a fake one. Takeoff
 * retracts the gear and switches to the fake legs after ten seconds, while landing restores the
 * real legs and replays the extend animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LandingGearAnimationController : MonoBehaviour
{
    [SerializeField]
    LandingGearAnimationSetter m_landingGearAnimation;

    [SerializeField]
    GameObject m_realLandingLegs;

    [SerializeField]
    GameObject m_fakeLandingLegs;

    void SwitchToReal()
    {
        // Cancels a pending SwitchToFakeInTime, so landing during the takeoff wait keeps the real
        // legs.
        StopAllCoroutines();

        // SwitchToFake detaches the real legs, so they are reparented and their local pose is
        // reset here.
        m_realLandingLegs.transform.parent = transform;
        m_realLandingLegs.transform.localPosition = Vector3.zero;
        m_realLandingLegs.transform.localRotation = Quaternion.identity;
        m_realLandingLegs.SetActive(true);
        m_fakeLandingLegs.SetActive(false);
    }

    void SwitchToFake()
    {
        m_realLandingLegs.transform.parent = null;
        m_realLandingLegs.SetActive(false);

        m_fakeLandingLegs.SetActive(true);
    }

    void Awake()
    {
        SwitchToReal();
        m_landingGearAnimation.SetExtended(true);
    }

    public void PlayTakeOff()
    {
        m_landingGearAnimation.SetExtended(false);
        StartCoroutine(SwitchToFakeInTime(10.0f));
    }

    IEnumerator SwitchToFakeInTime(float time)
    {
        yield return new WaitForSeconds(time);
        SwitchToFake();
    }

    public void PlayLanding()
    {
        // Each SetExtended call updates the animator immediately, so going retracted and then
        // extended makes it evaluate the retracted state before extending.
        m_landingGearAnimation.SetExtended(false);
        SwitchToReal();
        m_landingGearAnimation.SetExtended(false);
        m_landingGearAnimation.SetExtended(true);
    }
}
