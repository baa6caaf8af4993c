/*
 * Books an alignment slot in the constructor, then holds the ship at that slot's offset around the
 * navigation object, matching the booking object's measured velocity and forward. DoCancel,
 * DoFinish and OnRunnerDisabled all return the booking. Nulling the field after the first return
 * stops any later path from returning it twice, and Run then finishes.
 */
using UnityEngine;

public class NavigationInstructionOccupySlotBookedAlignment : NavigationInstructionBase
{
    private ShipAlignmentSlotBooking m_slotBooking;
    private ShipAlignmentSlotBooking.ShipAlignment m_bookedAlignment;
    private Vector3 m_lastPosition;

    public NavigationInstructionOccupySlotBookedAlignment(ShipSystems playerShip, NavigationObject relatedObject, ShipAlignmentSlotBooking slotBooking) : base(playerShip, relatedObject)
    {
        m_slotBooking = slotBooking;
        // The booking is taken at construction, not in DoBegin, so the slot is held from the
        // moment the instruction exists.
        m_bookedAlignment = m_slotBooking.BookShipAlignment();
        m_lastPosition = slotBooking.transform.position;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        if(m_bookedAlignment != null)
        {
            m_slotBooking.ReturnAlignment(m_bookedAlignment);
            m_bookedAlignment = null;
        }
    }

    public override void DoBegin()
    {
        
    }

    public override void DoFinish()
    {
        if(m_bookedAlignment != null)
        {
            m_slotBooking.ReturnAlignment(m_bookedAlignment);
            m_bookedAlignment = null;
        }
    }

    public override void OnRunnerDisabled()
    {
        if(m_bookedAlignment != null)
        {
            m_slotBooking.ReturnAlignment(m_bookedAlignment);
            m_bookedAlignment = null;
        }
    }

    public override InstructionBaseRunResult Run()
    {
        // A null booking, including one already returned by OnRunnerDisabled, ends the instruction
        // on the next call.
        if(m_bookedAlignment == null || m_slotBooking == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // Velocity is estimated from movement since the last call. For example, 0.5 units in 0.02
        // seconds gives 25 units per second. m_lastPosition starts at the booking's position at
        // construction.
        Vector3 velocity = (m_slotBooking.transform.position - m_lastPosition) / Time.deltaTime;

        // MultiplyVector turns the local offset into a world vector without adding translation,
        // and the navigation object's position is then added. The second distance argument grows
        // with the offset: an offset of length 10 gives 35.
        GetPlayerShip().GetMotionController().DoAlign(GetNavigationObject().transform.position + GetNavigationObject().transform.localToWorldMatrix.MultiplyVector(m_bookedAlignment.m_offset), velocity, 15.0f, m_bookedAlignment.m_offset.magnitude + 25.0f, m_slotBooking.transform.forward);
        m_lastPosition = m_slotBooking.transform.position;
        return InstructionBaseRunResult.IsStillRunning;
    }
}
