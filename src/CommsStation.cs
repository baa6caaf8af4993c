/*
 * Runs a crew station with five timed skills: auto-tagging the nearest enemy, calling in friendly
 * fighters or a cruiser, a performance analysis that sets the XP multiplier to 2 while it runs,
 * and scanning a nearby scannable object. Start wires each skill's start, finish, cancel and
 * recharge events to handlers here, and gates the call-ins on the current area and the scan on a
 * scannable being set. Each frame Update steps every skill and keeps the scanning and scan-ready
 * alerts matched to the scan state. It also runs the periodic auto-tag search and, while someone
 * occupies the station, announces routes toward the objective's target area. RechargeSkill skips
 * the recharge of one recharging skill, picked at random.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CommsStation : Station
{

    #region [VARIABLES]

    /// <summary>
    /// Half-range of the random Y part of the spawn direction; X and Z use plus or minus 1. The
    /// vector is not normalised, so with 0.5 a draw of (1, 0.5, 1) has length 1.5 and puts ships at
    /// 1.5 times the spawn distance.
    /// </summary>
    [SerializeField]
    float m_verticality = 0.5f;

    [SerializeField]
    GameObject m_friendlyFighterPrefab;

    [SerializeField]
    GameObject m_friendlyCruiserPrefab;

    /// <summary>
    /// Scales the random direction for both the fighter and the cruiser spawn point.
    /// </summary>
    [SerializeField]
    float m_friendlyFighterSpawnDistance;

    /// <summary>
    /// Fighters spawned per call; each one is placed 50 units further along world X from the shared
    /// spawn point.
    /// </summary>
    [SerializeField]
    int m_numToSpawn;

    /// <summary>
    /// Seconds the running auto-tag skill waits between tags.
    /// </summary>
    [SerializeField]
    float m_autoTagFrequency = 3f;

    [SerializeField]
    GameObject m_scannerHierarchy;

    [SerializeField]
    WingroveAudio.WingroveAudioVoice m_audioVoice;

    /// <summary>
    /// Named-text keys; each fighter picks one at random and fills it with its own callsign.
    /// </summary>
    [SerializeField]
    [NamedText]
    string[] m_friendlyFighterEntryVoiceLines;

    [SerializeField]
    [NamedText]
    string[] m_cruiserEntryVoiceLines;

    /// <summary>
    /// Per-skill timers; Update steps all five each frame, and their states drive highlighting,
    /// alerts and RechargeSkill.
    /// </summary>
    SystemTimedSkill m_autoTagSkillRecharge = new SystemTimedSkill();
    SystemTimedSkill m_callFightersSkillRecharge = new SystemTimedSkill();
    SystemTimedSkill m_callCruiserSkillRecharge = new SystemTimedSkill();
    SystemTimedSkill m_performanceAnalyseSkillRecharge = new SystemTimedSkill();
    SystemTimedSkill m_scanSkillRecharge = new SystemTimedSkill();

    /// <summary>
    /// Set from outside through SetScannable; while null the scan cannot start, and a running scan
    /// is cancelled in Update.
    /// </summary>
    ScannableObject m_scannableAvailable;

    /// <summary>
    /// Route-announcement progress, reset whenever the current or target area changes.
    /// </summary>
    bool m_hasAnnouncedFastestRoute = false;
    bool m_hasAnnouncedSafestRoute = false;
    /// <summary>
    /// Areas seen on the last frame, used to detect a change of current or target area.
    /// </summary>
    AreaData m_lastAreaDataSetForThis = null;
    AreaData m_lastAreaDataSetForTarget = null;

    float m_autoTagTimer = 0f;
    /// <summary>
    /// Seconds of occupied time left before the next route announcement.
    /// </summary>
    float m_announceTimer = 12f;

    /// <summary>
    /// Built once in Start and reused; Update registers or removes them only when the matching flag
    /// below changes.
    /// </summary>
    EventAlertController.ActiveEventAlert m_scanningAlert;
    EventAlertController.ActiveEventAlert m_scanReadyAlert;

    bool m_showingScanningAlert = false;
    bool m_showScanReadyAlert = false;

    #endregion

    #region [START]
    void Start()
    {
        m_scanningAlert = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("scanner_event_scanning").GetProcessed(),
            EventAlertDisplay.BackgroundType.Green,
            false,
            true);

        m_scanReadyAlert = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("scanner_event_ready").GetProcessed(),
            EventAlertDisplay.BackgroundType.Green,
            false,
            false);

        // Starting the timer at the full interval makes the first Update while running reach the
        // threshold, so a tag is tried at once.
        m_autoTagSkillRecharge.OnStart += () =>
        {
            m_autoTagTimer = m_autoTagFrequency;
        };

        m_callFightersSkillRecharge.OnStart += DoCallFighters;
        // Both call-in skills share this condition, so an area that blocks call-ins stops either
        // one from starting.
        m_callFightersSkillRecharge.SetStartCondition(CheckCallInSkillsAvailable);

        m_callCruiserSkillRecharge.OnStart += DoCallCruiser;
        m_callCruiserSkillRecharge.SetStartCondition(CheckCallInSkillsAvailable);

        m_scanSkillRecharge.OnStart += OnScanStart;
        m_scanSkillRecharge.OnFinish += OnScanEnd;
        m_scanSkillRecharge.OnCancel += OnScanCancelled;
        // The scan can only start with a scannable set, which OnScanStart relies on.
        m_scanSkillRecharge.SetStartCondition(CanScan);


        // Only have the calls for the ones that are recharges
        m_callCruiserSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_callFightersSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_autoTagSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_performanceAnalyseSkillRecharge.OnRecharge += DoRechargeSpeech;
        // Finish and cancel both restore the multiplier to 1, so it is 2 only while this skill
        // runs.
        m_performanceAnalyseSkillRecharge.OnStart += () =>
            {
                JalreFen.Singleton<ObjectiveManager>.Instance.SetXPMultiplier(2f);
            };

        m_performanceAnalyseSkillRecharge.OnFinish += () =>
            {
                JalreFen.Singleton<ObjectiveManager>.Instance.SetXPMultiplier(1f);
            };

        m_performanceAnalyseSkillRecharge.OnCancel += () =>
        {
            JalreFen.Singleton<ObjectiveManager>.Instance.SetXPMultiplier(1f);
        };
    }

    #endregion

    #region [GET/SET]
    public SystemTimedSkill GetCallFightersRecharge()
    {
        return m_callFightersSkillRecharge;
    }

    public SystemTimedSkill GetCallCruiserRecharge()
    {
        return m_callCruiserSkillRecharge;
    }

    public SystemTimedSkill GetPerformanceAnalyseRecharge()
    {
        return m_performanceAnalyseSkillRecharge;
    }

    public void SetScannable(ScannableObject scannableAvailable)
    {
        m_scannableAvailable = scannableAvailable;
    }

    public bool CanScan()
    {
        return m_scannableAvailable != null;
    }

    /// <summary>
    /// Reads the blocking flag from the current area's data; call-ins are allowed only when that
    /// flag is false.
    /// </summary>
    public bool CheckCallInSkillsAvailable()
    {
        return !JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills();
    }

    public SystemTimedSkill GetAutoTagTimer()
    {
        return m_autoTagSkillRecharge;
    }

    public SystemTimedSkill GetScanTimer()
    {
        return m_scanSkillRecharge;
    }
    #endregion

    #region [ABILITIES]
    /// <summary>
    /// All fighters share one random spawn point near the player ship and line up along world X.
    /// With m_numToSpawn of 3 they sit at offsets 0, 50 and 100, and their entry lines start after
    /// 3, 6 and 9 seconds so they do not overlap.
    /// </summary>
    public void DoCallFighters()
    {
        // Spawn ships
        Vector3 dir = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-m_verticality, m_verticality), UnityEngine.Random.Range(-1.0f, 1.0f));
        Vector3 spawnPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position + (dir * m_friendlyFighterSpawnDistance);

        for (int it1 = 0; it1 < m_numToSpawn; it1++)
        {
            GameObject fighter = Instantiate(m_friendlyFighterPrefab);
            fighter.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(isPickup: false);
            fighter.transform.position = spawnPosition + new Vector3(it1 * 50,  0,  0);

            FriendlyShipSpeech speech = fighter.GetComponent<FriendlyShipSpeech>();
            // Integer Random.Range excludes its upper bound, so any entry of the array can be
            // picked.
            ProcessedLanguageData.ProcessedString textString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_friendlyFighterEntryVoiceLines[UnityEngine.Random.Range(0, m_friendlyFighterEntryVoiceLines.Length)])
                .GetProcessed((speech.GetCallsign()));
            speech.DoSpeech(textString, 3f + 3 * it1,   3f);
        }
        
        // The station occupant's own line is requested once, after all fighters are spawned.
        JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.AbilityFighterSupport, GetOccupiedBy());
    }

    /// <summary>
    /// Places one cruiser at a random offset from the player ship, using the same direction rule
    /// and distance as the fighters. It then queues the occupant's line and the cruiser's entry
    /// line, which has no callsign.
    /// </summary>
    public void DoCallCruiser()
    {
        // Spawn ships
        Vector3 dir = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-m_verticality, m_verticality), UnityEngine.Random.Range(-1.0f, 1.0f));
        Vector3 spawnPosition = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position + (dir * m_friendlyFighterSpawnDistance);

        GameObject cruiser = Instantiate(m_friendlyCruiserPrefab);
        cruiser.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(isPickup: false);
        cruiser.transform.position = spawnPosition;           

        JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.AbilityCruiserSupport, GetOccupiedBy());

        FriendlyShipSpeech speech = cruiser.GetComponent<FriendlyShipSpeech>();
        ProcessedLanguageData.ProcessedString textString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_cruiserEntryVoiceLines[UnityEngine.Random.Range(0, m_cruiserEntryVoiceLines.Length)])
                .GetProcessed();
        speech.DoSpeech(textString, 3f,   3f);
    }

    /// <summary>
    /// Runs when the scan skill starts; the start condition has just confirmed that a scannable is
    /// set.
    /// </summary>
    private void OnScanStart()
    {
        m_scannerHierarchy.CustomActivate(true);

        WingroveAudio.WingroveRoot.Instance.PostEventGO("SCANNER_START", m_audioVoice.GetAudioVoiceTarget());

        m_scannableAvailable.StartScanning();
    }

    /// <summary>
    /// Hides the scanner visuals and stops the sound, but does not mark the object as scanned.
    /// </summary>
    private void OnScanCancelled()
    {
        m_scannerHierarchy.CustomActivate(false);

        WingroveAudio.WingroveRoot.Instance.PostEventGO("SCANNER_STOP", m_audioVoice.GetAudioVoiceTarget());
    }

    /// <summary>
    /// Rechecks the scannable because it may have been cleared between the start of the scan and
    /// its finish.
    /// </summary>
    private void OnScanEnd()
    {
        m_scannerHierarchy.CustomActivate(false);

        WingroveAudio.WingroveRoot.Instance.PostEventGO("SCANNER_STOP", m_audioVoice.GetAudioVoiceTarget());

        if (m_scannableAvailable != null)
        {
            ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();

            // The direction points from the scanned object toward the ship and is taken before
            // SetScanned is called.
            Vector3 directionToLookAwayFrom = (shipSystems.transform.position - m_scannableAvailable.transform.position).normalized;
            m_scannableAvailable.SetScanned();
            // Clearing every navigation instruction first leaves the fly-away instruction as the
            // only one queued.
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().ClearAll();
            shipSystems.GetNavigationSystem().AddInstruction(new NavigationInstructionFlyInDirection(shipSystems, directionToLookAwayFrom, 15f), true);
        }
    }

    #endregion

    #region [OVERRIDES]
    /// <summary>
    /// True when any skill is recharging.
    /// </summary>
    public override bool CanRechargeSkill()
    {
        return m_callFightersSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
            || m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
            || m_autoTagSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
            || m_callCruiserSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
            || m_performanceAnalyseSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging;
    }

    /// <summary>
    /// Collects every skill in the Recharging state and skips the recharge of one, chosen
    /// uniformly. If fighters and scan are both recharging, each has a one-in-two chance; with
    /// none, nothing happens.
    /// </summary>
    public override void RechargeSkill()
    {
        List<SystemTimedSkill> rechargeableSkills = new List<SystemTimedSkill>();

        if (m_callFightersSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
            rechargeableSkills.Add(m_callFightersSkillRecharge);

        if (m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
            rechargeableSkills.Add(m_scanSkillRecharge);

        if (m_autoTagSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
            rechargeableSkills.Add(m_autoTagSkillRecharge);

        if (m_callCruiserSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
            rechargeableSkills.Add(m_callCruiserSkillRecharge);

        if (m_performanceAnalyseSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
            rechargeableSkills.Add(m_performanceAnalyseSkillRecharge);

        if (rechargeableSkills.Count > 0)
        {
            rechargeableSkills[UnityEngine.Random.Range(0, rechargeableSkills.Count)].SkipRecharge();
        }
    }
    #endregion

    #region [UPDATE]
    private void Update()
    {
        // Read before the skills are stepped below, so highlighting and the sitting animation
        // follow last frame's states.
        bool skillRunning = m_callFightersSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_autoTagSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_callCruiserSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
            || m_performanceAnalyseSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running;

        SetSkillHighlighted(skillRunning);

        if (skillRunning && GetOccupiedBy() != null)
        {
            GetOccupiedBy().GetAnimation().SetAtStationSittingActive();
        }

        m_callFightersSkillRecharge.Update();
        m_scanSkillRecharge.Update();
        m_autoTagSkillRecharge.Update();
        m_callCruiserSkillRecharge.Update();
        m_performanceAnalyseSkillRecharge.Update();

        // Update alerts;
        bool scanning = m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running;
        // Forced false while scanning, so the ready alert and the scanning alert are never
        // registered together.
        bool canScan = CanScan() && !(m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running);

        if (m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            m_scanningAlert.m_progress = m_scanSkillRecharge.GetRunTimerNormalised();
        }

        // Register or remove only on a change, so each alert is added once and removed once per
        // transition.
        if (scanning != m_showingScanningAlert)
        {
            m_showingScanningAlert = scanning;

            if (m_showingScanningAlert)
            {
                JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_scanningAlert);
            }
            else
            {
                JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_scanningAlert);
            }
        }

        if (canScan != m_showScanReadyAlert)
        {
            m_showScanReadyAlert = canScan;

            if(m_showScanReadyAlert)
            {
                JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_scanReadyAlert);
            }
            else
            {
                JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_scanReadyAlert);
            }
        }


        // Abandons a scan when the occupant has left or the scannable is gone. SkipRecharge stops
        // the abandoned scan from leaving a cooldown. The alerts above were already decided this
        // frame, so they catch up on the next one.
        if (m_scanSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            if (GetOccupiedBy() == null || !CanScan())
            {
                m_scanSkillRecharge.CancelSkill();
                m_scanSkillRecharge.SkipRecharge();
            }
        }

        // The timer grows only while the skill runs and resets only after a tag succeeds. With no
        // candidates it stays over the threshold, and the search repeats every frame until an
        // enemy can be tagged.
        if (m_autoTagSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            m_autoTagTimer += Time.deltaTime;
            if(m_autoTagTimer >= m_autoTagFrequency)
            {
                TargetIdentifier closestTag = null;
                float minDist = 0;
                // Tag targets as they come to the player.
                foreach (TargetIdentifier testTarget in JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
                {
                    if (!testTarget.IsTagged() && testTarget.IsTaggable())
                    {
                        float distance = (testTarget.GetPosition() - JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position).magnitude;

                        // The null check accepts the first candidate even though minDist starts at
                        // 0; later candidates must be strictly closer.
                        if (closestTag == null || distance < minDist)
                        {
                            closestTag = testTarget;
                            minDist = distance;
                        }
                    }
                }

                if (closestTag != null)
                {
                    closestTag.SetTagged();
                    m_autoTagTimer = 0f;
                }
            }
        }

		// Route announcements run only while current area information exists.
		if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation() != null)
		{
			AreaData _currentArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();

			AreaData _targetArea = JalreFen.Singleton<ObjectiveManager>.Instance.GetTargetArea();

			// On a change of either area, the flags and timer are reset and the method returns, so
			// announcing starts from the next frame at the earliest.
			if(_currentArea != m_lastAreaDataSetForThis || _targetArea != m_lastAreaDataSetForTarget)
			{
				m_lastAreaDataSetForThis = _currentArea;
				m_lastAreaDataSetForTarget = _targetArea;

				m_hasAnnouncedFastestRoute = false;
				m_hasAnnouncedSafestRoute = false;

				if(_targetArea == _currentArea)
				{
					// Expecting a warp in a bit, so will announce things then.
					m_announceTimer = 5f;
				}
				else
				{
					m_announceTimer = 12f;
				}

				return;
			}


			// The countdowns run only while the station is occupied.
			if (GetOccupiedBy() != null)
			{
				if(!m_hasAnnouncedFastestRoute)
				{
					// Already at the target, so it announces arrival and marks both routes as
					// done.
					if(_targetArea == _currentArea)
					{
						JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.ReachedDestination, GetOccupiedBy());

						m_hasAnnouncedFastestRoute = true;
						m_hasAnnouncedSafestRoute = true;
					}
					else
					{
						m_announceTimer -= Time.deltaTime;

						if(m_announceTimer < 0f)
						{
							// Resetting to 8 makes the safest-route line follow the fastest-route
							// line by 8 seconds. With the initial 12, the fastest route is spoken
							// after 12 occupied seconds and the safest route 8 seconds later.
							m_announceTimer = 8f;

							int routeLength;

							AreaData fastestRoute = JalreFen.Singleton<AreaManager>.Instance.GetFastestRoute(_currentArea, _targetArea, out routeLength);

							// When both route queries return the same area, only one route line is
							// spoken and both flags are set.
							if(JalreFen.Singleton<AreaManager>.Instance.GetSafestRoute(_currentArea, _targetArea, out routeLength) != fastestRoute)
							{
								JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.FastestRoute, GetOccupiedBy(), fastestRoute.GetFullNameFormattedInline());
								m_hasAnnouncedFastestRoute = true;
							}
							else
							{
								JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.OnlyRoute, GetOccupiedBy(), fastestRoute.GetFullNameFormattedInline());
								m_hasAnnouncedFastestRoute = true;
								m_hasAnnouncedSafestRoute = true;
							}
						}
					}

					
				}
				else
				{
					if(!m_hasAnnouncedSafestRoute)
					{
						m_announceTimer -= Time.deltaTime;

						if(m_announceTimer < 0f)
						{
							int routeLength;

							AreaData safestRoute = JalreFen.Singleton<AreaManager>.Instance.GetSafestRoute(_currentArea, _targetArea, out routeLength);

							JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.SafestRoute, GetOccupiedBy(), safestRoute.GetFullNameFormattedInline());
							m_hasAnnouncedSafestRoute = true;
						}
					}
				}
			}
		}
    }
    #endregion
}
