/*
 * Makes a freighter arrive through hyperspace between two configured areas, with no route planner
 * involved. DoBegin makes the ship untaggable and finds the waypoint in the destination area that
 * leads from the source area. It opens that waypoint, places the ship offset from its incoming
 * spawn point and starts the hyperjump animation. Run waits until the animation stops, ends it,
 * moves the freighter 100 units behind the spawn point facing back along the waypoint, records the
 * new area and plays the arrival sound. DoFinish restores taggability, and IsRunning reports true
 * from DoBegin until DoFinish.
 */
using UnityEngine;

public class FreighterInstructionHyperjumpArriveStandalone : FreighterInstructionBase
{
  [SerializeField]
  private float m_preHyperspaceSpawnOffset;
  
  [SerializeField]
  private AreaData m_jumpingFrom;
  
  [SerializeField]
  private AreaData m_jumpingTo;

  /// <summary>
  /// Set in DoBegin and cleared in DoFinish; DoCancel leaves it unchanged.
  /// </summary>
  private bool m_isRunning;
  private HyperspaceWaypoint m_targetWaypoint;

  public bool IsRunning()
  {
    return m_isRunning;
  }
  
  public override bool CanCancel()
  {
    return false;
  }

  public override void DoBegin()
  {
    GetFreighter().GetShip().GetTargetIdentifier().GetTaggableItem().SetTaggable(false);

    m_isRunning = true;
    // The lookup takes the destination area first, then asks it for the waypoint leading from the
    // area being left.
    m_targetWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_jumpingTo).FindWaypoint(m_jumpingFrom);
    m_targetWaypoint.InstantOpen();
  
    GetFreighter().GetShip().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(m_targetWaypoint.GetHomeArea(), true);
    GetFreighter().GetShip().transform.position = m_targetWaypoint.GetIncomingSpawnPosition() + m_targetWaypoint.GetForwardDirection() * m_preHyperspaceSpawnOffset;
    // The up vector comes from the waypoint so the ship's roll matches the gate.
    GetFreighter().GetShip().transform.rotation = Quaternion.LookRotation(-m_targetWaypoint.GetForwardDirection(), m_targetWaypoint.transform.up);
    
    JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().StartAnim(GetFreighter().GetShip());
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    m_isRunning = false;
    
    GetFreighter().GetShip().GetTargetIdentifier().GetTaggableItem().SetTaggable(true);
  }

  public override InstructionBaseRunResult Run()
  {
    // If the animation has already stopped on the first Run, arrival completes that same frame.
    if (!JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().IsAnimating())
    {
      JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().EndAnim(GetFreighter().GetShip());
      
      var targetArea = m_targetWaypoint.GetHomeArea();
      GetFreighter().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(targetArea, true);

      // The final position is 100 units against the waypoint's forward direction from the spawn
      // point, with the ship facing along the reversed forward.
      GetFreighter().transform.position = m_targetWaypoint.GetIncomingSpawnPosition() - m_targetWaypoint.GetForwardDirection() * 100f;
      GetFreighter().transform.rotation = Quaternion.LookRotation(-m_targetWaypoint.GetForwardDirection(), m_targetWaypoint.transform.up);
      
      GetFreighter().GetObjectTracker().SetCurrentAreaData(targetArea);
      
      WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_ARRIVE");

      return InstructionBaseRunResult.IsFinished;
    }
    
    return InstructionBaseRunResult.IsStillRunning;
  }
}
