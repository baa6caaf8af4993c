/*
 * Runs the battle station scene's top-level flow. Enabling the object starts ambient music and
 * disabling it stops the music. StartNormal picks the sky environment for the next mission and
 * chooses the opening area depending on whether the crew is complete. GoToDebrief picks the
 * environment for the mission just played and opens the debrief screen. The other methods let
 * outside code show or hide parts of the station, fetch the briefing and debriefing controllers
 * and show the credits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using JalreFen;
using WingroveAudio;

public class BattleStationGameFlow : Singleton<BattleStationGameFlow>
{
    [SerializeField]
    private GameObject m_battleStation;
    [SerializeField]
    private GameObject m_npcs;
    [SerializeField]
    private GameObject m_ambientFighters;

    [SerializeField]
    private UIScreen m_debriefScreen;

    [SerializeField]
    private BattleStationNavigation m_navigation;

    [SerializeField]
    private BattleStationArea m_startArea;

    [SerializeField]
    private BattleStationArea m_startAreaNotFullCrew;

    [SerializeField]
    private DebriefingScreenController m_debriefingScreen;

    [SerializeField]
    private BattlestationEnvironment m_solarSystemEnvironment;
    [SerializeField]
    private BattlestationEnvironment m_deepSpaceEnvironment;
    [SerializeField]
    private BattlestationEnvironment m_phasmidNebulaEnvironment;
    [SerializeField]
    private UIScreen m_cutsceneScreen;
    [SerializeField]
    private UIScreen m_creditsScreen;

    [SerializeField]
    private BriefingScreenController m_briefingScreen;

    [SerializeField]
    private GameObject m_wormholeDrive;

    [SerializeField]
    private ShipUpgradeScreenController m_shipUpgradeScreen;

    [SerializeField]
    private GameObject m_letterbox;

    /// <summary>
    /// Filled by the music start event in OnEnable, so the cues it starts can be moved to a new
    /// play position.
    /// </summary>
    private List<ActiveCue> m_ambientMusicCue = new List<ActiveCue>();

    private void OnEnable()
    {
        // The list is passed to the event call twice; the loop below then works on whatever cues
        // the call placed in it.
        WingroveRoot.Instance.PostEventCL("BATTLESTATION_MUSIC_START", m_ambientMusicCue, m_ambientMusicCue);
        foreach (var cue in m_ambientMusicCue)
        {
            // Starts each cue between 20% and 50% of the way through, so the music does not begin
            // at the top every time the scene is entered.
            cue.SetTimeNormalised(UnityEngine.Random.Range(0.2f, 0.5f));
        }
    }

    private void OnDisable()
    {
        WingroveRoot.Instance.PostEvent("BATTLESTATION_MUSIC_STOP");
        WingroveRoot.Instance.PostEvent("SCENE_EXIT");
    }

    public void SetWormholeDriveEnabled(bool enabled)
    {
        m_wormholeDrive.SetActive(enabled);
    }

    public void SetLetterBoxEnabled(bool enabled)
    {
        // Uses the CustomActivate extension rather than SetActive.
        m_letterbox.CustomActivate(enabled);
    }

    public void SetBattlestationHidden(bool hidden)
    {
        // The station geometry and the NPCs are hidden and shown together.
        m_battleStation.SetActive(!hidden);
        m_npcs.SetActive(!hidden);
    }

    public BriefingScreenController GetBriefingScreen()
    {
        return m_briefingScreen;
    }

    public DebriefingScreenController GetDebriefingScreen()
    {
        return m_debriefingScreen;
    }

    public void HideAmbientFighters(bool hidden)
    {
        m_ambientFighters.SetActive(!hidden);
    }

    public void DoCredits()
    {
        UIScreenManager.Instance.ShowScreen(m_creditsScreen);
    }

    /// <summary>
    /// At most one environment is active afterwards. An area that matches none of the three cases
    /// turns all three off.
    /// </summary>
    public void SetEnvironment(AreaData.CampaignArea ca)
    {
        m_solarSystemEnvironment.SetAreaActive(ca == AreaData.CampaignArea.SolarSystem);
        m_deepSpaceEnvironment.SetAreaActive(ca == AreaData.CampaignArea.DeepSpace);
        m_phasmidNebulaEnvironment.SetAreaActive(ca == AreaData.CampaignArea.PhasmidHomeworld);
    }

    /// <summary>
    /// Reads the campaign area from the mission's start area. It switches environments the same way
    /// as SetEnvironment.
    /// </summary>
    public void SetEnvironmentFromMission(MissionData cmd)
    {
        AreaData.CampaignArea ca = cmd.GetStartArea().GetCampaignArea();
        m_solarSystemEnvironment.SetAreaActive(ca == AreaData.CampaignArea.SolarSystem);
        m_deepSpaceEnvironment.SetAreaActive(ca == AreaData.CampaignArea.DeepSpace);
        m_phasmidNebulaEnvironment.SetAreaActive(ca == AreaData.CampaignArea.PhasmidHomeworld);
    }

    /// <summary>
    /// Once mission C04_M01 is in the saved completed list, this always shows the solar system
    /// environment and ignores the mission selection.
    /// </summary>
    public void SetEnvironmentFromNextMission()
    {
        if (Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetCompletedMissions().Contains("C04_M01"))
        {
            m_solarSystemEnvironment.SetAreaActive(true);
            m_deepSpaceEnvironment.SetAreaActive(false);
            m_phasmidNebulaEnvironment.SetAreaActive(false);
            return;
        }

        // Takes the first mission of the first selection entry. The selection must have at least
        // one entry holding at least one mission.
        var missionSet = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetMissionSelection();
        SetEnvironmentFromMission(missionSet[0].GetMissionData(0));
    }

    public void StartNormal()
    {
        SetEnvironmentFromNextMission();
        var requiredCrew = CurrentGameState.Instance.GetCurrentGameMode().GetRequiredRoles().Length;
        var crewCount = Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew().Count;

        // Any crew count that differs from the number of roles the game mode requires sends the
        // player to the other start area, whether it is higher or lower.
        if (crewCount != requiredCrew)
        {
            m_navigation.GoToArea(m_startAreaNotFullCrew);
        }
        else
        {
            m_navigation.GoToArea(m_startArea);
        }

        // Runs after the area navigation has started, so the briefing and upgrade screens are
        // ready when the area's screen opens.
        m_briefingScreen.UpdateMissionSelection();
        
        m_shipUpgradeScreen.SetUpInitial();

    }

    public void GoToDebrief(DebriefingScreenController.DebriefingState missionState)
    {
        // The environment comes from the debriefed mission, not from the next one as in
        // StartNormal.
        SetEnvironmentFromMission(missionState.m_missionData);
        m_debriefingScreen.SetDebriefingState(missionState);
        // The upgrade screen is set up again here, as in StartNormal, because the debrief can
        // follow mission rewards.
        m_shipUpgradeScreen.SetUpInitial();
        UIScreenManager.Instance.ShowScreen(m_debriefScreen);
    }
}
