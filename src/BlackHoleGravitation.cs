/*
 * Pulls the player ship along a fixed line and spins it while it has no pilot or no working engine
 * power, and turns a long pull into a lost mission. Each FixedUpdate works out the danger from
 * ship state and keeps the alerts and music in step with it. It then moves a three-phase pull
 * state forward: a grace countdown, a rising pull, then a runaway. The pull speed drives the
 * ship's motion, the controller rumble and, through SetProgressBar, the alert's progress bar.
 * After recovery the speed decays, and once it falls to 5 or below the state and countdown fully
 * reset.
 */
using Cinemachine;
using UnityEngine;
using WingroveAudio;

public class BlackHoleGravitation : MonoBehaviour
{
    [SerializeField]
    private Rumbler m_rumbler;
    [SerializeField]
    private float m_spinRate;
    [SerializeField]
    private float m_initialNormalCountdown;
    [SerializeField]
    private float m_pullAcceleration;
    [SerializeField]
    private Transform m_blackHoleCameraRig;
    [SerializeField]
    private CinemachineVirtualCamera m_blackHoleCamera;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_musicTrigger;
    [SerializeField]
    private float m_maxSpeedIncreaseEnginePower = 50f;
    [SerializeField]
    private float m_shipAccelerationRate = 0.5f;
    private BlackHoleGravitation.CurrentPlayerPullState m_currentPullState;
    /// <summary>
    /// Last computed danger flag, kept so the main alert and the music switch only when it changes.
    /// </summary>
    private bool m_isGravitating;
    private float m_nextAudioDelay;
    private float m_timeSinceLastAudio;
    private EventAlertController.ActiveEventAlert m_blackHoleAlert;
    private EventAlertController.ActiveEventAlert m_blackHoleAlertIncrease;
    private EventAlertController.ActiveEventAlert m_blackHoleAlertPilot;
    private EventAlertController.ActiveEventAlert m_blackHoleAlertRepair;
    /// <summary>
    /// Pull speed in world units per second, applied along the pull direction each physics step.
    /// </summary>
    private float m_currentPullSpeed;
    private float m_initialTimer;

    public float GetPullAcceleration()
    {
        return m_pullAcceleration;
    }

    private void Start()
    {
        // Only this main alert has priority 100 and the two true flags; the pilot and engine
        // alerts below share priority 99.
        m_blackHoleAlert = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("event_blackhole_title").GetProcessed(), EventAlertDisplay.BackgroundType.Red, true, true, 100, ProcessedLanguageData.ProcessedString.Empty);
        m_blackHoleAlertIncrease = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("event_blackhole_engines_increase").GetProcessed(), EventAlertDisplay.BackgroundType.Red, false, false, 99, ProcessedLanguageData.ProcessedString.Empty);
        m_blackHoleAlertPilot = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("event_blackhole_engines_pilot").GetProcessed(), EventAlertDisplay.BackgroundType.Red, false, false, 99, ProcessedLanguageData.ProcessedString.Empty);
        m_blackHoleAlertRepair = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("event_blackhole_engines_repair").GetProcessed(), EventAlertDisplay.BackgroundType.Red, false, false, 99, ProcessedLanguageData.ProcessedString.Empty);
    }

    private void FixedUpdate()
    {
        ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        bool noPilot = shipSystems.GetShipStations().GetPilotStation().GetOccupiedBy() == null;
        bool noEnginePower = shipSystems.GetShipReactor().GetEnginePower().GetCurrentFunctionalPowerUnits() == 0;
        // The pilot and engine alerts are registered or removed on every physics step, each on its
        // own cause and apart from the main alert.
        if (noPilot)
        {
            JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_blackHoleAlertPilot);
        }
        else
        {
            JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_blackHoleAlertPilot);
        }
        if (noEnginePower)
        {
            JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_blackHoleAlertIncrease);
        }
        else
        {
            JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_blackHoleAlertIncrease);
        }
        bool shouldGravitate = noPilot || noEnginePower;
        // The main alert and the non-symmetrical music trigger change only when the combined
        // danger flips, not on every step.
        if (shouldGravitate != m_isGravitating)
        {
            m_isGravitating = shouldGravitate;
            if (m_isGravitating)
            {
                JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_blackHoleAlert);
                JalreFen.Singleton<MusicSelectionRules>.Instance.TriggerNonSymmettrical(m_musicTrigger);
            }
            else
            {
                JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_blackHoleAlert);
                JalreFen.Singleton<MusicSelectionRules>.Instance.UntriggerNonSymmettrical(m_musicTrigger);
            }
        }
        // Once the danger is gone and the pull has slowed to 5 or below, the state snaps back to a
        // fresh countdown and the step ends early. No motion, spin, rumble, progress update or
        // strain audio is applied after this return, and a later danger starts the full grace
        // period again.
        if (m_currentPullSpeed <= 5f && !m_isGravitating)
        {
            m_currentPullState = BlackHoleGravitation.CurrentPlayerPullState.DelayStart;
            m_currentPullSpeed = 0f;
            m_initialTimer = 0f;
            return;
        }
        if (m_isGravitating)
        {
            BlackHoleGravitation.CurrentPlayerPullState currentPullState = m_currentPullState;
            // DelayStart is only entered with the speed reset to zero, so during the countdown the
            // ship spins and strains but does not move. If danger returns while an earlier pull is
            // still decaying above 5, the state is still Pulling or TooLate and the speed keeps
            // rising from where it was, with no new grace period.
            if (currentPullState != BlackHoleGravitation.CurrentPlayerPullState.DelayStart)
            {
                if (currentPullState != BlackHoleGravitation.CurrentPlayerPullState.Pulling)
                {
                    if (currentPullState == BlackHoleGravitation.CurrentPlayerPullState.TooLate)
                    {
                        // Runaway phase: fifty times the normal rate, 25 units per second per
                        // second at the default rate, with no upper bound.
                        m_currentPullSpeed += 50f * m_shipAccelerationRate * Time.deltaTime;
                    }
                }
                else
                {
                    // Linear ramp; for example, from zero at rate 0.5 the speed is 10 after 20
                    // seconds, when the progress bar shows 0.8 against a limit of 50.
                    m_currentPullSpeed += m_shipAccelerationRate * Time.deltaTime;
                    // Crossing the limit moves the state to TooLate, and this block runs once
                    // because it is only reachable from Pulling.
                    if (m_currentPullSpeed > m_maxSpeedIncreaseEnginePower)
                    {
                        m_currentPullState = BlackHoleGravitation.CurrentPlayerPullState.TooLate;
                        foreach (OnBoardTarget current in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetAllTargets())
                        {
                            // Every on-board target is incapacitated except one in an escape pod
                            // that has launched and whose current area differs from the current
                            // area data.
                            bool shouldIncapacitate = true;
                            if (current.GetAvatar().GetInMissionController() != null && current.GetAvatar().GetInMissionController().GetCurrentStation() != null)
                            {
                                if (current.GetAvatar().GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod)
                                {
                                    EscapePodStation escapePodStation = (EscapePodStation)current.GetAvatar().GetInMissionController().GetCurrentStation();
                                    if (escapePodStation.GetState() == EscapePodStation.State.Launched && escapePodStation.GetCurrentArea() != JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
                                    {
                                        shouldIncapacitate = false;
                                    }
                                }
                            }
                            if (shouldIncapacitate)
                            {
                                current.GetAvatar().GetHealthState().InstantIncapacitate(true);
                            }
                        }
                        JalreFen.Singleton<MissionEndDetection>.Instance.SetLostToBlackHole();
                        // The loss camera rig is positioned and given its LookAt before the rig is
                        // activated.
                        m_blackHoleCameraRig.transform.position = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
                        m_blackHoleCamera.LookAt = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
                        m_blackHoleCameraRig.gameObject.SetActive(true);
                        JalreFen.Singleton<ContextControl>.Instance.SetShouldShowSystemUIOverlays(false);
                    }
                }
            }
            else
            {
                // Pulling starts on the first step where the accumulated time exceeds
                // m_initialNormalCountdown.
                m_initialTimer += Time.deltaTime;
                if (m_initialTimer > m_initialNormalCountdown)
                {
                    m_currentPullState = BlackHoleGravitation.CurrentPlayerPullState.Pulling;
                }
            }
        }
        else
        {
            // Decay after recovery: each step removes Clamp01(0.5·dt) of the current speed, about
            // 1% per 0.02-second step. This gives an exponential fall until the reset guard above
            // catches the speed at 5.
            m_currentPullSpeed -= m_currentPullSpeed * Mathf.Clamp01(0.5f * Time.deltaTime);
        }
        m_rumbler.SetExternalScale(Mathf.Clamp01(m_currentPullSpeed / m_maxSpeedIncreaseEnginePower));
        SetProgressBar();
        // The direction comes from this object's own position relative to the world origin, not
        // from the ship, so the ship is pushed along one fixed line for as long as this object
        // stays put.
        Vector3 pullDirection = base.transform.position.normalized;
        Vector3 spinAxis = Vector3.Cross(pullDirection, Vector3.up);
        shipSystems.transform.position += pullDirection * m_currentPullSpeed * Time.deltaTime;
        // Spin runs on every step past the guard, regardless of pull speed, at m_spinRate degrees
        // per second; post-multiplying makes the axis act in the ship's local frame.
        shipSystems.transform.rotation *= Quaternion.AngleAxis(m_spinRate * Time.deltaTime, spinAxis);
        // Strain audio fires at random intervals of 1 to 15 seconds; m_nextAudioDelay starts at
        // zero, so the first sound plays on the first step that gets past the reset guard.
        m_timeSinceLastAudio += Time.deltaTime;
        if (m_timeSinceLastAudio > m_nextAudioDelay)
        {
            m_timeSinceLastAudio = 0f;
            m_nextAudioDelay = UnityEngine.Random.Range(1f, 15f);
            WingroveRoot.Instance.PostEventGO("SHIP_STRAIN", shipSystems.GetAudioVoice().GetAudioVoiceTarget());
        }
    }

    /// <summary>
    /// Writes the main alert's progress and timer for the current phase; for example, a 30-second
    /// countdown with 12 seconds gone shows progress 0.6 and 18 seconds left.
    /// </summary>
    public void SetProgressBar()
    {
        switch (m_currentPullState)
        {
            case BlackHoleGravitation.CurrentPlayerPullState.DelayStart:
                m_blackHoleAlert.m_progress = Mathf.Clamp01(1f - m_initialTimer / m_initialNormalCountdown);
                m_blackHoleAlert.m_timer = Mathf.Clamp(m_initialNormalCountdown - m_initialTimer, 0f, m_initialNormalCountdown);
                m_blackHoleAlert.m_useTimer = true;
                break;
            case BlackHoleGravitation.CurrentPlayerPullState.Pulling:
                m_blackHoleAlert.m_useTimer = false;
                m_blackHoleAlert.m_progress = 1f - Mathf.Clamp01(m_currentPullSpeed / m_maxSpeedIncreaseEnginePower);
                break;
            // TooLate empties the bar and leaves m_useTimer false, because the Pulling step that
            // always comes before it already set it.
            case BlackHoleGravitation.CurrentPlayerPullState.TooLate:
                m_blackHoleAlert.m_progress = 0f;
                m_blackHoleAlert.m_timer = 0f;
                break;
        }
    }

    /// <summary>
    /// Drops the music trigger when the component is disabled, whether or not a pull was active.
    /// </summary>
    private void OnDisable()
    {
        JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_musicTrigger);
    }

    /// <summary>
    /// Phases in the order FixedUpdate moves through them; only the reset guard moves the state
    /// back to DelayStart.
    /// </summary>
    public enum CurrentPlayerPullState
    {
        DelayStart,
        Pulling,
        TooLate
    }
}
