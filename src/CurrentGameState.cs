/*
 * Holds the registry of game modes and the active one, builds a new campaign save from that mode's
 * starting values, and keeps the mission chosen for the next play. Game modes register through
 * AddGameMode, which can happen after Awake has stored the default mode name. For that reason the
 * active mode is looked up again by name on every registration.
 */
using JalreFen;
using JalreFen.Persistence;
using System.Collections.Generic;
using UnityEngine;

public class CurrentGameState : Singleton<CurrentGameState>
{
	public class CurrentMissionInfo
	{
		public CampaignMissionData m_campaignMissionData;
		public MissionData m_missionData;
		public int m_seed;
	}

	[SerializeField]
	private string m_defaultGameModeName = "GameMode_MainCampaign";

	private GameMode m_currentGameMode;
	private CurrentMissionInfo m_currentMissionInfo;
	private Dictionary<string, GameMode> m_gameModes = new Dictionary<string, GameMode>();
	private string m_currentGameModeString;

	public void AddGameMode(GameMode gm)
	{
		m_gameModes[gm.GetIdentifierName()] = gm;
		SetGameMode(m_currentGameModeString);
	}

	private void Awake()
	{
		SetGameMode(m_defaultGameModeName);
	}

	private void SetGameMode(string gameModeString)
	{
		m_currentGameModeString = gameModeString;
		// TryGetValue leaves m_currentGameMode null when no mode with this name has been
		// registered yet.
		m_gameModes.TryGetValue(gameModeString, out m_currentGameMode);
	}

	public GameMode GetCurrentGameMode()
	{
		return m_currentGameMode;
	}

	/// <summary>
	/// Starts a new campaign in the current save slot and needs an active game mode. Each required
	/// role gets a crew member, matched by position with a starting equipment preset when one
	/// exists. The save is written only after credits, research, upgrades and news have been added.
	/// </summary>
	public void CreateNewSaveGameStandard()
	{
		SaveDataAccess<CampaignData, SaveData> campaignData = SaveTypeAccess.Instance.GetCampaignData();
		campaignData.New();

		int counter = 0;
		CrewEquipmentCataloguePreset[] preset = m_currentGameMode.GetStartingPresets();
		foreach (CrewRoleTypeData crewRequirement in m_currentGameMode.GetRequiredRoles())
		{
			CrewMemberData cmd = new CrewMemberData(crewRequirement);
			SaveTypeAccess.Instance.GetCampaignData().GetData().AddCrewMember(cmd);

			int xp = m_currentGameMode.GetStartingCrewLevel0Based();
			// Adds the XP needed for each level below the starting level, so a starting level of 2
			// grants the XP for levels 0 and 1.
			for (int m = 0; m < xp; ++m)
			{
				cmd.GetRolePrimary().ModifyXP(Singleton<CrewRoleCatalogue>.Instance.GetXPRequiredForLevel(m));
			}

			if(preset != null && preset.Length > counter && preset[counter] != null)
			{
				foreach(CrewEquipmentCataloguePreset.PresetItemVariantPair pair in preset[counter].GetAllPresetItems())
				{
					cmd.GetEquipment().SetItem(pair.m_item, pair.m_variantIndex);
				}
			}

			counter++;
		}

		SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyCredits(m_currentGameMode.GetStartingCredits());
		SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyResearch(m_currentGameMode.GetStartingResearch());

		if(m_currentGameMode.GetUpgradeSpecificationExtra() != null)
		{
			SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().ApplyOverlay(m_currentGameMode.GetUpgradeSpecificationExtra());
		}

		TVStudioCatalogueItem[] newsStart = m_currentGameMode.GetStartingNewsItems();
		foreach(TVStudioCatalogueItem news in newsStart)
		{
			SaveTypeAccess.Instance.GetCampaignData().GetData().AddTVItem(news, null, null, 2, true);
		}

		campaignData.Save();
	}

	public void SetCurrentMissionData(CampaignMissionData cmd, MissionData md, int seed)
	{
		m_currentMissionInfo = new CurrentMissionInfo();
		m_currentMissionInfo.m_campaignMissionData = cmd;
		m_currentMissionInfo.m_missionData = md;
		m_currentMissionInfo.m_seed = seed;
	}

	public CurrentMissionInfo GetCurrentMissionData()
	{
		return m_currentMissionInfo;
	}
}
