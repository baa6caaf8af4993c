/*
 * Makes a freighter appear to jump away through a hyperspace waypoint, then deactivates it instead
 * of moving it to another area. UseWaypoint resets the state and sets the waypoint; DoBegin hides
 * the taggable item and books a slot on the waypoint's queue. Run steps a state machine one phase
 * per call. The ship orbits until the queue request is ready, flies to the entry point and turns
 * to the waypoint's forward direction. It then plays the jump animation, releases the request and
 * disables the freighter object. There is no charging phase: the request is marked charged once
 * the ship is within 5 units of the entry point.
 */
using UnityEngine;

public class FreighterInstructionHyperjumpFakeStandalone : FreighterInstructionBase
{
  [SerializeField]
  private MissionObjectLocator m_objectLocator;
  
  private enum State
  {
    WaitingInQueue,
    Aligning,
    StartJump,
    Jumping,
    Finishing
  }
  
  /// <summary>
  /// Starts at WaitingInQueue, the enum's default, and UseWaypoint resets it there.
  /// </summary>
  private State m_state;
  private HyperspaceWaypoint m_targetWaypoint;
  private HyperspaceWaypointQueue.HyperspaceRequest m_hyperspaceRequest;
  
  public HyperspaceWaypoint GetCurrentWaypoint()
  {
    return m_targetWaypoint;
  }
  
  public void UseWaypoint(HyperspaceWaypoint targetWaypoint)
  {
    m_state = State.WaitingInQueue;
    m_targetWaypoint = targetWaypoint;
  }
  
  public override bool CanCancel()
  {
    return false;
  }

  public override void DoBegin()
  {
    GetFreighter().GetTaggableItem().gameObject.SetActive(false);

    // The booking must exist before Run, since WaitInQueue polls its state on the first call.
    m_hyperspaceRequest = m_targetWaypoint.GetQueue().BookWaypoint();
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    GetFreighter().GetTaggableItem().gameObject.SetActive(true);
  }

  public override InstructionBaseRunResult Run()
  {
    switch (m_state)
    {
      case State.WaitingInQueue:
        WaitInQueue();
        break;
      
      case State.Aligning:
        AlignToWaypoint();
        break;
      
      case State.StartJump:
        StartJump();
        break;
      
      case State.Jumping:
        WaitForJumpComplete();
        break;
      
      case State.Finishing:
      // Any unexpected state value also ends the jump through FinishUp.
      default:
        FinishUp();
        return InstructionBaseRunResult.IsFinished;
    }
    return InstructionBaseRunResult.IsStillRunning;
  }

  private void WaitInQueue()
  {
    if (m_hyperspaceRequest.GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Ready)
    {
      m_state = State.Aligning;
      m_hyperspaceRequest.SignalCharging();
    }

    else
    {
      // The ship circles the waypoint while its request waits in the queue.
      GetFreighter().GetShip().GetMovementBehaviour().DoOrbit(m_targetWaypoint.transform.position, Vector3.zero, 200f, 300f, 1f);
    }
  }

  private void AlignToWaypoint()
  {
    if ((m_targetWaypoint.GetShipLocatorEnterHyperspace().position - GetFreighter().GetShip().transform.position).magnitude > 5f)
    {
      GetFreighter().GetShip().GetMovementBehaviour().DoFlyTowards(m_targetWaypoint.GetShipLocatorEnterHyperspace().position, 1f);
    }
    
    else
    {
      // SignalCharged is sent on every frame the ship is near the entry point while it is still
      // turning, not just once.
      m_hyperspaceRequest.SignalCharged();
      GetFreighter().GetShip().GetMovementBehaviour().Stop();
      
      // A dot product above 0.85 is roughly within 32 degrees; inside that cone the rotation is
      // snapped exactly.
      if (Vector3.Dot(GetFreighter().GetShip().transform.forward, m_targetWaypoint.GetForwardDirection()) > 0.85f)
      {
        GetFreighter().GetShip().transform.rotation = Quaternion.LookRotation(m_targetWaypoint.GetForwardDirection());
        m_state = State.StartJump;
      }
      
      else
      {
        GetFreighter().GetShip().GetMovementBehaviour().DoFace(m_targetWaypoint.GetForwardDirection());
      }
    }
  }

  private void StartJump()
  {
    WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_START");
    JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().StartAnim(GetFreighter().GetShip());
    m_state = State.Jumping;
  }

  private void WaitForJumpComplete()
  {
    if (!JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().IsAnimating())
    {
      WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_ARRIVE");

      // Finishing is handled on the next Run, which calls FinishUp and returns IsFinished.
      m_state = State.Finishing;
      
      JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().EndAnim(GetFreighter().GetShip());
    }
  }

  private void FinishUp()
  {
    m_hyperspaceRequest.SignalJumpComplete();
    m_hyperspaceRequest = null;
    
    // The freighter is not relocated to another area; its object is simply turned off.
    GetFreighter().gameObject.SetActive(false);
  }
}
