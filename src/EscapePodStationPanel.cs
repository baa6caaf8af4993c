/*
 * Drives the escape pod station's UI from the pod's state each frame. In the Normal state it shows
 * the docked view with an auto-recovery percentage, and in PreppingLaunch it shows a countdown.
 * The eject and cancel buttons forward to the pod station. The recovery chance is recomputed only
 * when the current area or the station changes, using the jump distance from the mission's start
 * area and the upgrade that spawned the pod. The eject button is enabled only while the ship is in
 * flight, out of hyperspace and in an area that does not block call-in skills.
 */
using UnityEngine;

public class EscapePodStationPanel : StationPanel {
#pragma warning disable 0649
    [SerializeField]
    private UISelectable m_ejectButton;
    [SerializeField]
    private UISelectable m_cancelEjectButton;
    [SerializeField]
    private TextSetter m_countdownSetter;
    [SerializeField]
    private SetActiveWrapper m_dockedWithShipHierarchy;
    [SerializeField]
    private SetActiveWrapper m_preppingLaunchHierarchy;
    [SerializeField]
    private TextSetter m_survivalChanceText;
    [SerializeField]
    private ValueToTextColour m_textColor;
#pragma warning restore 0649
    /// <summary>
    /// Together with m_lastStation, this is the cache key for the recovery text. Both start null,
    /// so the first Normal frame always computes it.
    /// </summary>
    private AreaData m_lastAreaDataCalculatedFor = null;
    private Station m_lastStation = null;

    private ProcessedLanguageDataHelpers.ProcessedLanguageTime m_countdownTime = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_autoRecoveryChance = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

    // Use this for initialization
    void Start()
    {
        m_ejectButton.OnClick += TriggerEject;
        m_cancelEjectButton.OnClick += CancelEject;
        m_dockedWithShipHierarchy.Init(true);
        m_preppingLaunchHierarchy.Init(false);
    }

    void TriggerEject()
    {
        ((EscapePodStation)GetStation()).EjectPod();
    }

    void CancelEject()
    {
        ((EscapePodStation)GetStation()).CancelEjection();
    }

    // Update is called once per frame
    void Update()
    {
        EscapePodStation podStation = (EscapePodStation)GetStation();

        EscapePodStation.State state = podStation.GetState();

        m_dockedWithShipHierarchy.SetActiveFast(state == EscapePodStation.State.Normal);
        if (state == EscapePodStation.State.Normal)
        {
            AreaData currArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();

            if (currArea != m_lastAreaDataCalculatedFor ||
                (podStation != m_lastStation))
            {
                // The number of jumps between the mission's start area and the current area is
                // what the upgrade's recovery chance is looked up by.
                int distAway = JalreFen.Singleton<AreaManager>.Instance.GetJumpDistance(JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea(), currArea);

                float recovery = ((EscapePodStation)GetStation()).GetComponent<ShipUpgradeSpawnedBySystem>().GetSpawnedBySystem().GetUpgrade().GetRecoveryChanceAtHops(distAway);

                if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills())
                {
                    // Areas that block call-in skills force the displayed chance to zero, whatever
                    // the upgrade gives.
                    recovery = 0f;
                }

                // Worked example: a recovery of 0.456 gives RoundToInt(45.6) = 46, shown as "46%",
                // and the same 46 picks the text colour.
                m_autoRecoveryChance.SetValue(Mathf.RoundToInt(100f * recovery));
                m_textColor.SetColor(Mathf.RoundToInt(100f * recovery));
                m_survivalChanceText.SetText(m_autoRecoveryChance.GetProcessed());

                // The cache is updated only after a successful recompute, so a change of station
                // or area triggers exactly one recompute.
                m_lastStation = podStation;
                m_lastAreaDataCalculatedFor = currArea;
            }
        }

        m_preppingLaunchHierarchy.SetActiveFast(state == EscapePodStation.State.PreppingLaunch);
        if (state == EscapePodStation.State.PreppingLaunch)
        {
            // The remaining time is split into whole seconds and hundredths: 2.5 gives seconds 2
            // and 50 in the second field, which is passed as milliseconds.
            float normalised = ((EscapePodStation)GetStation()).GetTimeRemaining();
            int seconds = Mathf.FloorToInt(normalised);
            int milliseconds = Mathf.FloorToInt((normalised - seconds) * 100f);

            m_countdownTime.SetTimeValues(seconds, milliseconds);
            m_countdownSetter.SetText(m_countdownTime.GetProcessed());
        }

        // All three conditions are re-read every frame, so the eject button disables as soon as
        // the ship leaves flight, enters any hyperspace state or moves into a blocking area.
        m_ejectButton.SetInteractionEnabled(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().IsInFlight() &&
            !JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills() &&
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off);
    }
}
