/*
 * Keeps a line from the beam origin to the target while hacking, updating both ends every frame;
 * StopHacking hides the line and clears the target.
 */
using UnityEngine;

public class CharacterHackBeamAttack : MonoBehaviour
{
    [SerializeField]
    private Transform m_beamOrigin;
    [SerializeField]
    private LineRenderer m_hackBeam;

    private Transform m_currentTarget;

    public void StartHacking(Transform target)
    {
        m_hackBeam.gameObject.SetActive(true);
        m_currentTarget = target;
    }

    public void StopHacking()
    {
        m_hackBeam.gameObject.SetActive(false);
        m_currentTarget = null;
    }

    void Update()
    {
        if (m_currentTarget != null)
        {
            m_hackBeam.SetPosition(0, m_beamOrigin.position);
            m_hackBeam.SetPosition(1, m_currentTarget.position);
        }
    }
}
