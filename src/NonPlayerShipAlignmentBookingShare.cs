/*
 * Holds one ship alignment booking and returns it to the alignment booking of the spawner's ship
 * systems when disabled or destroyed. ReturnCurrentAlignment clears the field after returning the
 * booking, so whichever of OnDisable and OnDestroy runs second does nothing.
 */
using UnityEngine;

public class NonPlayerShipAlignmentBookingShare : MonoBehaviour
{
    private ShipAlignmentSlotBooking.ShipAlignment m_currentAlignment;

    public ShipAlignmentSlotBooking.ShipAlignment GetCurrentAlignment()
    {
        return m_currentAlignment;
    }

    public void SetCurrentAlignment(ShipAlignmentSlotBooking.ShipAlignment sa)
    {
        m_currentAlignment = sa;
    }

    private void OnDestroy()
    {
        ReturnCurrentAlignment();
    }

    private void OnDisable()
    {
        ReturnCurrentAlignment();
    }

    public void ReturnCurrentAlignment()
    {
        if (m_currentAlignment != null)
        {
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking().ReturnAlignment(m_currentAlignment);
            m_currentAlignment = null;
        }
    }
}
