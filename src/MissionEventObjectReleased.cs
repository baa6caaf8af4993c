/*
 * Fires its event when the grabbable object, after having been seen on board the ship, is no
 * longer on board. By default this happens once; with m_onlyFireOnce off, every on-board-then-off
 * cycle fires.
 */
using UnityEngine;

public class MissionEventObjectReleased : MissionEvent
{
    [SerializeField]
    private TractorBeamGrabbableObject m_object;

    [SerializeField]
    private bool m_onlyFireOnce = true;

    private bool m_didFire;
    private bool m_wasTractored;

    private void Update()
    {
        if (!m_didFire)
        {
            if (m_wasTractored)
            {
                if (!m_object.IsOnBoardShip())
                {
                    m_didFire = true;
                    TriggerEvent();
                }
            }
            else
            {
                if (m_object.IsOnBoardShip())
                {
                    m_wasTractored = true;
                }
            }
        }

        // Both flags clear in the same frame the event fires, so the next firing again needs the
        // object seen on board first.
        if(!m_onlyFireOnce){
            if (m_didFire)
            {
                m_didFire = false;
                m_wasTractored = false;
            }
        }
    }
}
