/*
 * Watches each frame for the conditions that end a mission and then runs the ending sequence once.
 * Update checks an early-end request, landing at a mission-end area, reactor destruction, loss to
 * a black hole and whether any crew member remains on board in normal health. Other code feeds it
 * through the setters, which can pause or hold back the end. DoEnd locks the CCTV and UI, waits
 * out a delay, then sorts crew into dead and missing, fills a debriefing state and loads the base
 * scene to show the debrief.
 */
using JalreFen;
using UnityEngine;
using Rewired;
using WingroveAudio;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MissionEndDetection : JalreFen.Singleton<MissionEndDetection>
{
    /// <summary>
    /// Set through SetLostToBlackHole; counts as an end condition only after take-off and stretches
    /// the end delay to 15 seconds.
    /// </summary>
    private bool m_lostToBlackHole;
    private bool m_endEarly;
    /// <summary>
    /// Set by DoEnd so Update stops checking and no second ending coroutine starts.
    /// </summary>
    private bool m_isEnding;

    /// <summary>
    /// While true, DoEnd keeps its timer at zero, so the debrief waits until it is cleared.
    /// </summary>
    private bool m_isBlocked;
    /// <summary>
    /// While true, Update does not start the ending and DoEnd's timer stops advancing.
    /// </summary>
    private bool m_pause;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public void SetLostToBlackHole()
    {
        m_lostToBlackHole = true;

        // The achievement is requested on every call, not just the first.
        JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("Spaghettification"));
    }

    public void EndMissionNow()
    {
        m_endEarly = true;
    }

    public void SetMissionEndBlocked(bool isBlocked)
    {
        this.m_isBlocked = isBlocked;
    }

    public void SetPaused(bool paused)
    {
        this.m_pause = paused;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_isEnding)
        {
            bool doEnd = m_endEarly;

            var navSys = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem();
            // The landing, reactor and black-hole conditions count only once the ship has ever
            // taken off, so they cannot end a mission before the first take-off.
            if (navSys.HasEverTakenOff())
            {
                if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.Landed &&
                        navSys.GetLandedAt().IsMissionEnd())
                {
                    doEnd = true;
                }

                if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().IsDestroyed())
                {
                    doEnd = true;
                }

                if (m_lostToBlackHole)
                {
                    doEnd = true;
                }
            }
            
            // Check crew.
            bool gameOver = true;
            // The game is over unless at least one crew member is both on board and in Normal
            // health; an empty crew list also ends it, and this check applies even before
            // take-off.
            foreach (CharacterAvatar avatar in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
            {
                if (avatar.GetMovementController().IsOnBoardShip())
                {
                    if (avatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal)
                    {
                        gameOver = false;
                    }
                }
            }

            if (gameOver)
            {
                doEnd = true;
            }

            // StartCoroutine runs DoEnd up to its first yield at once, so m_isEnding is set before
            // the next Update.
            if (doEnd && !m_pause)
            {
                StartCoroutine(DoEnd());
            }
        }
    }

    private IEnumerator DoEnd()
    {
        m_isEnding = true;

        JalreFen.Singleton<MusicSelectionRules>.Instance.Hold(true);
        
        // Lock the CCTV.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(false, 0);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(true);
        
        JalreFen.Singleton<ContextControl>.Instance.SetShouldShowUIOverlays(false);
        JalreFen.Singleton<ContextControl>.Instance.SetHideUI(true);

        float endTimer = 0f;
        // Timer example: with a 3 second delay and no pause or block, the loop exits after about 3
        // seconds of frames; a block at 2.5 seconds resets it, so 3 more unblocked seconds are
        // needed.
        float endDelay = m_lostToBlackHole ? 15f : 3f;

        while (endTimer < endDelay)
        {
            if (m_isBlocked)
            {
                endTimer = 0f;
            }

            if (!m_pause && !m_isBlocked)
            {
                endTimer += Time.deltaTime;
            }

            var reactor = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus();
            // Once past half the delay, 1.5 of 3 seconds, a reactor still in Critical state is
            // told to skip its countdown, each frame while both hold.
            if (reactor.GetCurrentState() == ShipSystemHealthReactor.CurrentState.Critical && endTimer > 0.5f * endDelay)
            {
                reactor.SkipCountdown();
            }

            yield return null;
        }

        JalreFen.Singleton<MusicSelectionRules>.Instance.End();
        // The ship counts as intact only if it ends landed; this feeds m_shipDestroyed and the
        // optional-completion and rescue queries.
        bool shipOk = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.Landed;

        DebriefingScreenController.DebriefingState endState = new DebriefingScreenController.DebriefingState();
        endState.m_missionData = JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission();
        endState.m_campaignData = JalreFen.Singleton<MissionManager>.Instance.GetCampaignData();
        endState.m_timesMissionCompleted = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetTimesCompleted(endState.m_campaignData);
        endState.m_seed = JalreFen.Singleton<MissionManager>.Instance.GetCurrentSeed();
        endState.m_missionComplete = JalreFen.Singleton<ObjectiveManager>.Instance.IsComplete();
        endState.m_xpGained = JalreFen.Singleton<ObjectiveManager>.Instance.GetCurrentXP();
        endState.m_shipDestroyed = !shipOk;

        endState.m_optionalCompletions = JalreFen.Singleton<ObjectiveManager>.Instance.GetOptionalCompletions(shipOk);
        endState.m_rescuedCrewMember = JalreFen.Singleton<ObjectiveManager>.Instance.GetRescuedCrewMember(shipOk);

        endState.m_champion = JalreFen.Singleton<ObjectiveManager>.Instance.GetChampion();
        endState.m_championWasDefeated = JalreFen.Singleton<ObjectiveManager>.Instance.GetChampionWasDefeated();
        
        foreach (CharacterAvatar avatar in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
        {
            // Check if this character died.
            bool isOnBoardShip = avatar.GetMovementController().IsOnBoardShip();
            bool isInEscapePod = avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.EscapePod;
            bool isWearingASpaceSuit = avatar.GetInMissionController().GetCurrentCarriedItem() != null && avatar.GetInMissionController().GetCurrentCarriedItem().GetItemCategory() == CarryableItem.CarryableItemCategory.SpaceSuit;
            // Compares the crew member's current area with the mission's start area; this decides
            // which survival rule below applies.
            bool isOnExactLocation = avatar.GetInMissionController().GetCurrentArea() == JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea();

            bool isDead = avatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead;

            if (isOnExactLocation)
            {
                // On board the exact mission ship they started in, crew are safe even if incapacitated as they can get patched up.
                // Only dead if not on ship, or if unsafely out of ship.
                if (!isOnBoardShip && !isInEscapePod && !isWearingASpaceSuit)
                {
                    isDead = true;
                }
            }
            else
            {
                if (isOnBoardShip || !isInEscapePod)
                {
                    // Away from the start location, only crew in an escape pod can get back to safety.
                    isDead = true;
                }

                // Away from the start area, incapacitation also counts as death, so survivors
                // there are only those in an escape pod, off the ship, and neither dead nor
                // incapacitated.
                if (avatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
                {
                    isDead = true;
                }
            }

            if (isDead)
            {
                endState.m_deadCrew.Add(avatar.GetCrewMemberData());
            }
            else if (!isOnExactLocation && isInEscapePod)
            {
                // Only crew away from the start area in an escape pod reach here; the cast assumes
                // their current station is an EscapePodStation.
                var epStation = (EscapePodStation)avatar.GetInMissionController().GetCurrentStation();
                
                if (epStation.IsUnretrievable())
                {
                    endState.m_deadCrew.Add(avatar.GetCrewMemberData());
                }
                else
                {
                    var upgradeSystemReference = epStation.GetComponent<ShipUpgradeSpawnedBySystem>().GetSpawnedBySystem();
                    AreaData atArea = avatar.GetInMissionController().GetCurrentArea();

                    // The recovery chance depends on the jump distance from the start area to the
                    // pod's area; the base entry records the chance at one hop alongside it.
                    float recoveryChance = upgradeSystemReference.GetUpgrade().GetRecoveryChanceAtHops(
                        JalreFen.Singleton<AreaManager>.Instance.GetJumpDistance(JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea(), atArea));

                    // Indexer assignment adds or overwrites the entry for this crew member.
                    endState.m_missingCrew[avatar.GetCrewMemberData()] = recoveryChance;

                    // Base chance.
                    endState.m_missingCrewBase[avatar.GetCrewMemberData()] = upgradeSystemReference.GetUpgrade().GetRecoveryChanceAtHops(1);
                }
            }
        }
        
        // Debrief.
        GameSceneLoader.Instance.LoadToScene("InGameBase", () =>
        {
            // Runs as the scene-load callback, handing over the endState captured by the lambda.
            JalreFen.Singleton<BattleStationGameFlow>.Instance.GoToDebrief(endState);
        });
    }
}
