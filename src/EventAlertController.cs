/*
 * Each frame, polls the player ship's hyperspace, reactor and oxygen state and keeps a list of
 * alert records in step with it, then sorts that list and pushes the top entries to the display
 * slots. Start builds one reusable ActiveEventAlert per condition, and Update registers or removes
 * each of them and rewrites their progress and timer values in place. Alerts are ranked by
 * priority, then by remaining time or progress. Slot i shows the i-th alert, alerts past the last
 * slot stay registered but unseen, and empty slots are hidden.
 */
using JalreFen;
using UnityEngine;
using System.Collections.Generic;

public class EventAlertController : Singleton<EventAlertController>
{
    /// <summary>
    /// Mutable record of one alert's text, colour and readings. The controller keeps a single
    /// instance per condition and updates its fields in place each frame instead of creating new
    /// ones.
    /// </summary>
    public class ActiveEventAlert
    {
        public ProcessedLanguageData.ProcessedString m_text;
        public EventAlertDisplay.BackgroundType m_backgroundType;
        /// <summary>
        /// When false, no countdown is shown; a progress alert then shows m_barText beside its bar
        /// instead.
        /// </summary>
        public bool m_useTimer;
        public float m_timer;
        /// <summary>
        /// Chooses the display layout: without progress only the text is shown, even if m_useTimer
        /// is set.
        /// </summary>
        public bool m_useProgress;
        public float m_progress;
        /// <summary>
        /// Higher values sort earlier; see the comparison at the end of Update.
        /// </summary>
        public int m_priority;
        public ProcessedLanguageData.ProcessedString m_barText;
        /// <summary>
        /// Set by RegisterActiveAlert and cleared by RemoveActiveAlert; it mirrors whether this
        /// instance is in m_currentActiveAlerts and keeps it from being added twice.
        /// </summary>
        public bool m_isRegistered;

        /// <summary>
        /// m_timer and m_progress start at zero and are filled in by Update for the alerts that use
        /// them.
        /// </summary>
        public ActiveEventAlert(ProcessedLanguageData.ProcessedString text, EventAlertDisplay.BackgroundType backgroundType, bool useTimer, bool useProgress = false, int priority = 0, ProcessedLanguageData.ProcessedString barText = null)
        {
            m_text = text;
            m_backgroundType = backgroundType;
            m_useTimer = useTimer;
            m_useProgress = useProgress;
            m_priority = priority;
            m_barText = barText;
        }
    }

    /// <summary>
    /// Display slots in display order; their count caps how many alerts are visible at once.
    /// </summary>
    [SerializeField]
    private EventAlertDisplay[] m_display;

    [SerializeField]
    private Animator m_stationBarAnimator;

    /// <summary>
    /// Created in Start and read by every Update, so they exist before the first Update through
    /// Unity's Start ordering.
    /// </summary>
    private ActiveEventAlert m_reactorCriticalAlert;
    private ActiveEventAlert m_reactorSubCriticalAlert;
    private ActiveEventAlert m_oxygenAlert;
    private ActiveEventAlert m_hyperJumpWaitingInQueue;
    private ActiveEventAlert m_hyperJumpReadyToCharge;
    private ActiveEventAlert m_hyperJumpCharging;
    private ActiveEventAlert m_hyperJumpCharged;

    void Start()
    {
        // Critical and subcritical reactor alerts are both timed progress alerts; Update keeps at
        // most one of them registered.
        m_reactorCriticalAlert = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("reactor_status_critical").GetProcessed(),
                EventAlertDisplay.BackgroundType.Red,
                true,
                true,
                100, // 100% Priority (most important)
                ProcessedLanguageData.ProcessedString.Empty
            );

        m_reactorSubCriticalAlert = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("reactor_status_subcritical").GetProcessed(),
                EventAlertDisplay.BackgroundType.Red,
                true,
                true,
                99,
                ProcessedLanguageData.ProcessedString.Empty
            );

        // Oxygen shows a bar with its title in the bar's text slot rather than a countdown,
        // because m_useTimer is false here.
        m_oxygenAlert = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("oxygen_system_destroyed_status").GetProcessed(),
                EventAlertDisplay.BackgroundType.Red,
                false,
                true,
                99,
                LanguageCatalogue.Instance.GetNamedText("oxygen_system_destroyed_title").GetProcessed()
            );

        // The four hyperdrive alerts share priority 1, below the reactor and oxygen alerts, so
        // they fall to later slots whenever those are active.
        m_hyperJumpWaitingInQueue = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("hyperdrive_event_status_waiting_in_queue").GetProcessed(),
                EventAlertDisplay.BackgroundType.Green,
                false,
                false,
                1,
                ProcessedLanguageData.ProcessedString.Empty
            );

        m_hyperJumpReadyToCharge = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("hyperdrive_event_status_ready_to_charge").GetProcessed(),
                EventAlertDisplay.BackgroundType.Green,
                false,
                false,
                1,
                ProcessedLanguageData.ProcessedString.Empty
            );

        // Only the charging alert carries progress; its timer flag is rewritten each frame in
        // Update.
        m_hyperJumpCharging = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("hyperdrive_event_status_charging").GetProcessed(),
                EventAlertDisplay.BackgroundType.Green,
                true,
                true,
                1,
                ProcessedLanguageData.ProcessedString.Empty
            );

        m_hyperJumpCharged = new ActiveEventAlert(
                LanguageCatalogue.Instance.GetNamedText("hyperdrive_event_status_charged").GetProcessed(),
                EventAlertDisplay.BackgroundType.Green,
                false,
                false,
                1,
                ProcessedLanguageData.ProcessedString.Empty
            );
    }

    /// <summary>
    /// Registered alerts, re-sorted every Update before being shown.
    /// </summary>
    private List<ActiveEventAlert> m_currentActiveAlerts = new List<ActiveEventAlert>();

    /// <summary>
    /// Registering an already registered alert changes nothing, so Update can call this every frame
    /// while a condition holds.
    /// </summary>
    public void RegisterActiveAlert(ActiveEventAlert aea)
    {
        if (aea.m_isRegistered == false)
        {
            aea.m_isRegistered = true;
            m_currentActiveAlerts.Add(aea);
        }
    }

    /// <summary>
    /// Also called every frame; an alert that is not registered is left untouched.
    /// </summary>
    public void RemoveActiveAlert(ActiveEventAlert aea)
    {
        if (aea.m_isRegistered == true)
        {
            aea.m_isRegistered = false;
            m_currentActiveAlerts.Remove(aea);
        }
    }

    void Update()
    {
        // Looked up fresh each frame rather than cached.
        PlayerShipMotionControl pmc = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController();
        ShipReactor reactor = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();

        // Check for jump
        if (pmc.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged)
        {
            // Each hyperdrive check registers its alert when the state matches and removes it
            // otherwise, so an alert disappears on the first frame its condition ends.
            RegisterActiveAlert(m_hyperJumpCharged);
        }
        else
        {
            RemoveActiveAlert(m_hyperJumpCharged);
        }

        if (pmc.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging)
        {
            m_hyperJumpCharging.m_progress = pmc.GetHyperspaceProgress();
            m_hyperJumpCharging.m_timer = pmc.GetEstimatedJumpChargeTimeRemaining();

            // A remaining time of -1 means no estimate; the alert then drops its countdown and the
            // display shows the bar with m_barText, which is empty for this alert.
            if (pmc.GetEstimatedJumpChargeTimeRemaining() == -1f)
            {
                m_hyperJumpCharging.m_useTimer = false;
            }
            else
            {
                m_hyperJumpCharging.m_useTimer = true;
            }
            RegisterActiveAlert(m_hyperJumpCharging);
        }
        else
        {
            RemoveActiveAlert(m_hyperJumpCharging);
        }

        // Ready-to-charge needs both the Off state and CanStartHyperspaceCharge, so Off alone
        // shows nothing.
        if (pmc.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off && pmc.CanStartHyperspaceCharge())
        {
            RegisterActiveAlert(m_hyperJumpReadyToCharge);
        }
        else
        {
            RemoveActiveAlert(m_hyperJumpReadyToCharge);
        }

        // Waiting-in-queue covers a charge request whose waypoint request is still Queued; any
        // other request state removes it.
        if (pmc.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.ChargeRequested && 
            pmc.GetHyperspaceWaypointRequest().GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Queued)
        {
            RegisterActiveAlert(m_hyperJumpWaitingInQueue);
        }
        else
        {
            RemoveActiveAlert(m_hyperJumpWaitingInQueue);
        }

        // Check for reactor state
        ShipSystemHealthReactor.CurrentState reactorState = reactor.GetHealthStatus().GetCurrentState();

        // Critical and subcritical are exclusive: switching to one removes the other on the same
        // frame, and any other reactor state removes both.
        if (reactorState == ShipSystemHealthReactor.CurrentState.Critical || reactorState == ShipSystemHealthReactor.CurrentState.SubCritical)
        {
            if (reactorState == ShipSystemHealthReactor.CurrentState.Critical)
            {
                // The normalised countdown drives the bar and the exact countdown the timer text.
                m_reactorCriticalAlert.m_progress = reactor.GetHealthStatus().GetCurrentCountdownNormalised();
                m_reactorCriticalAlert.m_timer = reactor.GetHealthStatus().GetCurrentCountdownExact();
                RegisterActiveAlert(m_reactorCriticalAlert);
                RemoveActiveAlert(m_reactorSubCriticalAlert);
            }
            else
            {
                m_reactorSubCriticalAlert.m_progress = reactor.GetHealthStatus().GetCurrentCountdownNormalised();
                m_reactorSubCriticalAlert.m_timer = reactor.GetHealthStatus().GetCurrentCountdownExact();
                RemoveActiveAlert(m_reactorCriticalAlert);
                RegisterActiveAlert(m_reactorSubCriticalAlert);
            }
        }
        else
        {
            RemoveActiveAlert(m_reactorCriticalAlert);
            RemoveActiveAlert(m_reactorSubCriticalAlert);
        }

        // Check for oxygen destroyed state
        if (ContextControl.Instance.GetShipSpawner().GetShipSystems().GetOxygenSystem().IsDestroyed())
        {
            // The oxygen bar is the mean of every room's normalised oxygen: three rooms at 1.0,
            // 0.5 and 0.0 give 0.5.
            var rooms = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipRoomLookup().GetAllRooms();

            float totalOxygenRemaining = 0f;

            foreach (var room in rooms)
            {
                totalOxygenRemaining += room.GetAtmosphere().GetRoomOxygenNormalised();
            }

            totalOxygenRemaining /= rooms.Length;

            m_oxygenAlert.m_progress = totalOxygenRemaining;

            RegisterActiveAlert(m_oxygenAlert);
        }
        else
        {
            RemoveActiveAlert(m_oxygenAlert);
        }

        // Sort and show current alerts

        m_currentActiveAlerts.Sort(
            (ActiveEventAlert a, ActiveEventAlert b) => 
            {
                // Higher priority sorts first: with a at 100 and b at 1, b minus a is -99, clamped
                // to -1, so a goes ahead; with a at 1 and b at 100 the result is positive and b
                // goes ahead. The sort uses only the sign.
                int priorityValue = Mathf.Clamp(b.m_priority - a.m_priority, -1, 2);

                // On equal priority, when both alerts use timers the one with less time left comes
                // first; otherwise, when both use progress, the lower progress comes first; any
                // other pair compares as equal.
                if (priorityValue == 0)
                {
                    if (a.m_useTimer == true && b.m_useTimer == true)
                    {
                        if (a.m_timer > b.m_timer)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    else if (a.m_useProgress == true && b.m_useProgress == true)
                    {
                        if (a.m_progress > b.m_progress)
                        {
                            return 1;
                        }
                        return -1;
                    }
                    return 0;
                }
                else
                {
                    return priorityValue;
                }
            }
        );

        // Slot i takes the i-th sorted alert and slots beyond the alert count are hidden; with two
        // slots and three alerts, the lowest-ranked alert is not shown.
        for(int i = 0; i < m_display.Length; i++)
        {
            if (i < m_currentActiveAlerts.Count)
            {
                var currentAlert = m_currentActiveAlerts[i];

                // Progress plus timer shows a countdown, progress alone shows m_barText, and no
                // progress shows text only.
                if (currentAlert.m_useProgress)
                {
                    if (currentAlert.m_useTimer)
                    {
                        m_display[i].Show(currentAlert.m_text, currentAlert.m_progress, currentAlert.m_timer, currentAlert.m_backgroundType);
                    }
                    else
                    {
                        m_display[i].Show(currentAlert.m_text, currentAlert.m_progress, currentAlert.m_backgroundType, currentAlert.m_barText);
                    }
                }
                else
                {
                    m_display[i].Show(currentAlert.m_text, currentAlert.m_backgroundType);
                }
            }
            else
            {
                m_display[i].Hide();
            }
        }

        // Runs every frame whatever the alerts, keeping the station bar's animator parameter in
        // step with the station panel.
        m_stationBarAnimator.SetBool("IsStationPanelShowing", ContextControl.Instance.IsStationPanelShowing());
    }
}
