/*
 * Flies the freighter toward a hyperspace waypoint and stops once it is within a set distance. It
 * then opens the cargo hold, deploys a beacon at that waypoint after a short delay, and closes the
 * hold before finishing. The waypoint transform is resolved in OnEnable, so Run can use it. Run
 * advances a three-step state machine once per call, and the two door phases share one timer.
 */
using UnityEngine;

public class FreighterInstructionDeployHyperspaceGate : FreighterInstructionBase
{
  [SerializeField]
  private AreaData m_gateHomeLocation;
  [SerializeField]
  private AreaData m_gateTargetLocation;
  
  [SerializeField]
  private float m_deployDistance;

  private const float c_openDelay = 2f;
  private const float c_closeDelay = 5f;

  /// <summary>
  /// Found in OnEnable from the home area's waypoint that leads to the target area; read by both
  /// the Moving and OpeningDoors states.
  /// </summary>
  private Transform m_targetDeployTransform;
  private float m_time;

  private State m_state;

  public enum State
  {
    Moving,
    OpeningDoors,
    ClosingDoors
  }

  public override bool CanCancel()
  {
    return true;
  }

  public override void DoBegin()
  {
    
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    
  }
  
  public GameObject GetTargetWaypoint()
  {
    return JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_gateHomeLocation).FindWaypoint(m_gateTargetLocation).gameObject;
  }


  public override InstructionBaseRunResult Run()
  {
    if (m_state == State.Moving)
    {
      // While farther than m_deployDistance the ship keeps flying toward the waypoint; the first
      // frame inside that range stops it and opens the hold.
      if ((m_targetDeployTransform.transform.position - GetFreighter().transform.position).magnitude > m_deployDistance)
      {
        GetFreighter().GetShip().GetMovementBehaviour().DoFlyTowards(m_targetDeployTransform.position, 1f);
      }
      
      else
      {
        GetFreighter().GetShip().GetMovementBehaviour().Stop();
        GetFreighter().SetCargoHoldOpen(true);
        m_state = State.OpeningDoors;
      }
    }

    else if (m_state == State.OpeningDoors)
    {
      m_time += Time.deltaTime;
      
      if (m_time >= c_openDelay)
      {
        // Restarts the timer so the close delay counts from deployment; without it, the 5 second
        // close would come only 3 seconds after the beacon drops.
        m_time = 0;
        GetFreighter().GetDeployableBeacon().DoDeploy(m_targetDeployTransform);
        m_state = State.ClosingDoors;
      }
    }
    
    else if (m_state == State.ClosingDoors)
    {
      m_time += Time.deltaTime;
      
      if (m_time >= c_closeDelay)
      {
        GetFreighter().SetCargoHoldOpen(false);
        return InstructionBaseRunResult.IsFinished;
      }
    }
    
    return InstructionBaseRunResult.IsStillRunning;
  }

  private void OnEnable()
  {
    m_targetDeployTransform = GetTargetWaypoint().transform;
  }
}
