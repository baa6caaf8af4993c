/*
 * Brings the freighter's ship to a station docking point and locks it in place. From more than 5
 * units away, Run flies the ship toward the point. Inside that range it switches the motion
 * controller to parented mode once. Within 1 unit and facing the point's forward direction, it
 * stops the ship, truces the soft colliders, snaps it into the point and starts the station's
 * docking animation. DoBegin resets that animation and registers the defend-freighter objective;
 * DoFinish signals the objective complete.
 */
using System;
using UnityEngine;

public class FreighterInstructionDockWithStation : FreighterInstructionBase
{
  [SerializeField]
  private NonPlayerShipDockingStation m_station;
  [SerializeField]
  private MissionObjectiveDefendFreighter m_defendFreighterObjective;

  /// <summary>
  /// Guards EnterParentedMode so it runs only on the first frame within 5 units where the docking
  /// test still fails.
  /// </summary>
  private bool m_parented;

  public event Action OnDockingComplete;
  
  public override bool CanCancel()
  {
    return false;
  }

  public override void DoBegin()
  {
    m_station.ResetDockingAnimation();
    m_defendFreighterObjective.SignalRegisterFreighterObjective();
    
  }

  public override void DoCancel()
  {
    
  }

  public override void DoFinish()
  {
    m_defendFreighterObjective.SignalFreighterObjectiveComplete();
  }

  public override InstructionBaseRunResult Run()
  {
    // A dot product above 0.95 means the two forward vectors are within about 18 degrees of each
    // other.
    if (Vector3.Distance(m_station.GetParentTransform().position, GetFreighter().GetShip().transform.position) < 1.0f
      && Vector3.Dot(m_station.GetParentTransform().forward, GetFreighter().GetShip().transform.forward) > 0.95f)
    {
      GetFreighter().GetShip().GetSoftCollider().ArrangeTruce(m_station.GetSoftCollider());
      GetFreighter().GetShip().GetMovementBehaviour().Stop();
      
      GetFreighter().GetShip().transform.parent = m_station.GetParentTransform();
      // Zero local position and identity rotation pin the ship exactly onto the docking transform
      // after reparenting.
      GetFreighter().GetShip().transform.localPosition = Vector3.zero;
      GetFreighter().GetShip().transform.localRotation = Quaternion.identity;
      
      // Subscribers learn of docking only through the animation's completion callback, not from
      // the IsFinished returned below.
      m_station.DoDockingAnimation(() =>
      {
        if (OnDockingComplete != null)
        {
          OnDockingComplete();
        }
      });
      
      return InstructionBaseRunResult.IsFinished;
    }

    else if (Vector3.Distance(m_station.GetParentTransform().position, GetFreighter().GetShip().transform.position) > 5.0f)
    {
      GetFreighter().GetShip().GetMovementBehaviour().DoFlyTowards(m_station.GetParentTransform().position, 1.0f);
    }
    
    else if(!m_parented)
    {
      m_parented = true;
      GetFreighter().GetShip().GetMovementBehaviour().GetGenericMotionController().EnterParentedMode(m_station.GetParentTransform(), Vector3.zero);
    }
    
    return InstructionBaseRunResult.IsStillRunning;
  }
}
