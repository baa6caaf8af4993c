/*
 * Drives the first scene after launch. It fixes the time settings, waits for the system loader to
 * finish, then loads either the normal post-load scene or, when a skip mission was set beforehand,
 * a scene that goes straight into a mission. The skip path prepares the save first: it loads or
 * creates system and campaign data, picks the mission and its campaign entry, and can fake
 * campaign progress. Only then does it hand the choice to CurrentGameState and start the scene
 * load. A SetSkipMission overload must be called before Start runs for the skip path to apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WingroveAudio;
using JalreFen;

public class GameStartup : Singleton<GameStartup>
{
	[SerializeField]
	private string m_postLoadSceneToLoad;
	[SerializeField]
	private string m_postLoadSceneToLoadSkip;
	[SerializeField]
	private MissionData m_defaultTestMission;
	[SerializeField]
	private GameObject m_gameAnalyticsObject;

	private bool m_skipMissionSet = false;
	private int? m_skipMissionSaveSlot;
	private bool m_useSaveBalance;
	private MissionData m_skipMission;
	private CampaignMissionData m_skipMissionCampaign;
	private int m_skipChampion;
	private int m_seed = 0;
	private bool m_goToEndState = false;
	private ShipUpgradeSpecification m_upgradeOverlay = null;

	public void SetGoToEndState()
	{
		m_goToEndState = true;
	}

	/// <summary>
	/// Reads the flag and clears it.
	/// </summary>
	public bool ShouldGoToEndStateClearFlag()
	{
		bool goToEndState = m_goToEndState;
		m_goToEndState = false;
		return goToEndState;
	}

	/// <summary>
	/// Skips to a given mission; a null save slot makes the skip use slot 999 with a newly built
	/// standard save.
	/// </summary>
	public void SetSkipMission(MissionData mission, int? saveSlot, bool useSaveBalance, ShipUpgradeSpecification upgradeOverlay)
	{
		m_skipMissionSet = true;
		m_skipMission = mission;
		m_skipMissionSaveSlot = saveSlot;
		m_useSaveBalance = useSaveBalance;
		m_upgradeOverlay = upgradeOverlay;
	}

	/// <summary>
	/// Skips to a campaign entry as if the given number of champions had already been defeated,
	/// with the seed choosing the mission from that entry. No save slot is set here, so slot 999
	/// with a new standard save is used.
	/// </summary>
	public void SetSkipMission(CampaignMissionData cmd, int champion, int seed)
	{
		m_skipMissionSet = true;
		m_skipMissionCampaign = cmd;
		m_useSaveBalance = true;
		m_skipChampion = champion;
		m_seed = seed;
	}

	IEnumerator Start()
	{
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 1.0f / 60.0f;
        Application.targetFrameRate = 60;

        while (!SystemLoader.Instance.IsLoadComplete())
		{
			yield return null;
		}
            
        WingroveRoot.Instance.SetParameterGlobal(AudioNames.GameSFXAudioEvents.GlobalParameters.CacheVal_TimeScale(), 1.0f);

		if(m_skipMissionSet)
		{
			if(SaveTypeAccess.Instance.GetSystemData().Load() != SystemDataContainer.LoadError.NoError)
			{
				SaveTypeAccess.Instance.GetSystemData().New();
			}

			SaveTypeAccess.Instance.GetCampaignData().SetCurrentSlot(m_skipMissionSaveSlot!=null?m_skipMissionSaveSlot.Value:999);

			if(m_skipMissionSaveSlot == null || m_useSaveBalance)
			{
				CurrentGameState.Instance.CreateNewSaveGameStandard();
			}
			else
			{
				SaveTypeAccess.Instance.GetCampaignData().Load();
			}

			MissionData mission = m_defaultTestMission;
			if(m_skipMission != null)
			{
				mission = m_skipMission;
			}

			CampaignMissionData[] cmds = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllMissionData();
			CampaignMissionData cmd = null;

			if(m_skipMissionCampaign == null)
			{
				// Find in save balance
				foreach(CampaignMissionData cmdIt in cmds)
				{
					// With no campaign entry set, the mission is matched to a non-dynamic entry
					// whose first mission it is. If several match, the last one wins; if none
					// match, cmd stays null and no progress is faked.
					if(!cmdIt.IsDynamic() && cmdIt.GetMissionData(0) == mission)
					{
						cmd = cmdIt;
					}
				}
			}
			else
			{
				if(m_useSaveBalance)
				{
					//calculate previous champion and research values only for main campaign

					PhasmidChampionData[] champions = CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllChampions();
					for(int m = 0; m < m_skipChampion; ++m)
					{
						SaveTypeAccess.Instance.GetCampaignData().GetData().AddChampionEncountered(champions[m]);
						SaveTypeAccess.Instance.GetCampaignData().GetData().AddChampionDefeated(champions[m]);
					}

					//add the current one to researhc threshold, but not to defeated
					SaveTypeAccess.Instance.GetCampaignData().GetData().AddChampionEncountered(champions[m_skipChampion]);

					// Tops research up to one above the current champion's requirement: with 40
					// research and 100 required, 61 is added to reach 101.
					if(SaveTypeAccess.Instance.GetCampaignData().GetData().GetResearch() < champions[m_skipChampion].GetResearchRequired())
					{
						SaveTypeAccess.Instance.GetCampaignData().GetData().ModifyResearch(champions[m_skipChampion].GetResearchRequired() + 1 - SaveTypeAccess.Instance.GetCampaignData().GetData().GetResearch());
					}

					SaveTypeAccess.Instance.GetCampaignData().GetData().AddToRescuableList(new CrewMemberData(Singleton<CrewRoleCatalogue>.Instance.GetCrewRole("CrewRole_Captain")));
				}
				mission = m_skipMissionCampaign.GetMissionData(m_seed);
				cmd = m_skipMissionCampaign;
			}

			if(m_upgradeOverlay != null)
			{
				SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().ApplyOverlay(m_upgradeOverlay);
			}

			//unlock upgrades
			if(cmd != null)
			{
				if(m_useSaveBalance)
				{
					//fake research
					int newResearch = CalculateRoughResearch(cmd);
					SaveData sd = SaveTypeAccess.Instance.GetCampaignData().GetData();
					sd.ModifyResearch(newResearch);

					GameDifficultySettings.DifficultySetting ds = CurrentGameState.Instance.GetCurrentGameMode().GetDifficultySettings().GetCurrentDifficultySetting(0);
					sd.GetShipUpgradeData().ApplyOverlay(ds.m_defaultShip);

					int newCrewLevel = ds.m_newRecruitStartingLevel0Based;
					foreach(CrewMemberData cmdIt in sd.GetAllCrew())
					{
						int baseRankXP = 0;
						for(int m = 0; m < newCrewLevel; ++m)
						{
							baseRankXP += Singleton<CrewRoleCatalogue>.Instance.GetXPRequiredForLevel(m);
						}
						// Adding the difference sets each crew member's XP to exactly the total
						// for the difficulty's recruit starting level, lowering it if it was
						// higher.
						cmdIt.GetRolePrimary().ModifyXP(baseRankXP - cmdIt.GetRolePrimary().GetXP());
					}
				}
			}

			// The seed stored with the mission is 0; m_seed only chose which mission the campaign
			// entry returned.
			CurrentGameState.Instance.SetCurrentMissionData(cmd, mission, 0);
			GameSceneLoader.Instance.LoadToScene(m_postLoadSceneToLoadSkip, null);
			WingroveRoot.Instance.PostEvent("LOADING_DRONE_STOP");
		}
		else
		{
			GameSceneLoader.Instance.LoadToScene(m_postLoadSceneToLoad, null);
		}
	}

	/// <summary>
	/// Estimates the research a player would hold on reaching cmd by replaying the campaign. Each
	/// pass gathers non-dynamic missions whose required completions are done, whose exclusion list
	/// has nothing complete, and whose research threshold is met. If cmd is among them the loop
	/// stops. Otherwise the last eligible mission is marked complete, its base research reward is
	/// added and it is removed, so each pass shrinks the list and the loop ends.
	/// </summary>
	private int CalculateRoughResearch(CampaignMissionData cmd)
	{
		List<CampaignMissionData> cmds = new List<CampaignMissionData>(CurrentGameState.Instance.GetCurrentGameMode().GetCampaignData().GetAllMissionData());
		List<string> completions = new List<string>();
		int research = 0;

		while(true)
		{
			List<CampaignMissionData> eligible = new List<CampaignMissionData>();
			foreach(CampaignMissionData cmdIt in cmds)
			{
				if(!cmdIt.IsDynamic())
				{
					bool eligibleIt = true;

					foreach(string uniqueRefIt in cmdIt.m_missionCompletionsRequired)
					{
						if(!completions.Contains(uniqueRefIt))
						{
							eligibleIt = false;
						}
					}

					foreach(string uniqueRefIt in cmdIt.m_dontShowIfComplete)
					{
						if(completions.Contains(uniqueRefIt))
						{
							eligibleIt = false;
						}
					}

					if(research < cmdIt.m_researchRequiredThreshold)
					{
						eligibleIt = false;
					}

					if(eligibleIt)
					{
						eligible.Add(cmdIt);
					}
				}
			}

			CampaignMissionData chosenOne = null;
			if(eligible.Contains(cmd))
			{
				chosenOne = cmd;
			}
			else if(eligible.Count != 0)
			{
				chosenOne = eligible[eligible.Count - 1];
			}

			if(chosenOne == cmd)
			{
				break;
			}
			else if(chosenOne == null)
			{
				// No eligible mission remains before cmd is reached, so no research is credited.
				research = 0;
				break;
			}
			else
			{
				cmds.Remove(chosenOne);
				completions.Add(chosenOne.m_uniqueReference);
				research += chosenOne.GetRewardsResearch(0, 0);
			}
		}

		return research;
	}
}
