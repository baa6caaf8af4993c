/*
 * Fires its event on the first frame the grabbable object is on board the ship. With m_fireOnce
 * off, it rearms when the object leaves, so each new boarding fires again.
 */
using UnityEngine;

public class MissionEventObjectTractored : MissionEvent
{
    [SerializeField]
    private TractorBeamGrabbableObject m_object;

    [SerializeField]
    private bool m_fireOnce = true;

    private bool m_isTractored;

    private void Update()
    {
        if(!m_isTractored){
            if (m_object.IsOnBoardShip()){
                m_isTractored = true;
                TriggerEvent();
            }
        }
        else
        {
            if (!m_fireOnce)
            {
                if (!m_object.IsOnBoardShip())
                {
                    m_isTractored = false;
                }
            }
        }
    }
}
