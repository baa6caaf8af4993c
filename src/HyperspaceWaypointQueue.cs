/*
 * Queues jump requests at one waypoint so that only one request uses it at a time. BookWaypoint
 * appends a request and makes the head Ready. Each request then moves from Queued through Ready,
 * Charging and Charged to Complete via its Signal methods, which act only from the expected prior
 * state and copy Charging, Charged and Available onto the waypoint. UpdateQueue must be polled to
 * drop a finished head and ready the next request.
 */
using System.Collections.Generic;
using UnityEngine;


public class HyperspaceWaypointQueue
{
    private HyperspaceWaypoint m_owner;

    List<HyperspaceRequest> m_requests = new List<HyperspaceRequest>();

    public HyperspaceWaypointQueue(HyperspaceWaypoint owner)
    {
        m_owner = owner;
    }

    public HyperspaceRequest BookWaypoint()
    {
        HyperspaceRequest newRequest = new HyperspaceRequest(m_owner);
        m_requests.Add(newRequest);
        // SignalReady changes only a Queued request, so calling it on a head that is already
        // further along has no effect.
        m_requests[0].SignalReady();
        return newRequest;
    }

    public void UpdateQueue()
    {
        if(m_requests.Count > 0)
        {
            // Removes at most one request per call. With A, a cancelled B and C queued, the call
            // after A completes drops A and readies B, which stays Complete; the next call drops B
            // and readies C.
            if(m_requests[0].GetState() == HyperspaceRequest.State.Complete)
            {
                m_requests.RemoveAt(0);
                if(m_requests.Count > 0)
                {
                    m_requests[0].SignalReady();
                }
            }
        }
    }

    public class HyperspaceRequest
    {
        public enum State { Queued, Ready, Charging, Charged, Complete }
        private State m_state = State.Queued;
        private HyperspaceWaypoint m_startPoint;

        public HyperspaceRequest(HyperspaceWaypoint from)
        {
            m_startPoint = from;
        }

        public State GetState()
        {

            return m_state;
        }

		public void SignalReady()
		{
            if (m_state == State.Queued) {
                m_state = State.Ready;
            }
		}

        public void SignalCharging()
        {
            if(m_state == State.Ready) {
                m_state = State.Charging;
                m_startPoint.SetState(HyperspaceWaypoint.State.Charging);
            }
        }
        public void SignalCharged()
        {
            if(m_state == State.Charging) {
                m_state = State.Charged;
                m_startPoint.SetState(HyperspaceWaypoint.State.Charged);
            }
        }

        /// <summary>
        /// Valid from any state. The waypoint is reset to Available only if this request was
        /// charging or charged at it; a queued or ready cancel, a repeated cancel or a cancel after
        /// the jump leaves it alone.
        /// </summary>
        public void SignalCancelled()
        {
            if (m_state == State.Charging || m_state == State.Charged) {
                m_startPoint.SetState(HyperspaceWaypoint.State.Available);
            }
            m_state = State.Complete;
        }

        public void SignalJumpComplete()
        {
            if(m_state == State.Charged) {
                m_state = State.Complete;
                m_startPoint.SetState(HyperspaceWaypoint.State.Available);
            }
        }
    }
}
