/*
 * Raises context-sensitive gameplay hints in the top-bar info queue while a mission runs, and
 * stops repeating them once they have been on screen long enough. Start builds one
 * TopBarMissionTip per hint, pairing a condition delegate with a queued alert request and optional
 * pointer targets. Some hints are added only if a crew member in the campaign save has a matching
 * skill. Update drives the tips each frame: they register or withdraw their requests as conditions
 * change, and they count how long their request is the one on display. OnEnable loads each tip's
 * campaign-wide display total from save data, and OnDisable adds this mission's seconds back into
 * it.
 */
using UnityEngine;
using System;
using JalreFen;
using System.Collections.Generic;
using WingroveAudio;
using Rewired;
using UnityEngine.UI;

public class TopBarMissionTipsConstant : Singleton<TopBarMissionTipsConstant>
{
    /// <summary>
    /// Filled only by Start through the CreateHint overloads. List order decides which tips get a
    /// full update on a given frame in Update, and it is also the order used when saving and
    /// loading display times.
    /// </summary>
    List<TopBarMissionTip> m_allMissionTips = new List<TopBarMissionTip>();

    /// <summary>
    /// Skill assets assigned in the inspector. Start uses them to decide which skill hints to
    /// create, and the matching Check methods use them again to confirm that the crew member at the
    /// station has the skill.
    /// </summary>
    [SerializeField]
    CrewSkillAbilityBool m_shieldReplenishSkill;

    [SerializeField]
    CrewSkillAbilityBool m_fightersCallInSkill;

    [SerializeField]
    CrewSkillAbilityBool m_stealthSkill;

    [SerializeField]
    CrewSkillAbilityBool m_focusSkill;

    [SerializeField]
    CrewSkillAbilityBool m_weaponsBackupSkill;

    [SerializeField]
    CrewSkillAbilityBool m_shieldBackupSkill;

    [SerializeField]
    CrewSkillAbilityBool m_boostSkill;

    /// <summary>
    /// Filled lazily by GetShipSystems on first use and reused after that.
    /// </summary>
    private ShipSystems m_shipSystems = null;

    /// <summary>
    /// Set through SetDisabledForMission. While true, Update does nothing at all, so tips keep
    /// whatever queue state they had when disabled.
    /// </summary>
    private bool m_isDisabled = false;

    private void OnEnable()
    {
        // Runs on every enable. On the first enable the list is still empty, so nothing is loaded
        // until Start calls this method directly at its end.
        SaveData data = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
        foreach (TopBarMissionTip tip in m_allMissionTips)
        {
            // Copies each tip's stored campaign total into the tip. Start calls this again after
            // creating the tips, since the list is empty on the first enable.
            tip.SetSecondsShownForEver(data.GetTimeHintShownFor(tip.m_identifier));
        }
    }

    private void OnDisable()
    {
        // Skips saving when no save-access instance exists. In that case this mission's seconds
        // are not added to the campaign totals.
        if(Singleton<SaveTypeAccess>.Instance != null)
        {
            SaveData data = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
            foreach (TopBarMissionTip tip in m_allMissionTips)
            {
                // Adds to the stored total rather than replacing it. A tip that was never shown
                // adds zero.
                data.AddTimeHintShownFor(tip.m_identifier, tip.m_secondsShownForThisMission);
            }
        }
    }

    /// <summary>
    /// One hint: a condition, the alert request it pushes to the queue, and the on-screen time it
    /// has used up. The owning component calls Update or LiteUpdate on it each frame, and Remove
    /// when hints must be cleared.
    /// </summary>
    public class TopBarMissionTip
    {
        System.Func<bool> m_shouldShowEvalFunc;
        /// <summary>
        /// Optional. When set, it supplies an extra object for the pointer arrow each time a full
        /// update runs while the tip is queued.
        /// </summary>
        System.Func<GameObject> m_getAdditionalPointerObject;

        /// <summary>
        /// Holds the language key the tip was built from. The key also serves as the save-data key
        /// for the tip's campaign-wide display time.
        /// </summary>
        public string m_identifier;

        /// <summary>
        /// Starts with no target. The constructor attaches it to the request, and Update later
        /// points it at whatever the object getter returns.
        /// </summary>
        HintArrowPointerManager.PointerHint m_pointerHint = new HintArrowPointerManager.PointerHint(null);

        /// <summary>
        /// Counts only frames on which this tip's request is the one being shown. It resets only
        /// when a new instance of the component is created.
        /// </summary>
        public float m_secondsShownForThisMission;
        /// <summary>
        /// Loaded from save at enable and not increased during the mission. A tip is queued only
        /// while this stays under 90 seconds.
        /// </summary>
        public float m_secondsShownForEver;
        /// <summary>
        /// Mirrors whether the request is registered with the queue. Remove and Update check it so
        /// a request is never registered twice or removed when it is not present.
        /// </summary>
        public bool m_isCurrentlyQueued;

        public TopBarInfoQueue.TopBarRequest m_request;

        GameObject m_pointerObject = null;

        public TopBarMissionTip(System.Func<bool> evalFunc, System.Func<GameObject> objectGetFunc, string id, TopBarInfoQueue.TopBarRequest req)
        {
            m_request = req;

            m_shouldShowEvalFunc = evalFunc;
            m_identifier = id;
            m_getAdditionalPointerObject = objectGetFunc;
            // Attaches the tip's own pointer hint after any name-based hints CreateHint has
            // already added. This hint is the one whose target is retargeted at run time.
            m_request.AddPointerHint(m_pointerHint);
        }

        public void SetSecondsShownForEver(float amt)
        {
            m_secondsShownForEver = amt;
        }

        public float GetSecondsShownFor()
        {
            return m_secondsShownForThisMission;
        }

        /// <summary>
        /// Used on the frames between full updates. It keeps the display timer accurate but makes
        /// no queue decisions and does not evaluate the condition.
        /// </summary>
        public void LiteUpdate(bool currentlyShown)
        {
            if (currentlyShown)
            {
                m_secondsShownForThisMission += Time.deltaTime;
            }
        }

        public void Remove()
        {
            // Only acts while queued, so repeated calls each frame, as Update makes while hints
            // are blocked, do not touch the queue again.
            if (m_isCurrentlyQueued)
            {
                Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_request);
                m_isCurrentlyQueued = false;
            }
        }

        /// <summary>
        /// Applies the full rule set. A tip joins the queue only when it has been shown under 30
        /// seconds this mission, under 90 seconds across the campaign, and its condition holds.
        /// Once queued, it leaves when this mission's time passes 30 seconds or the condition turns
        /// false. For example, a tip with 85 stored seconds can still queue, but at 90 it never
        /// queues again.
        /// </summary>
        public void Update(bool currentlyShown)
        {
            if (currentlyShown)
            {
                m_secondsShownForThisMission += Time.deltaTime;
            }

            // The condition delegate runs only after the two time limits pass, because && stops at
            // the first false test. Tips that have used up their time therefore never evaluate
            // their condition.
            if (!m_isCurrentlyQueued)
            {
                if (m_secondsShownForThisMission < 30f && m_secondsShownForEver < 90f && m_shouldShowEvalFunc())
                {
                    Singleton<TopBarInfoQueue>.Instance.RegisterRequest(m_request);
                    m_isCurrentlyQueued = true;
                }
            }
            else
            {
                // Uses a strict greater-than, so a tip queued exactly at 30 seconds leaves on the
                // next full update after it is shown further.
                if (m_secondsShownForThisMission > 30f || !m_shouldShowEvalFunc())
                {
                    Singleton<TopBarInfoQueue>.Instance.RemoveRequest(m_request);
                    m_isCurrentlyQueued = false;
                }
            }

            // Retargets the pointer on every full update while queued, so it follows whichever
            // object currently matches, such as the crew member closest to death. A getter
            // returning null leaves the pointer with no target.
            if (m_isCurrentlyQueued && m_getAdditionalPointerObject != null)
            {
                GameObject additional = m_getAdditionalPointerObject();
                m_pointerHint.m_pointerPointAt = additional;
            }
        }
    }

    /// <summary>
    /// Overload for hints that have no run-time pointer object. It forwards a null object getter.
    /// </summary>
    void CreateHint(System.Func<bool> evalFunc, string langText, params string [] pointerHints)
    {
        CreateHint(evalFunc, null, langText, pointerHints);
    }

    void CreateHintMultiControl(System.Func<bool> evalFunc, string langText, string langTextController, params string[] pointerHints)
    {
        CreateHintMultiControl(evalFunc, null, langText, langTextController, pointerHints);
    }

    /// <summary>
    /// Builds a single-text alert from the processed language entry. Each pointer-hint name is
    /// added as a PointerHint. A name ending in '#' expands into fourteen hints: "EXTINGUISHER#"
    /// becomes "EXTINGUISHER0" through "EXTINGUISHER13".
    /// </summary>
    void CreateHint(System.Func<bool> evalFunc, System.Func<GameObject> objectFunc, string langText, params string[] pointerHints)
    {
        TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Alert(
            Singleton<LanguageCatalogue>.Instance.GetNamedText(langText).GetProcessed(), null, null, 5f, 10f, 10f, 10);

        foreach(string hint in pointerHints)
        {
            if (hint.EndsWith("#"))
            {
                // ends in a hash - then do 0-13 instead.
                for (int i = 0; i < 14; ++i)
                {
                    // Replace substitutes every '#' in the name, not only the trailing one.
                    string str = hint.Replace("#", i.ToString());
                    req.AddPointerHint(new HintArrowPointerManager.PointerHint(str));
                }
            }
            else
            {
                req.AddPointerHint(new HintArrowPointerManager.PointerHint(hint));
            }
        }

        TopBarMissionTip tip = new TopBarMissionTip(evalFunc, objectFunc, langText, req);
        m_allMissionTips.Add(tip);
    }

    /// <summary>
    /// Same as CreateHint, but the alert carries a second text from langTextController. Only
    /// langText is used as the tip's identifier, so both texts share one stored display time.
    /// </summary>
    void CreateHintMultiControl(System.Func<bool> evalFunc, System.Func<GameObject> objectFunc, string langText, string langTextController, params string[] pointerHints)
    {
        TopBarInfoQueue.TopBarRequest req = TopBarInfoQueue.TopBarRequest.Alert(
            Singleton<LanguageCatalogue>.Instance.GetNamedText(langText).GetProcessed(),
            Singleton<LanguageCatalogue>.Instance.GetNamedText(langTextController).GetProcessed(), null, 5f, 10f, 10f, 10);

        foreach (string hint in pointerHints)
        {
            if (hint.EndsWith("#"))
            {
                // ends in a hash - then do 0-13 instead.
                for (int i = 0; i < 14; ++i)
                {
                    string str = hint.Replace("#", i.ToString());
                    req.AddPointerHint(new HintArrowPointerManager.PointerHint(str));
                }
            }
            else
            {
                req.AddPointerHint(new HintArrowPointerManager.PointerHint(hint));
            }
        }

        TopBarMissionTip tip = new TopBarMissionTip(evalFunc, objectFunc, langText, req);
        m_allMissionTips.Add(tip);
    }

    /// <summary>
    /// Returns true as soon as any crew member carries an item of the given category. An empty crew
    /// list, or crew carrying nothing, gives false.
    /// </summary>
    bool IsAnyCrewCarrying(CarryableItem.CarryableItemCategory itemType)
    {
        foreach(CharacterAvatar crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            if(crew.GetInMissionController().GetCurrentCarriedItem() != null)
            {
                if (crew.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == itemType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void Start()
    {
        // Fire hint: at least one fire is burning and nobody is holding an extinguisher. Pointer
        // hints cover extinguisher names 0 to 13.
        CreateHint(
            delegate {
                return GetShipSystems().GetFireManager().GetFireCount() > 0 && !IsAnyCrewCarrying(CarryableItem.CarryableItemCategory.FireExtinguisher);
            },
            "topbarhint_fires_not_extinguished",
            new string[] { "EXTINGUISHER#" });

        // Incapacitated hint: fires only when nobody carries a medical kit and at least one crew
        // member is incapacitated.
        CreateHint(
            delegate {
                if (!IsAnyCrewCarrying(CarryableItem.CarryableItemCategory.MedicalKit))
                {
                    foreach (var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
                    {
                        if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
                        {
                            return true;
                        }
                    }
                }
                return false;
            },
            delegate {
                // Picks the incapacitated crew member with the least time until death. With timers
                // of 12 and 7, the arrow points at the one with 7. Returns null when nobody is
                // incapacitated.
                var crewList = Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
                float minTime = float.MaxValue;
                GameObject resultObj = null;
                foreach (var crew in crewList)
                {
                    if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated &&
                        crew.GetHealthState().GetTimeUntilDead() < minTime)
                    {
                        resultObj = crew.gameObject;
                        minTime = crew.GetHealthState().GetTimeUntilDead();
                    }
                }
                return resultObj;
            },
            "topbarhint_crew_incapacitated",
            new string[] { "MEDICALKIT#" });

        // Boarding hint: enemy on-board targets exist and nobody holds a projectile weapon. The
        // arrow points at the first enemy in the target list.
        CreateHint(
            delegate {
                if (!IsAnyCrewCarrying(CarryableItem.CarryableItemCategory.ProjectileWeapon)
                    && Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam).Count > 0)
                    return true;

                return false;
            },
            delegate {
                var enemyTargetsList = Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam);
                if (enemyTargetsList.Count > 0)
                    return enemyTargetsList[0].gameObject;

                return null;
            },
            "topbarhint_boarded",
            new string[] { "PHASERIFLE#" });

		CreateHint(
			delegate () {
				return GetShipSystems().GetShipStations().GetCommsStation().GetOccupiedBy() == null;
			},
            "topbarhint_no_comms_officer",
            new string[] { "STATION_COMMS" }
		);

		// These two pilot hints split on HasAsteroids, so at most one of them can be true at a
		// time. The asteroid-only hint below it ignores the pilot station.
		CreateHint(
			delegate () {
				return Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasAsteroids() && (GetShipSystems().GetShipStations().GetPilotStation().GetOccupiedBy() == null);
			},
            "topbarhint_evasiveness_nopilot_asteroids",
            new string[] { "STATION_CAPTAIN" }
		);

        CreateHint(
            delegate () {
                return !Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasAsteroids() && (GetShipSystems().GetShipStations().GetPilotStation().GetOccupiedBy() == null);
            },
            "topbarhint_evasiveness_nopilot",
            new string[] { "STATION_CAPTAIN" }
        );

        CreateHint(
            delegate () {
                return Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasAsteroids();
            },
            "topbarhint_evasiveness_asteroids",
            new string[] { }
        );

        CreateHint(
            CheckManyFightersFewGunners,
            "topbarhint_many_fighters_few_gunners",
            new string[] { }
        );

        CreateHint(
            CheckUntaggedFighters,
            "topbarhint_reminder_tagging",
            new string[] { }
        );

        CreateHint(
            CheckNoWaypointTagged,
            "topbarhint_no_waypoint_tagged",
            new string[] { }
        );

        CreateHint(
            CheckNoWaypointTaggedRoutes,
            "topbarhint_no_waypoint_tagged_routes",
            new string[] { }
        );

        // The condition and the object getter scan the crew with the same tests, so the arrow
        // lands on the first crew member that makes the condition true.
        CreateHint(CheckExternalCrew, GetCheckExternalCrew, "topbarhint_crew_external_no_spacesuit", new string[] { });

        CreateHint(CheckChargingWithEnemies, "topbarhint_charging_hyperjump_enemies", new string[] { });

        CreateHint(
            CheckEnginePower, "topbarhint_no_power_engines", new string[] { "STATION_ENGINEER" }
        );

        // Uses the two-text form, so the alert has separate keyboard/mouse and gamepad wording.
        CreateHintMultiControl(
            CheckCanFastForward, "topbarhint_fastforward_kbmouse", "topbarhint_fastforward_gamepad", new string[] { }
        );

        // The four medical-bay and escape-pod hints below it check different states.
        // CheckMedBayEmptyMedKitsRemain and CheckMedBayEmptySuggestEscape cannot both be true at
        // once.
        CreateHint(CheckMedBaySuggestion, "topbarhint_medbay_use", new string[] { "STATION_MEDBAY" });
        CreateHint(CheckMedBayEmptyMedKitsRemain, "topbarhint_medbay_finished", new string[] { });
        CreateHint(CheckMedBayEmptySuggestEscape, "topbarhint_medbay_finished_escape_pod", new string[] { });
        CreateHint(CheckCrewInEscapePod, "topbarhint_medbay_escape_pod", new string[] { });
        CreateHint(CheckCriticalEscapePod, "topbarhint_medbay_critical_escape_pod", new string[] { });

        CreateHint(CanScanCurrently, "topbarhint_scan_currently_lined_up", new string[] { "COMMS_STATION" });
        CreateHint(ReadyToJumpButNoPower, "topbarhint_not_enough_power_jump", new string[] { "REACTOR" });
        CreateHint(CanLand, "topbarhint_tag_to_land", new string[] { });

        // Fires as soon as any engine reports destroyed. With no engines the result is false.
        CreateHint(
            delegate () {
                foreach(var engine in GetShipSystems().GetEngines())
                {
                    if(engine.IsDestroyed())
                    {
                        return true;
                    }
                }

                return false;
            },
            "topbarhint_engine_destroyed",
            new string[] { }
        );

        CreateHint(
            delegate () {
                return GetShipSystems().GetOxygenSystem().IsDestroyed();
            },
            "topbarhint_oxygen_repair",
            new string[] { "SYSTEM_OXYGEN" }
        );

        CreateHint(ConduitDamaged, FindDamagedConduit, "topbarhint_conduit_damaged_fire", new string[] {});

        CreateHint(ReactorDamagedSlightly, "topbarhint_reactor_damaged", new string[] { "REACTOR" });

        // These flags are gathered from the campaign save's crew roster, not from the crew in this
        // mission. Each |= keeps a flag true once any one member has that skill.
        int highestLevelCrew = 0;
        bool hasShieldReplenishLeader = false;
        bool hasFighterLeader = false;
        bool hasStealthLeader = false;
        bool hasFocusLeader = false;
        bool hasBackupShield = false;
        bool hasBackupWeapons = false;
        bool hasBoostLeader = false;

        foreach (var crewMember in Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew())
        {
            // Keeps the highest zero-based level across the roster. The thresholds below (4 and 5)
            // compare against this zero-based value.
            highestLevelCrew = Mathf.Max(Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(crewMember.GetRolePrimary().GetXP()), highestLevelCrew);

            hasShieldReplenishLeader |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_shieldReplenishSkill, crewMember);
            hasFighterLeader |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_fightersCallInSkill, crewMember);
            hasStealthLeader |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_stealthSkill, crewMember);
            hasFocusLeader |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_focusSkill, crewMember);
            hasBackupShield |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_shieldBackupSkill, crewMember);
            hasBackupWeapons |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_weaponsBackupSkill, crewMember);
            hasBoostLeader |= Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boostSkill, crewMember);
        }

        // Hints from here on are created only when the roster qualifies. The decision is made once
        // in Start and is not revisited during the mission.
        if (highestLevelCrew >= 4)
        {
            CreateHint(
                delegate ()
                {
                    if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 3)
                    {
                        return true;
                    }

                    return false;
                },
                "topbarhint_generic_highlevel",
                new string[] { }
            );
        }

        // The focus and boost hints are created only while the top crew level is below 5
        // (zero-based). Rosters at that level or above do not get them.
        if (hasFocusLeader && highestLevelCrew < 5)
        {
            CreateHint(CheckFocus, "topbarhint_weapons_focus", new string[] { });
        }

        if (hasBackupShield)
        {
            CreateHint(CheckBackupShields, "topbarhint_security_backup_power", new string[] { "STATION_SECURITY" });
        }

        if (hasBackupWeapons)
        {
            CreateHint(CheckBackupWeapons, "topbarhint_weapons_backup_power", new string[] { });
        }

        if (hasBoostLeader && highestLevelCrew < 5)
        {
            CreateHint(CheckBoostSkill, "topbarhint_engineer_boost", new string[] { "STATION_ENGINEER" });
        }

        if (hasStealthLeader)
        {
            CreateHint(CheckStealth, "topbarhint_security_stealth", new string[] { "STATION_SECURITY" });
        }

        if (hasShieldReplenishLeader)
        {
            CreateHint(CheckShieldsLow, "topbarhint_security_replenish_shield", new string[] { "STATION_SECURITY" });
        }

        if (hasFighterLeader)
        {
            CreateHint(CheckCallFighters, "topbarhint_comms_fighters", new string[] { "STATION_COMMS" });
        }

        // Loads saved display totals now that the tips exist. The earlier automatic OnEnable ran
        // while the list was empty.
        OnEnable();
    }

    /// <summary>
    /// Shared gate for most checks. It returns false while the ship is landed, landing or taking
    /// off. When checkStealth is true, it also returns false while the security station's stealth
    /// skill is running.
    /// </summary>
    bool DoNormalChecks(bool checkStealth)
    {
        var state = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
        if (state == PlayerShipMotionControl.CurrentShipState.Landed || state == PlayerShipMotionControl.CurrentShipState.Landing
            || state == PlayerShipMotionControl.CurrentShipState.TakingOff)
        {
            return false;
        }

        if (checkStealth && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation().GetStealthSkillTimer().GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Land hint: normal flight, no outward objectives left, and the current area is the mission's
    /// start area. DoNormalChecks is called with stealth ignored, so this hint can show during
    /// stealth.
    /// </summary>
    bool CanLand()
    {
        if (DoNormalChecks(false)
            && !Singleton<ObjectiveManager>.Instance.DoAnyOutwardsMissionObjectivesRemain()
            && (Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea())
            && (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight)
            )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Suggests conduit repair only when no fires are burning. Returns on the first destroyed
    /// conduit found.
    /// </summary>
    bool ConduitDamaged()
    {
        if (DoNormalChecks(false))
        {
            if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().GetFireCount() == 0)
            {
                foreach (var conduit in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllPowerConduits())
                {
                    if (conduit.IsDestroyed())
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first destroyed conduit without checking for fires. The pointer is only used
    /// while ConduitDamaged holds, and that method does check.
    /// </summary>
    GameObject FindDamagedConduit()
    {
        foreach (var conduit in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllPowerConduits())
        {
            if (conduit.IsDestroyed())
            {
                return conduit.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// True when the reactor is in its Normal state yet has fewer than two full health-bar
    /// sections, meaning zero or one.
    /// </summary>
    bool ReactorDamagedSlightly()
    {
        if (DoNormalChecks(false))
        {
            if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.Normal
                && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().GetFullHealthBarSections() < 2)
            {
                return true;
            }
        }

        return false;
    }

    bool CanScanCurrently()
    {
        if (DoNormalChecks(false))
        {
            if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetCommsStation().CanScan())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gives false whenever hyperspace is not Off, so it only applies before charging begins.
    /// </summary>
    bool ReadyToJumpButNoPower()
    {
        bool enoughPower;
        bool systemsDamage;
        PlayerShipMotionControl motion = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController();
        // "can" is the overall verdict and the two out values are specific reasons. The hint fires
        // only when hyperspace is Off, power is enough and systems are undamaged, yet charging
        // still cannot start.
        var can = motion.CanStartHyperspaceCharge(out enoughPower, out systemsDamage);
        if(motion.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off)
        {
            if(enoughPower && !systemsDamage && !can)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the reactor is Critical, the ship has escape pods, and every pod is empty. A
    /// single occupied pod gives false.
    /// </summary>
    bool CheckCriticalEscapePod()
    {
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().GetCurrentState() == ShipSystemHealthReactor.CurrentState.Critical &&
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations().Count > 0)
        {
            // has one or more escape pods
            foreach (var escapePod in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations())
            {
                if (escapePod.GetOccupiedBy() != null)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when a pod has an occupant whose movement mode is not EscapePod. It checks each pod and
    /// stops at the first match.
    /// </summary>
    bool CheckCrewInEscapePod()
    {
        foreach (var escapePod in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations())
        {
            if (escapePod.GetOccupiedBy() != null && escapePod.GetOccupiedBy().GetMovementController().GetCurrentMovementMode() != CharacterMovementController.MovementMode.EscapePod)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Needs some medical-bay capacity left and at least one incapacitated crew member whose health
    /// ratio is below 0.5.
    /// </summary>
    bool CheckMedBaySuggestion()
    {
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetMedicalBayStation().GetCapacityNormalised() > 0)
        {
            foreach(var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            {
                if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated &&
                    (crew.GetHealthState().GetCurrentHealthTotal() / crew.GetHealthState().GetMaxHealth() < 0.5f))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Applies only when the bay has no capacity left and at least two incapacitated crew are under
    /// half health. It is true if any medical-kit carriable still exists among the ship's
    /// carriables.
    /// </summary>
    bool CheckMedBayEmptyMedKitsRemain()
    {
        if(Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetMedicalBayStation().GetCapacityNormalised() <= 0)
        {
            // empty
            int incapacitatedCount = 0;
            foreach (var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            {
                if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated &&
                    (crew.GetHealthState().GetCurrentHealthTotal() / crew.GetHealthState().GetMaxHealth() < 0.5f))
                {
                    incapacitatedCount++;
                }
            }

            if(incapacitatedCount >= 2)
            {
                // whole team needs it (/have died) - check for unused medikits
                foreach(var carryable in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllCarriables())
                {
                    if(carryable.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
                    {
                        return true; // still medikits on bridge.
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Mirror of CheckMedBayEmptyMedKitsRemain. With the bay empty and two or more incapacitated
    /// crew under half health, it is true only when no medical kit is left.
    /// </summary>
    bool CheckMedBayEmptySuggestEscape()
    {
        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetMedicalBayStation().GetCapacityNormalised() <= 0)
        {
            // empty
            int incapacitatedCount = 0;
            foreach (var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            {
                if (crew.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated &&
                    (crew.GetHealthState().GetCurrentHealthTotal() / crew.GetHealthState().GetMaxHealth() < 0.5f))
                {
                    incapacitatedCount++;
                }
            }

            if (incapacitatedCount >= 2)
            {
                // whole team needs it (/have died) - check for unused medikits
                foreach (var carryable in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAllCarriables())
                {
                    if (carryable.GetItemCategory() == CarryableItem.CarryableItemCategory.MedicalKit)
                    {
                        return false; // still medikits on bridge.
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Needs the security station's occupant to have the replenish skill, the skill to be idle and
    /// startable, and at least one shield below 20% normalised health.
    /// </summary>
    private bool CheckShieldsLow()
    {
        var secStation = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation();
        // GetOccupiedBy is tested for null first, so the skill lookup never receives an empty
        // station.
        bool existsSkillWithStuff = secStation.GetOccupiedBy() != null && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_shieldReplenishSkill, secStation.GetOccupiedBy());

        if (existsSkillWithStuff)
        {
            var replenishSkill = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation().GetReplenishSkillTimer();

            if (replenishSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
        && replenishSkill.CanStart())
            {
                foreach (var shield in Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShields())
                {
                    if (shield.GetNormalisedHealth() < 0.2f)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs at least one weapon station's focus skill to be idle and startable, and more than four
    /// active enemies. The gate passes stealth as true, so the hint is suppressed while stealth
    /// runs.
    /// </summary>
    private bool CheckFocus()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        // The order is front, rear, left, right. Any one station qualifying is enough.
        var focusSkills = new SystemTimedSkill[]
        {
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetFrontWeaponStation().GetFocusSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRearWeaponStation().GetFocusSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetLeftWeaponStation().GetFocusSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRightWeaponStation().GetFocusSkillRecharge()
        };

        bool focusAvailable = false;
        foreach (var focusSkill in focusSkills)
        {
            if (focusSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
            && focusSkill.CanStart())
            {
                // can potentially use some
                focusAvailable = true;
            }
        }

        // we want focus to be displayed only if they have atleast 5 enemy ships
        if (focusAvailable && Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 4)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies only while the shield recharger is unpowered. It also needs a skilled security
    /// occupant, an idle startable backup-power skill, and more than two active enemies.
    /// </summary>
    private bool CheckBackupShields()
    {
        if (!Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().IsPowered())
        {
            var secStation = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation();
            bool existsSkillWithStuff = secStation.GetOccupiedBy() != null && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_shieldBackupSkill, secStation.GetOccupiedBy());

            if (existsSkillWithStuff)
            {
                var backupPowerSkill = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation().GetBackupPowerSkillTimer();

                if (backupPowerSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
                    && backupPowerSkill.CanStart())
                {
                    if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 2)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs the reactor system at index 1 to have no functional power units. It also needs at
    /// least one energy-weapon station with an idle startable backup-power skill, and more than two
    /// active enemies.
    /// </summary>
    private bool CheckBackupWeapons()
    {
        var skills = new SystemTimedSkill[] {
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetFrontWeaponStation().GetBackupPowerSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRearWeaponStation().GetBackupPowerSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetLeftWeaponStation().GetBackupPowerSkillRecharge(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRightWeaponStation().GetBackupPowerSkillRecharge()
        };

        // Parallel to skills, with the same front, rear, left, right order. Index i in the loop
        // below pairs each skill with its station's weapon type.
        bool[] isEnergyWeapon = new bool[] {
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetFrontWeaponStation().IsEnergyWeapon(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRearWeaponStation().IsEnergyWeapon(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetLeftWeaponStation().IsEnergyWeapon(),
            Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetRightWeaponStation().IsEnergyWeapon()
        };

        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllSystems()[1].GetCurrentFunctionalPowerUnits() == 0)
        {
            bool hasUsefulSkill = false;
            int i = 0;
            foreach (var skill in skills)
            {
                // Stations without energy weapons are skipped, but i still advances so the two
                // arrays stay aligned.
                if (isEnergyWeapon[i])
                {
                    if (skill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
                    && skill.CanStart())
                    {
                        hasUsefulSkill = true;
                    }
                }
                i++;
            }

            // we want something to be displayed only if they have atleast 3 enemy ships
            if (hasUsefulSkill && Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 2)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The engineer station's occupant must have the boost skill, and the reactor's boost must be
    /// idle and startable. After that, either more than three active enemies or a hazardous area is
    /// enough.
    /// </summary>
    private bool CheckBoostSkill()
    {
        // first check someone actually has the skill.
        var engStation = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation();
        bool existsSkillWithStuff = engStation.GetOccupiedBy() != null && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boostSkill, engStation.GetOccupiedBy());

        if (existsSkillWithStuff)
        {
            var boostSkill = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetBoostSkill();

            // can we start it?
            if (boostSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
                && boostSkill.CanStart())
            {
                if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 3)
                {
                    return true;
                }

                AreaData data = Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
                if (data.GetHazardousInformation() == AreaData.AreaMusicTypeHazardous.Hazardous)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs a skilled security occupant, an idle startable stealth skill, and more than six active
    /// enemies.
    /// </summary>
    private bool CheckStealth()
    {
        var secStation = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation();
        bool existsSkillWithStuff = secStation.GetOccupiedBy() != null && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_stealthSkill, secStation.GetOccupiedBy());

        if (existsSkillWithStuff)
        {
            var stealthSkill = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation().GetStealthSkillTimer();

            if (stealthSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
                && stealthSkill.CanStart())
            {
                // we want to use it if there's more than 6 enemy ships.
                if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 6)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Needs a skilled comms occupant, an idle startable call-fighters skill, and more than seven
    /// active enemies.
    /// </summary>
    private bool CheckCallFighters()
    {
        var commsStation = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetCommsStation();
        bool existsSkillWithStuff = commsStation.GetOccupiedBy() != null && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_fightersCallInSkill, commsStation.GetOccupiedBy());

        if (existsSkillWithStuff)
        {
            var fighterSkill = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetCommsStation().GetCallFightersRecharge();

            if (fighterSkill.GetCurrentState() == SystemTimedSkill.SkillState.Idle
                && fighterSkill.CanStart())
            {
                // we want to use it if there's more than 7 enemy ships.
                if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 7)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when fast-forward is allowed but not active, the normal and stealth gates pass, and a
    /// navigation option is currently tagged.
    /// </summary>
    bool CheckCanFastForward()
    {
        if (Singleton<GameSpeedControls>.Instance.CanFastForward() && !Singleton<GameSpeedControls>.Instance.IsFastForwarding() &&
            DoNormalChecks(true))
        {
            // but if there's a waypoint selected, basically.
            var navSystem = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem();
            if (navSystem.GetCurrentlyTaggedNavigationOption() != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares untagged against tagged enemies. Three untagged and two tagged gives true. An empty
    /// list gives 0 &gt; 0, which is false.
    /// </summary>
    bool CheckUntaggedFighters()
    {
        int taggedCount = 0;
        int untaggedCount = 0;
        foreach(var target in Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam))
        {
            if (target.IsTagged())
            {
                taggedCount++;
            }
            else
            {
                untaggedCount++;
            }
        }

        return untaggedCount > taggedCount;
    }

    /// <summary>
    /// Applies when no enemies are active, no waypoint is tagged, and the ship is not in the
    /// objective's target area. It is true when both route queries return the same result.
    /// </summary>
    bool CheckNoWaypointTagged()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() == 0 && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() == null)
        {
            AreaData ourArea = Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
            AreaData target = Singleton<ObjectiveManager>.Instance.GetTargetArea();

            if(ourArea != target)
            {
                int fastestWarp;
                int safestWarp;

                var safestRoute = Singleton<AreaManager>.Instance.GetFastestRoute(ourArea, target, out fastestWarp);
                var fastestRoute = Singleton<AreaManager>.Instance.GetSafestRoute(ourArea, target, out safestWarp);

                // Compares the two route results by equality. CheckNoWaypointTaggedRoutes uses the
                // opposite test, so only one of the two hints fires in a given situation.
                if (safestRoute == fastestRoute)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when the reactor system at index 2 has no functional power units while the reactor
    /// still has at least one full health-bar section.
    /// </summary>
    bool CheckEnginePower()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetAllSystems()[2].GetCurrentFunctionalPowerUnits() == 0
            && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().GetFullHealthBarSections() > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Warns when the hyperspace state is Charging while two or more enemies are active. It is
    /// suppressed during stealth and landing phases.
    /// </summary>
    bool CheckChargingWithEnemies()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        if (Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging && Singleton<TargetManager>.Instance.GetNumActiveEnemies() >= 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same preconditions as CheckNoWaypointTagged. It fires when the two route results differ,
    /// which is the case where that method stays false.
    /// </summary>
    bool CheckNoWaypointTaggedRoutes()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() == 0 && Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() == null)
        {
            AreaData ourArea = Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
            AreaData target = Singleton<ObjectiveManager>.Instance.GetTargetArea();

            if (ourArea != target)
            {
                int fastestWarp;
                int safestWarp;

                var safestRoute = Singleton<AreaManager>.Instance.GetFastestRoute(ourArea, target, out fastestWarp);
                var fastestRoute = Singleton<AreaManager>.Instance.GetSafestRoute(ourArea, target, out safestWarp);

                if (safestRoute != fastestRoute)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first crew member with no spacesuit in hand who is climbing externally,
    /// following a walk instruction that goes external, or interacting with an external engine.
    /// Returns null if no one matches.
    /// </summary>
    GameObject GetCheckExternalCrew()
    {
        foreach (var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            bool hasSpacesuit = false;

            if (crew.GetInMissionController().GetCurrentCarriedItem() != null)
            {
                if (crew.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == CarryableItem.CarryableItemCategory.SpaceSuit)
                {
                    hasSpacesuit = true;
                }
            }

            if (!hasSpacesuit)
            {
                if (crew.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLaddering)
                {
                    return crew.gameObject;
                }

                // check for instructions

                var currentInstr = crew.GetInstructionRunner().GetCurrentInstruction();

                // The is-check runs before the as-cast, so the cast never yields null here.
                if (currentInstr != null && currentInstr is CharacterInstructionWalkToLocation && (currentInstr as CharacterInstructionWalkToLocation).DoesWalkExternal())
                {
                    return crew.gameObject;
                }

                if (currentInstr != null && currentInstr is CharacterInstructionInteractWithItem && (currentInstr as CharacterInstructionInteractWithItem).IsExternalEngine())
                {
                    return crew.gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Applies the same per-crew tests as GetCheckExternalCrew but returns a bool. Changes to one
    /// method should be copied to the other so the arrow stays on the crew member that triggered
    /// the hint.
    /// </summary>
    bool CheckExternalCrew()
    {
        foreach (var crew in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            bool hasSpacesuit = false;

            if(crew.GetInMissionController().GetCurrentCarriedItem() != null)
            {
                if(crew.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == CarryableItem.CarryableItemCategory.SpaceSuit)
                {
                    hasSpacesuit = true;
                }
            }

            if(!hasSpacesuit)
            {
                if (crew.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLaddering)
                {
                    return true;
                }

                // check for instructions

                var currentInstr = crew.GetInstructionRunner().GetCurrentInstruction();

                if (currentInstr != null && currentInstr is CharacterInstructionWalkToLocation && (currentInstr as CharacterInstructionWalkToLocation).DoesWalkExternal())
                {
                    return true;
                }

                if (currentInstr != null && currentInstr is CharacterInstructionInteractWithItem && (currentInstr as CharacterInstructionInteractWithItem).IsExternalEngine())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when more than four enemies are active and at most two of the four weapon stations are
    /// occupied. For example, five enemies with only front and left manned gives 2 and returns
    /// true.
    /// </summary>
    bool CheckManyFightersFewGunners()
    {
        if (!DoNormalChecks(true))
        {
            return false;
        }

        if (Singleton<TargetManager>.Instance.GetNumActiveEnemies() > 4)
        {
            int numGunners = 0;
            if (GetShipSystems().GetShipStations().GetFrontWeaponStation().GetOccupiedBy())
            {
                numGunners++;
            }
            if (GetShipSystems().GetShipStations().GetRearWeaponStation().GetOccupiedBy())
            {
                numGunners++;
            }
            if (GetShipSystems().GetShipStations().GetLeftWeaponStation().GetOccupiedBy())
            {
                numGunners++;
            }
            if (GetShipSystems().GetShipStations().GetRightWeaponStation().GetOccupiedBy())
            {
                numGunners++;
            }

            if (numGunners <= 2)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resolves ship systems on first call and caches them. Later calls reuse the same instance.
    /// </summary>
    ShipSystems GetShipSystems()
    {
        if(m_shipSystems == null)
        {
            m_shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        }

        return m_shipSystems;
    }

    /// <summary>
    /// Disabling removes every queued request right away. Enabling only clears the flag, and
    /// conditions are re-evaluated on the next full update.
    /// </summary>
    public void SetDisabledForMission(bool disabled)
    {
        m_isDisabled = disabled;

        if(disabled)
        {
            foreach(var tip in m_allMissionTips)
            {
                tip.Remove();
            }
        }
    }

    /// <summary>
    /// Advances once per enabled, unblocked frame. Update uses it to stagger full updates across
    /// tips.
    /// </summary>
    int m_frameCtr;

    private void Update()
    {
        if(!m_isDisabled)
        {
            // While the save's system data blocks hints, every tip is withdrawn each frame and no
            // display time is counted.
            if(Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().BlockHints() == false)
            {
                m_frameCtr++;
                int frameCtr = m_frameCtr;
                int offset = 4;

                // Fetched once per frame and compared by reference with each tip's request, so
                // only the tip on display accumulates time.
                var current = Singleton<TopBarInfoQueue>.Instance.GetCurrentlyShownRequest();

                // the full updates are spread over frames; each tip gets one every 4 frames
                foreach(var tip in m_allMissionTips)
                {
                    // The local counter rises once per tip, so tip k runs a full update when
                    // (m_frameCtr + k) is divisible by 4. With m_frameCtr at 5, tips 0 to 2 run
                    // lite updates and tip 3 runs a full one. Each tip gets a full update every
                    // fourth frame, and roughly a quarter of the tips do so on any frame.
                    if(frameCtr % offset == 0)
                    {
                        tip.Update(current == tip.m_request);
                    }
                    else
                    {
                        tip.LiteUpdate(current == tip.m_request);
                    }

                    frameCtr++;
                }
            }
            else
            {
                foreach(var tip in m_allMissionTips)
                {
                    tip.Remove();
                }
            }
        }
    }
}
