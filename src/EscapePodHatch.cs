/*
 * Inner pod hatch: open from Start, closed and registered with the outer hatch on StartLaunch,
 * reopened and unregistered on CancelLaunch.
 */
using UnityEngine;

public class EscapePodHatch : MonoBehaviour
{
    [SerializeField]
    private Animator m_hatchAnimator;

    [SerializeField]
    private EscapePodExternalHatch m_externalHatch;

    private void Start()
    {
        m_hatchAnimator.SetBool("IsOpen", true);
    }
    public void StartLaunch()
    {
        m_hatchAnimator.SetBool("IsOpen", false);
        m_externalHatch.SetLaunching(this);
    }

    public void CancelLaunch()
    {
        m_hatchAnimator.SetBool("IsOpen", true);
        m_externalHatch.CancelLaunch(this);
    }
}
