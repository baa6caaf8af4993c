/*
 * Brings a freighter in through a hyperspace waypoint after a fixed wait. DoBegin starts a 7.5
 * second countdown. On the frame the countdown drops below zero, Run opens the waypoint, parents
 * the ship under the waypoint's home area, places it offset from the incoming spawn point facing
 * back along the waypoint, and starts the hyperjump animation. Once the countdown is spent and the
 * animation has stopped, Run ends the animation and moves the freighter 100 units behind the spawn
 * point. It then records the new area, plays the arrival sound and advances the route planner.
 * UseWaypoint must be called before the countdown ends.
 */
using UnityEngine;

public class FreighterInstructionHyperjumpArrive : FreighterInstructionBase
{
  [SerializeField]
  private FreighterInstructionRoutePlanner m_routePlannerInstruction;
  
  [SerializeField]
  private float m_preHyperspaceSpawnOffset;
  
  private float m_delay;

  private HyperspaceWaypoint m_targetWaypoint;

  public void UseWaypoint(HyperspaceWaypoint targetWaypoint)
  {
    m_targetWaypoint = targetWaypoint;
  }

  public override bool CanCancel()
  {
    return false;
  }

  public override void DoBegin()
  {
    m_delay = 7.5f;
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    
  }

  public override InstructionBaseRunResult Run()
  {
    if (m_delay > 0f)
    {
      m_delay -= Time.deltaTime;
      
      // Runs only on the frame the countdown crosses below zero, so the spawn step happens once.
      if (m_delay < 0f)
      {
        m_targetWaypoint.InstantOpen();
        
        GetFreighter().GetShip().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(m_targetWaypoint.GetHomeArea(), true);
        // A positive m_preHyperspaceSpawnOffset puts the ship ahead of the spawn point along the
        // waypoint's forward direction; a negative one puts it behind.
        GetFreighter().GetShip().transform.position = m_targetWaypoint.GetIncomingSpawnPosition() + m_targetWaypoint.GetForwardDirection() * m_preHyperspaceSpawnOffset;
        GetFreighter().GetShip().transform.rotation = Quaternion.LookRotation(-m_targetWaypoint.GetForwardDirection(), m_targetWaypoint.transform.up);
        
        JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().StartAnim(GetFreighter().GetShip());
      }
    }
    
    else if (!JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().IsAnimating())
    {
      JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().EndAnim(GetFreighter().GetShip());
      
      var targetArea = m_targetWaypoint.GetHomeArea();
      // This moves the freighter's own transform, whereas the countdown step placed the ship
      // transform.
      GetFreighter().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(targetArea, true);

      GetFreighter().transform.position = m_targetWaypoint.GetIncomingSpawnPosition() - m_targetWaypoint.GetForwardDirection() * 100f;
      GetFreighter().transform.rotation = Quaternion.LookRotation(-m_targetWaypoint.GetForwardDirection(), m_targetWaypoint.transform.up);
      
      // Recording the area keeps the object tracker in step with the ship's new parent hierarchy.
      GetFreighter().GetObjectTracker().SetCurrentAreaData(targetArea);
      
      WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_ARRIVE");
      
      m_routePlannerInstruction.MoveToNextArea();
      m_routePlannerInstruction.SetCurrentAreaProgress(0f);
      
      return InstructionBaseRunResult.IsFinished;
    }
    return InstructionBaseRunResult.IsStillRunning;
  }
}
