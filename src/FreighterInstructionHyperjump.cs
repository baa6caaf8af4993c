/*
 * Queues the freighter at a hyperspace waypoint, aligns it with the entry point and charges the
 * drive. It then plays the jump animation and moves the ship into the target area. UseWaypoint
 * must set the waypoint before DoBegin books a request on its queue. Run then steps a state
 * machine one phase per call until Finishing, which relocates the ship to the paired waypoint and
 * advances the route planner. Charge speed falls as the enemy count grows, and an event alert
 * shows progress and the estimated time left while charging. If the freighter's tracked area ever
 * differs from the current area, Run cancels the request and finishes early.
 */
using UnityEngine;

public class FreighterInstructionHyperjump : FreighterInstructionBase
{
  [SerializeField]
  private MissionObjectLocator m_objectLocator;
  
  [SerializeField]
  private FreighterInstructionRoutePlanner m_routePlanner;

  [SerializeField] 
  private float m_fightersRequiredForMinChargeRate;
  
  [SerializeField] 
  private float m_hyperspaceChargeRateMaxOneFighter;
  
  [SerializeField] 
  private float m_hyperspaceChargeRateMin;

  [SerializeField] 
  private float m_hyperspaceChargeRateMax;
  

  private enum State
  {
    WaitingInQueue,
    Aligning,
    Charging,
    StartJump,
    Jumping,
    Finishing
  }

  private const string c_chargingSpeech = "mission_speech_c01_m06_preparing_to_jump";
  private const string c_jumpingSpeech = "mission_speech_c01_m06_jumping_now";
  
  /// <summary>
  /// Built once in Start and registered each time charging begins; ChargeDrive rewrites its timer
  /// and progress every charging frame.
  /// </summary>
  private EventAlertController.ActiveEventAlert m_activeAlert;
  private State m_state;
  private HyperspaceWaypoint m_targetWaypoint;
  private HyperspaceWaypointQueue.HyperspaceRequest m_hyperspaceRequest;
  /// <summary>
  /// Charge fraction from 0 to 1, reset in DoBegin and clamped in ChargeDrive.
  /// </summary>
  private float m_chargeProgress;

  private void Start()
  {
    m_activeAlert = new EventAlertController.ActiveEventAlert(
      JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("freighter_alert_cargo_ship_jumping").GetProcessed(),
      EventAlertDisplay.BackgroundType.Green,
      true,
      true,
      150,
      ProcessedLanguageData.ProcessedString.Empty
    );
  }
  
  public HyperspaceWaypoint GetCurrentWaypoint()
  {
    return m_targetWaypoint;
  }
  
  public void UseWaypoint(HyperspaceWaypoint targetWaypoint)
  {
    // Resets the state machine, so a reused instruction starts queueing again.
    m_state = State.WaitingInQueue;
    m_targetWaypoint = targetWaypoint;
  }
  
  public override bool CanCancel()
  {
    return true;
  }

  public override void DoBegin()
  {
    // The taggable item stays hidden during the jump; DoCancel and DoFinish both show it again.
    GetFreighter().GetTaggableItem().gameObject.SetActive(false);

    m_hyperspaceRequest = m_targetWaypoint.GetQueue().BookWaypoint();
    
    m_chargeProgress = 0f;

    GetFreighter().SubmitSpeechRequest(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(c_chargingSpeech).GetProcessed(m_targetWaypoint.GetTargetArea().GetFullNameFormattedInline()));
  }

  public override void DoCancel()
  {
    JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_activeAlert);

    m_hyperspaceRequest.SignalCancelled();
    GetFreighter().GetTaggableItem().gameObject.SetActive(true);
  }

  public override void DoFinish()
  {
    GetFreighter().GetTaggableItem().gameObject.SetActive(true);
  }

  public override InstructionBaseRunResult Run()
  {
    // Once the freighter's tracked area differs from the current area, the jump is abandoned: the
    // queue slot is released, the alert removed and the ship stopped.
    if (GetFreighter().GetObjectTracker().GetCurrentAreaData() != JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
    {
      m_hyperspaceRequest.SignalCancelled();
      JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_activeAlert);

      GetFreighter().GetShip().GetMovementBehaviour().Stop();
      
      return InstructionBaseRunResult.IsFinished;
    }

    switch (m_state)
    {
      case State.WaitingInQueue:
        WaitInQueue();
        break;
      case State.Aligning:
        AlignToWaypoint();
        break;
      case State.Charging:
        ChargeDrive();
        break;
      case State.StartJump:
        StartJump();
        break;
      case State.Jumping:
        WaitForJumpComplete();
        break;
      case State.Finishing:
        FinishUp();
        return InstructionBaseRunResult.IsFinished;
    }

    return InstructionBaseRunResult.IsStillRunning;
  }

  private void WaitInQueue()
  {
    // Until the queue grants the request, the ship circles the waypoint; granting moves on to
    // alignment and marks the request as charging.
    if (m_hyperspaceRequest.GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Ready)
    {
      m_state = State.Aligning;
      m_hyperspaceRequest.SignalCharging();
    }

    else
    {
      GetFreighter().GetShip().GetMovementBehaviour().DoOrbit(m_targetWaypoint.transform.position, Vector3.zero, 200f, 300f, 1f);
    }
  }

  private float GetChargeRate()
  {
    var enemyCount = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count;
    // With no enemies the drive charges at the full maximum rate.
    if (enemyCount == 0)
    {
      return m_hyperspaceChargeRateMax;
    }

    // Casting is required because enemyCount is an int; the float divisor keeps the division in floating
    // point.
    float t = Mathf.Clamp01((enemyCount - 1) / (m_fightersRequiredForMinChargeRate - 1f));
    // One enemy gives t = 0 and the one-fighter rate; enemies at or above
    // m_fightersRequiredForMinChargeRate give the minimum. For example, with 5 required and 3
    // enemies, t = 2 / 4 = 0.5, and its square root 0.707 puts the rate 70.7% of the way toward
    // the minimum. The square root makes the first extra enemies slow charging the most.
    return Mathf.Lerp(m_hyperspaceChargeRateMaxOneFighter, m_hyperspaceChargeRateMin, Mathf.Pow(t, 0.5f));
  }

  public float GetEstimatedJumpChargeTimeRemaining()
  {
    var chargeRate = GetChargeRate();
    // A zero rate would divide by zero, so -1 signals that no estimate exists.
    if (chargeRate == 0f)
    {
      return -1f;
    }

    // For example, progress 0.4 at rate 0.1 per second leaves (1 - 0.4) / 0.1 = 6 seconds.
    return (1f - m_chargeProgress) / chargeRate;
  }
  
  private void AlignToWaypoint()
  {
    if ((m_targetWaypoint.GetShipLocatorEnterHyperspace().position - GetFreighter().GetShip().transform.position).magnitude > 5f)
    {
      GetFreighter().GetShip().GetMovementBehaviour().DoFlyTowards(m_targetWaypoint.GetShipLocatorEnterHyperspace().position, 1f);
    }
    
    else
    {
      GetFreighter().GetShip().GetMovementBehaviour().Stop();
      
      // A dot product above 0.85 is roughly within 32 degrees; inside that cone the ship is
      // snapped exactly onto the forward direction instead of turning further.
      if (Vector3.Dot(GetFreighter().GetShip().transform.forward, m_targetWaypoint.GetForwardDirection()) > 0.85f)
      {
        GetFreighter().GetShip().transform.rotation = Quaternion.LookRotation(m_targetWaypoint.GetForwardDirection());

        // Timer is cleared before registering; ChargeDrive overwrites it on every later frame.
        m_activeAlert.m_timer = 0f;
        JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_activeAlert);
        m_state = State.Charging;
      }
      
      else
      {
        GetFreighter().GetShip().GetMovementBehaviour().DoFace(m_targetWaypoint.GetForwardDirection());
      }
    }
  }

  private void ChargeDrive()
  {
    // The rate is resampled each frame, so changes in enemy count during the charge change its
    // speed.
    m_chargeProgress = Mathf.Clamp01(m_chargeProgress + GetChargeRate() * Time.deltaTime);

    m_activeAlert.m_timer = GetEstimatedJumpChargeTimeRemaining();
    m_activeAlert.m_progress = m_chargeProgress;
    
    if (m_chargeProgress >= 1f)
    {
      GetFreighter().GetShip().transform.rotation = Quaternion.LookRotation(m_targetWaypoint.GetForwardDirection());
      m_state = State.StartJump;
      
      // The queue learns the drive is charged and the alert is removed on the same frame the
      // charge reaches 1.
      m_hyperspaceRequest.SignalCharged();
      JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_activeAlert);
    }
  }

  private void StartJump()
  {
    WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_START");
    JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().StartAnim(GetFreighter().GetShip());
    m_state = State.Jumping;
    
    GetFreighter().SubmitSpeechRequest(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(c_jumpingSpeech).GetProcessed(m_targetWaypoint.GetTargetArea().GetFullNameFormattedInline()));
  }

  private void WaitForJumpComplete()
  {
    if (!JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().IsAnimating())
    {
      WingroveAudio.WingroveRoot.Instance.PostEvent("HYPERSPACE_ARRIVE");
      m_state = State.Finishing;

      JalreFen.Singleton<PlayerShipAnims>.Instance.GetNonPlayerHyperjumpAnim().EndAnim(GetFreighter().GetShip());
    }
  }

  private void FinishUp()
  {
    // Releases the queue slot and drops the reference before the ship is moved.
    m_hyperspaceRequest.SignalJumpComplete();
    m_hyperspaceRequest = null;
    
    AreaData targetArea = m_targetWaypoint.GetTargetArea();
    AreaInformation areaInformation = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(targetArea);
    
    GetFreighter().GetShip().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(targetArea, true);
    // The arrival gate is the waypoint in the target area that leads back to the area being left.
    HyperspaceWaypoint hyperspaceWaypoint = areaInformation.FindWaypoint(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());

    Quaternion arrivalRotation = Quaternion.LookRotation(-hyperspaceWaypoint.GetForwardDirection(), Vector3.up);
    // The ship is placed 100 units against the gate's forward direction from its incoming spawn
    // point, facing along the reversed forward.
    GetFreighter().GetShip().transform.position = hyperspaceWaypoint.GetIncomingSpawnPosition() + hyperspaceWaypoint.GetForwardDirection() * -100f;
    GetFreighter().GetShip().transform.rotation = arrivalRotation;
    
    // Route progress restarts at zero for the newly entered area.
    m_routePlanner.MoveToNextArea();
    m_routePlanner.SetCurrentAreaProgress(0);
    
    m_objectLocator.SetCurrentAreaData(targetArea);
    hyperspaceWaypoint.SetState(HyperspaceWaypoint.State.Charged);
    hyperspaceWaypoint.InstantOpen();
  }
}
