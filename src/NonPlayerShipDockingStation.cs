/*
 * Docking point for AI ships. It supplies a parent transform and a soft collider, and plays a
 * docking animation that calls back when it ends. Update polls the animation each frame and
 * invokes the stored callback once it stops playing. The callback is invoked without a null check.
 */
using UnityEngine;

public class NonPlayerShipDockingStation : MonoBehaviour
{
    [SerializeField] private Transform m_shipParentTransform = null;
    [SerializeField] private Animation m_animation = null;
    [SerializeField] private SoftCollider m_softCollider = null;

    private bool m_isAnimating;
    private System.Action m_onCompleteCallback;

    public SoftCollider GetSoftCollider()
    {
        return m_softCollider;
    }

    public Transform GetParentTransform()
    {
        return m_shipParentTransform;
    }

    /// <summary>
    /// Rewinds the animation to its start without changing the animating flag.
    /// </summary>
    public void ResetDockingAnimation()
    {
        m_animation.Rewind();
    }

    public void DoDockingAnimation(System.Action onCompleteCallback)
    {
        m_isAnimating = true;
        m_onCompleteCallback = onCompleteCallback;

        m_animation.Play();
    }

    private void Update()
    {
        if (m_isAnimating)
        {
            if (!m_animation.isPlaying)
            {
                m_isAnimating = false;
                m_onCompleteCallback();
            }
        }
    }
}
