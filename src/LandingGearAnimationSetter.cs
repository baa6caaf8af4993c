/*
 * Sets the landing gear Animator's "IsExtended" and "InstantRetract" bools. It remembers the last
 * extended state so that OnEnable can restore it, retracting instantly when re-enabled while
 * retracted.
 */
using UnityEngine;

public class LandingGearAnimationSetter : MonoBehaviour
{
    [SerializeField]
    Animator m_landingGearAnimation;

    bool m_isExtended = true;

    public void SetExtended(bool extended)
    {
        m_isExtended = extended;
        m_landingGearAnimation.SetBool("IsExtended", extended);
        // Updating the animator right away applies the new parameters now rather than on the next
        // frame.
        m_landingGearAnimation.Update(Time.deltaTime);

        // Extending clears InstantRetract, so the next retraction animates instead of snapping.
        if (extended)
        {
            m_landingGearAnimation.SetBool("InstantRetract", false);
        }
    }

    void OnEnable()
    {
        m_landingGearAnimation.SetBool("IsExtended", m_isExtended);
        if (!m_isExtended)
        {
            m_landingGearAnimation.SetBool("InstantRetract", true);
        }
        else
        {
            m_landingGearAnimation.SetBool("InstantRetract", false);
        }
        m_landingGearAnimation.Update(Time.deltaTime);
    }
}
