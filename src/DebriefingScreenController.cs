/*
 * Runs the post-mission debriefing as one chain of coroutines, started from OnEnable and driven by
 * the DebriefingState handed in through SetDebriefingState. The phases run in a fixed order:
 * mission and champion objectives, ship status, crew status with XP, skill unlocks, gear and
 * ship-part unlocks, and an optional rescued crew member, with a Continue click awaited between
 * groups. The crew phase fills the removal lists and level-up displays that later phases and
 * Finalise read. Finalise then writes outcomes, stats, news items and crew removals into the
 * campaign save, saves, and hands control to a cutscene or to normal battle-station flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;
using JalreFen;
using Newtonsoft.Json;
using Cinemachine;
using Common;

/// <summary>
/// The fast-forward flag and the Continue flag are set by button callbacks registered in Awake, and
/// the waits in every phase read them.
/// </summary>
public class DebriefingScreenController : Singleton<DebriefingScreenController>
{
	[SerializeField]
	private UISelectable m_continueButton;
	
	[SerializeField]
	private TwoStateButton m_fastForwardButton;

#region Enables for states
	[SerializeField]
	private GameObject m_continueButtonEnable;
	
	[SerializeField]
	private GameObject m_fastForwardButtonEnable;

	[SerializeField]
	private GameObject m_missionResultHierarchy;

	[SerializeField]
	private GameObject m_missionObjectiveResultPrefab;

	[SerializeField]
	private GameObject m_missionOptionalObjectiveResultPrefab;

	[SerializeField]
	private GameObject m_championObjectiveResultPrefab;

	[SerializeField]
	private GameObject m_shipStatusEnable;

	[SerializeField]
	private GameObject m_shipStatusBackgroundHide;

	[SerializeField]
	private GameObject m_shipStatusBackgroundReturned;

	[SerializeField]
	private GameObject m_shipStatusBackgroundDestroyed;

	[SerializeField]
	private float m_shipStatusDelay;
	
	/// <summary>
	/// Seconds waited through YieldFastForward before the first row of a phase appears; the
	/// mission, crew, skill and unlock phases all use it.
	/// </summary>
	[SerializeField]
	private float m_preObjectiveAppear;

	[SerializeField]
	private MessHallAmbientMusic m_messHallAmbientMusic;

	/// <summary>
	/// Pause in seconds after each crew row, XP award, unlocked skill or unlocked item;
	/// fast-forward makes it pass ten times quicker.
	/// </summary>
	[SerializeField]
	private float m_interCrewDelay = 0.2f;

	[SerializeField]
	private GameObject m_newSkillsHierarchy;

	[SerializeField]
	private GameObject m_newSkillsObjectPrefab;

	[SerializeField]
	private GameObject m_crewResultHierarchy;

	[SerializeField]
	private GameObject m_crewResultPrefab;

	[SerializeField]
	private GameObject m_newUnlocksHierarchy;

	[SerializeField]
	private GameObject m_newUnlockPrefab;

	[SerializeField]
	private Animator m_battleStationCameraAnimator;

	[SerializeField]
	private LayoutGrid m_missionResultLayoutGrid;

	[SerializeField]
	private LayoutGrid m_missionResultOptionalLayoutGrid;

	[SerializeField]
	private LayoutGrid m_crewResultLayoutGrid;

	[SerializeField]
	private LayoutGrid m_skillLayoutGrid;

	[SerializeField]
	private LayoutGrid m_newUpgradesLayoutGrid;

	[SerializeField]
	private ScrollableArea m_upgradesScrollableArea;

	/// <summary>
	/// Indexed by a crew member's position in the campaign crew list, so both arrays need at least
	/// as many entries as there are crew; a returning member is warped to the start transform and
	/// walks to the end transform.
	/// </summary>
	[SerializeField]
	private Transform[] m_returningCrewPositionsStart;

	[SerializeField]
	private Transform[] m_returningCrewPositionsEnd;

	[SerializeField]
	private GameObject m_rescuedCrewHierarchy;

	[SerializeField]
	private LayoutController m_rescuedCrewLayoutHierarchy;

	[SerializeField]
	private TVStudioCatalogueItem m_legendaryCrewDeathNews;

	[SerializeField]
	private TVStudioCatalogueItem m_regularCrewDeathNews;

	[SerializeField]
	private TVStudioCatalogueItem m_regularCrewDeathNewsMulti;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNews;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNewsSurvivors;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNewsSurvivorsAll;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNewsFailure;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNewsSurvivorsFailure;

	[SerializeField]
	private TVStudioCatalogueItem m_shipLostNewsSurvivorsAllFailure;

	[SerializeField]
	private TVStudioCatalogueItem m_crewRescuedNews;

	[SerializeField]
	private TVStudioCatalogueItem m_championDefeatedNews;

	[SerializeField]
	private TVStudioCatalogueItem m_championEncounteredNews;

	[SerializeField]
	private TVStudioCatalogueItem m_newUnlocksCrew;

	[SerializeField]
	private TVStudioCatalogueItem m_newUnlocksShip;

	[SerializeField]
	private TVStudioCatalogueItem m_mostlyWinsNews;

	[SerializeField]
	private TVStudioCatalogueItem m_mostlyLossesNews;

	[SerializeField]
	private Renderer m_shipPortraitRenderer;

	[SerializeField]
	private TextSetter m_shipNameText;

	[SerializeField]
	private ShipUpgradeScreenController m_shipUpgradeScreen;

	[SerializeField]
	private BriefingScreenController m_briefingScreen;
#endregion


#region Cameras and supporting
	[SerializeField]
	private CinemachineVirtualCamera m_debriefCameraMissionResult;

	[SerializeField]
	private CinemachineVirtualCamera m_debriefCameraCrewStatus;

	[SerializeField]
	private CinemachineVirtualCamera m_debriefCameraUnlockedAbilities;

	[SerializeField]
	private CinemachineVirtualCamera m_debriefCameraUnlockedGear;

	[SerializeField]
	private CinemachineVirtualCamera m_debriefCameraRescuedCrew;

	[SerializeField]
	private GameObject m_missionResultCamera;

	[SerializeField]
	private GameObject m_shipStatusCamera;

	[SerializeField]
	private GameObject m_crewStatusCamera;

	[SerializeField]
	private GameObject m_crewUnlockedCamera;

	[SerializeField]
	private GameObject m_rescuedCrewCamera;

	[SerializeField]
	private GameObject m_fader;
#endregion

	/// <summary>
	/// With opt-in serialisation, Json.NET handles only the three fields marked JsonProperty; the
	/// missing-crew maps, XP, rewards, mission data, champion and rescue fields exist only on the
	/// in-memory object.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class DebriefingState
	{
		[JsonProperty]
		public bool m_missionComplete;
		[JsonProperty]
		public bool m_shipDestroyed;

		[JsonProperty]
		public List<CrewMemberData> m_deadCrew = new List<CrewMemberData>();
		
		/// <summary>
		/// Maps each missing crew member to a survival chance, and m_missingCrewBase holds a second
		/// value per member; both are read together and passed to the crew display. The keys of
		/// m_missingCrew decide who counts as missing.
		/// </summary>
		public Dictionary<CrewMemberData, float> m_missingCrew = new Dictionary<CrewMemberData, float>();
		public Dictionary<CrewMemberData, float> m_missingCrewBase = new Dictionary<CrewMemberData, float>();

		public int m_xpGained;

		public List<ObjectiveManager.OptionalObjectiveCompletion> m_optionalCompletions = new List<ObjectiveManager.OptionalObjectiveCompletion>();
		
		public CampaignMissionData m_campaignData;
		public int m_seed;
		public MissionData m_missionData;

		public CrewMemberData m_rescuedCrewMember;

		public PhasmidChampionData m_champion;
		public bool m_championWasDefeated;

		public int m_timesMissionCompleted;

		public CrewMemberData GetRescuedCrewMember()
		{
			return m_rescuedCrewMember;
		}
		
		public bool IsCrewMemberDead(CrewMemberData cmd)
		{
			return m_deadCrew.Contains(cmd);
		}

		public bool IsCrewMemberMissing(CrewMemberData cmd)
		{
			return m_missingCrew.ContainsKey(cmd);
		}

		/// <summary>
		/// Indexes the dictionary directly, so a member not in m_missingCrew throws
		/// KeyNotFoundException; callers check IsCrewMemberMissing first, as DoSingleCrewStatus
		/// does.
		/// </summary>
		public float GetSurvivalChance(CrewMemberData cmd)
		{
			return m_missingCrew[cmd];
		}
		
		public float GetSurvivalChanceBase(CrewMemberData cmd)
		{
			return m_missingCrewBase[cmd];
		}
	}

	private bool m_isFastForwarding;
	private bool m_continueClicked;

	/// <summary>
	/// Clearing m_continueClicked on entry stops a click made during an earlier phase from skipping
	/// this pause. Fast-forward is hidden and switched off while waiting, so the next phase starts
	/// at normal speed until SetFastForwardEnabled shows the button again.
	/// </summary>
	private IEnumerator WaitForContinue()
	{
		m_continueClicked = false;
		m_isFastForwarding = false;
		m_continueButtonEnable.SetActive(true);
		m_fastForwardButtonEnable.SetActive(false);
		m_fastForwardButton.SetHighlighted(false);
		while(!m_continueClicked)
			yield return null;
		m_continueButtonEnable.SetActive(false);
	}

	/// <summary>
	/// The one camera object that SwitchToCamera has active, or null when none is.
	/// </summary>
	private GameObject m_currentCamera;

	/// <summary>
	/// Keeps at most one camera object active by turning the previous one off. With fade, the
	/// switch goes to a coroutine and m_currentCamera changes only after its 0.25-second wait, so a
	/// call made during that time still compares against the old camera. Passing null turns the
	/// current camera off and leaves none active.
	/// </summary>
	private void SwitchToCamera(GameObject camera, bool fade)
	{
		if (camera != m_currentCamera)
		{
			if (fade) {
				StartCoroutine(SwitchToCameraFade(camera));
				return;
			}

			if (m_currentCamera != null) {
				m_currentCamera.SetActive(false);
			}

			m_currentCamera = camera;

			if (m_currentCamera != null) {
				m_currentCamera.SetActive(true);
			}
		}
	}

	private IEnumerator SwitchToCameraFade(GameObject camera)
	{
		m_fader.SetActive(false);
		m_fader.CustomActivate(true);
		yield return new WaitForSeconds(0.25f);

		if (m_currentCamera != null) {
			m_currentCamera.SetActive(false);
		}
		
		m_currentCamera = camera;

		if (m_currentCamera != null)
		{
			m_currentCamera.SetActive(true);
		}
	}

	/// <summary>
	/// Called at the start of each phase that reveals rows, so fast-forward always starts off with
	/// its button visible, undoing the hidden state that WaitForContinue leaves.
	/// </summary>
	private void SetFastForwardEnabled()
	{
		m_isFastForwarding = false;
		m_fastForwardButton.SetHighlighted(false);
		m_fastForwardButtonEnable.SetActive(true);
	}

	private void Awake()
	{
		m_fastForwardButton.SetHighlighted(false);
		m_continueButton.OnClick += Continue;
		// Each click flips the flag, so one click speeds up every later wait until it is clicked
		// again or reset by SetFastForwardEnabled or WaitForContinue.
		m_fastForwardButton.OnClick += () => {
			m_isFastForwarding = !m_isFastForwarding;
			m_fastForwardButton.SetHighlighted(m_isFastForwarding);
		};
	}

	/// <summary>
	/// Counts down by frame delta, ten times faster while fast-forwarding, and checks the flag
	/// every frame, so toggling it mid-wait changes only the remaining part. Example: 1.0 seconds
	/// at 60 frames per second takes about 60 frames normally and about 6 when fast-forwarded. A
	/// time of zero or less yields no frames.
	/// </summary>
	public IEnumerator YieldFastForward(float time)
	{
		float t = time;
		while(t > 0.0f)
		{
			t -= Time.deltaTime * (m_isFastForwarding ? 10.0f : 1.0f);
			yield return null;
		}
	}

	public bool IsFastForwarding()
	{
		return m_isFastForwarding;
	}

	/// <summary>
	/// Waits for each objective row to finish before the next appears, in this order: main
	/// objective, then champion, then each optional completion in list order.
	/// </summary>
	private IEnumerator DoMissionStatus()
	{
		SwitchToCamera(m_missionResultCamera, false);
		m_missionResultHierarchy.SetActive(true);
		

		yield return StartCoroutine(YieldFastForward(m_preObjectiveAppear));

		CampaignMissionData cmd = m_currentDebriefingState.m_campaignData;
		MissionData md = m_currentDebriefingState.m_missionData;
		
		// The main objective row is skipped only when the campaign mission is marked champion-only
		// and a champion is present; without a champion it is always shown.
		if (!cmd.m_isChampionObjectiveOnly || m_currentDebriefingState.m_champion == null)
		{
			yield return StartCoroutine(DoObjectiveCompletion(
				cmd.GetDebriefingObjectiveText( md as MissionDataDynamic ),
				m_currentDebriefingState.m_missionComplete,
				false,
				cmd.GetRewardsResearch(m_currentDebriefingState.m_seed, m_currentDebriefingState.m_timesMissionCompleted),
				cmd.GetRewardsCredits(m_currentDebriefingState.m_seed)));
		}
		
		if (m_currentDebriefingState.m_champion != null)
		{
			yield return StartCoroutine(DoChampionObjectiveCompletion(m_currentDebriefingState.m_champion, m_currentDebriefingState.m_championWasDefeated, m_currentDebriefingState.m_champion.GetRewardCredits(), m_currentDebriefingState.m_champion.GetRewardResearch()));
		}

		foreach(var r in m_currentDebriefingState.m_optionalCompletions)
		{
			// Optional completions are always shown as succeeded and go in the optional grid, with
			// text fetched from the language catalogue by each completion's named-text key.
			yield return StartCoroutine(DoObjectiveCompletion(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(r.m_namedText).GetProcessed(), true, true, r.m_research, r.m_credits));
		}
	}

	private IEnumerator DoShipStatus()
	{
		m_shipNameText.SetText( JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().GetShipName());
		SwitchToCamera(m_shipStatusCamera, true);
		m_shipStatusEnable.SetActive(true);
		WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

		yield return StartCoroutine(YieldFastForward(m_shipStatusDelay));

		// After the delay the neutral background is hidden and replaced by exactly one of the
		// destroyed or returned backgrounds, each with its own audio event.
		m_shipStatusBackgroundHide.SetActive(false);

		if (m_currentDebriefingState.m_shipDestroyed)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_SHIP_DESTROYED");
			m_shipStatusBackgroundDestroyed.SetActive(true);
		}
		else
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_SHIP_REPAIRED");
			m_shipStatusBackgroundReturned.SetActive(true);
		}
	}

	/// <summary>
	/// Creates the row, parents it to the matching grid and re-lays the grid before the status
	/// animation, so the row is in place while it plays; this coroutine ends only when the row's
	/// DoStatus does.
	/// </summary>
	private IEnumerator DoObjectiveCompletion(
		ProcessedLanguageData.ProcessedString description,
		bool success,
		bool isOptional,
		int researchReward,
		int fundsReward)
	{
		GameObject go = null;

		if (isOptional)
		{
			go = GameObject.Instantiate(m_missionOptionalObjectiveResultPrefab);
			go.transform.parent = m_missionResultOptionalLayoutGrid.transform;
			m_missionResultOptionalLayoutGrid.RepositionChildren();
		}
		else
		{
			go = GameObject.Instantiate(m_missionObjectiveResultPrefab);
			go.transform.parent = m_missionResultLayoutGrid.transform;
			m_missionResultLayoutGrid.RepositionChildren();
		}
		
		WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

		DebriefingObjectiveDisplay dod = go.GetComponent<DebriefingObjectiveDisplay>();
		yield return StartCoroutine(dod.DoStatus(description, success, researchReward, fundsReward, this));
	}

	private IEnumerator DoChampionObjectiveCompletion(
		PhasmidChampionData forChampion,
		bool wasDefeated,
		int fundsReward,
		int researchReward)
	{
		// Champion rows share the main objective grid, not the optional one.
		GameObject go = GameObject.Instantiate(m_championObjectiveResultPrefab);

		go.transform.parent = m_missionResultLayoutGrid.transform;
		m_missionResultLayoutGrid.RepositionChildren();
		
		WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

		DebriefingChampionObjectiveDisplay dod = go.GetComponent<DebriefingChampionObjectiveDisplay>();
		yield return StartCoroutine(dod.DoShowStatus(forChampion, this, wasDefeated, fundsReward, researchReward));
	}

	/// <summary>
	/// Makes three passes over the campaign crew list. The first shows each member's status in turn
	/// and fills m_crewToRemove and m_createdLevelDisplays. The second awards m_xpGained to
	/// everyone not being removed, so dead and unrescued missing crew get no XP. The third polls
	/// every created display each frame until none is still giving XP, and yields at least one
	/// frame even if all have already finished.
	/// </summary>
	private IEnumerator DoCrewStatus()
	{
		SwitchToCamera(m_crewStatusCamera, true);
		m_missionResultHierarchy.SetActive(false);
		m_crewResultHierarchy.SetActive(true);

		yield return StartCoroutine(YieldFastForward(m_preObjectiveAppear));

		List<CrewMemberData> allCrew = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew();

		foreach(CrewMemberData cmd in allCrew)
		{
			yield return StartCoroutine(DoSingleCrewStatus(cmd));
		}
		
		foreach(CrewMemberData cmd in allCrew)
		{
			if (!m_crewToRemove.Contains(cmd))
			{
				// Relies on the first pass having created a display for every member of the same
				// list; a member without one would throw here.
				m_createdLevelDisplays[cmd].DoXPUp(m_currentDebriefingState.m_xpGained);
				yield return StartCoroutine(YieldFastForward(m_interCrewDelay));
			}
		}

		bool allClear;
		do
		{
			allClear = true;
			foreach(DebriefingCharacterLevelUpDisplay dclu in m_createdLevelDisplays.Values)
			{
				if (dclu.IsGivingXP())
				{
					allClear = false;
				}
			}
			yield return null;
		} while(!allClear);
	}

	/// <summary>
	/// Filled during the crew phase and read by DoSkillUnlocks and Finalise. m_crewToRemove holds
	/// dead crew and missing crew who were not rescued, m_crewToRemoveDefinitelyDead holds only the
	/// dead, and m_crewRescuedInPods holds missing crew that the display reports as rescued.
	/// </summary>
	private Dictionary<CrewMemberData, DebriefingCharacterLevelUpDisplay> m_createdLevelDisplays = new Dictionary<CrewMemberData, DebriefingCharacterLevelUpDisplay>();

	private List<CrewMemberData> m_crewToRemove = new List<CrewMemberData>();
	private List<CrewMemberData> m_crewToRemoveDefinitelyDead = new List<CrewMemberData>();

	private List<CrewMemberData> m_crewRescuedInPods = new List<CrewMemberData>();
	private int m_numAddedToRescuable;

	/// <summary>
	/// Creates and registers the member's display, plays its status with the survival chances when
	/// the member is missing, then sorts the member into the removal or rescued lists by the
	/// outcome.
	/// </summary>
	private IEnumerator DoSingleCrewStatus(CrewMemberData cmd)
	{
		GameObject go = GameObject.Instantiate(m_crewResultPrefab);
		go.transform.parent = m_crewResultLayoutGrid.transform;
		m_crewResultLayoutGrid.RepositionChildren();
		
		WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

		DebriefingCharacterLevelUpDisplay dclu = go.GetComponent<DebriefingCharacterLevelUpDisplay>();
		dclu.SetUp(cmd, this, false);
		m_createdLevelDisplays[cmd] = dclu;

		bool isDead = m_currentDebriefingState.IsCrewMemberDead(cmd);
		bool isMissing = m_currentDebriefingState.IsCrewMemberMissing(cmd);

		// Members who are not missing pass chances of zero, so the dictionaries are never indexed
		// for them.
		float survivalChance = 0.0f;
		float survivalChanceBase = 0.0f;
		if (isMissing)
		{
			survivalChance = m_currentDebriefingState.GetSurvivalChance(cmd);
			survivalChanceBase = m_currentDebriefingState.GetSurvivalChanceBase(cmd);
		}

		yield return StartCoroutine(dclu.DoShowStatus(isDead, isMissing, survivalChance, survivalChanceBase));
		
		if (isDead)
		{
			m_crewToRemove.Add(cmd);
			m_crewToRemoveDefinitelyDead.Add(cmd);
		}
		else if (isMissing)
		{
			if (!dclu.WasRescued())
			{
				m_crewToRemove.Add(cmd);
				// The chance of adding an unrescued missing member to the save's rescuable list
				// shrinks with each one already added, as 1/(n+1). Random.Range on floats includes
				// 1.0, so with n = 0 the first is always added; the next has 1/2, then 1/3, and so
				// on.
				float chanceOfNonRescuableCrew = 1.0f / (m_numAddedToRescuable+1);
			
				if (UnityEngine.Random.Range(0.0f, 1.0f) <= chanceOfNonRescuableCrew)
				{
					m_numAddedToRescuable++;
					JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().AddToRescuableList(cmd);
				}
			}
			else
			{
				m_crewRescuedInPods.Add(cmd);
			}
		}

		// Survivors and pod-rescued members are spawned again at the start transform for their
		// list index and sent walking to the matching end transform. The spawner was cleared when
		// the sequence began, so only these members appear.
		if (!m_crewToRemove.Contains(cmd))
		{
			int idx = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetAllCrew().IndexOf(cmd);
			JalreFen.Singleton<BattleStationCrewSpawner>.Instance.SpawnSingle(cmd);
			JalreFen.Singleton<BattleStationCrewSpawner>.Instance.WarpSingle(cmd, m_returningCrewPositionsStart[idx]);
			JalreFen.Singleton<BattleStationCrewSpawner>.Instance.WalkSingle(cmd, m_returningCrewPositionsEnd[idx]);
		}

		yield return StartCoroutine(YieldFastForward(m_interCrewDelay));
	}

	private void Continue()
	{
		m_continueClicked = true;
	}

	/// <summary>
	/// Applies the debrief to the campaign and system saves in a set order. It records crew,
	/// mission and champion results, removes the dead before UpdateStats so they earn no mission
	/// counts, and queues news items. It then rebuilds a destroyed ship, removes the remaining lost
	/// crew, appends the history entry, saves both files and refreshes the battle-station views.
	/// </summary>
	private void Finalise()
	{
		var systemData = JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData();
		var sd = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

		systemData.SetLastPlayedCrew(sd.GetAllCrew(), sd.GetShipUpgradeData());

		sd.UpdateSerialisedTVItems();
		
		if (m_currentDebriefingState.m_missionComplete)
		{
			if (m_currentDebriefingState.m_campaignData.m_isFinalMission)
			{
				if (!sd.GetCompletedMissions().Contains("C04_M01"))	// Hack to ensure this isn't being reapplied
				{
					systemData.SetCompletionCrew(sd.GetAllCrew(), sd.GetShipUpgradeData());
				}
			}
			sd.AddMissionCompleted(m_currentDebriefingState.m_campaignData);
		}

		if (m_currentDebriefingState.m_champion != null && m_currentDebriefingState.m_championWasDefeated)
		{
			sd.AddChampionDefeated(m_currentDebriefingState.m_champion);
		}

		// Tracks the non-legendary dead member with the highest primary-role XP for the regular
		// death news. maxXp starts at -1 so a member with 0 XP can still be picked. Example: dead
		// members at 300 and 800 XP pick the 800 one, and because two died the multi variant is
		// used.
		CrewMemberData toBeRegularlyConsidered = null;
		int maxXp = -1;

		foreach(CrewMemberData cmd in m_crewToRemoveDefinitelyDead)
		{
			if (!m_currentDebriefingState.m_shipDestroyed)
			{
				// A zero-based level of exactly 11 gives that member a legendary news item of
				// their own and keeps them out of the regular pick. No death news is queued when
				// the ship was destroyed, but the dead are still removed.
				if (Singleton<CrewRoleCatalogue>.Instance.GetLevelZeroBased(cmd.GetRolePrimary().GetXP()) == 11)
				{
					sd.AddTVItem(m_legendaryCrewDeathNews, cmd, null, 2);
				}
				else if (cmd.GetRolePrimary().GetXP() > maxXp)
				{
					maxXp = cmd.GetRolePrimary().GetXP();
					toBeRegularlyConsidered = cmd;
				}
			}
			sd.RemoveCrewMember(cmd);
		}

		UpdateStats(sd);

		if (toBeRegularlyConsidered != null)
		{
			// The count includes legendary dead, so one legendary death and one regular death
			// still select the multi variant.
			if (m_crewToRemoveDefinitelyDead.Count > 1)
				sd.AddTVItem(m_regularCrewDeathNewsMulti, toBeRegularlyConsidered, null, 1);
			else
				sd.AddTVItem(m_regularCrewDeathNews, toBeRegularlyConsidered, null, 1);
		}

		// A completed mission adds its completion news and removes any failure news it queued
		// before; a failed mission adds its failure news.
		if (m_currentDebriefingState.m_missionComplete)
		{
			if (m_currentDebriefingState.m_campaignData.m_newsOnComplete != null)
				sd.AddTVItem(m_currentDebriefingState.m_campaignData.m_newsOnComplete, null, null, 2, true);

			if (m_currentDebriefingState.m_campaignData.m_newsOnFail != null)
				sd.RemoveTVItems(m_currentDebriefingState.m_campaignData.m_newsOnFail);
		} else if (m_currentDebriefingState.m_campaignData.m_newsOnFail != null) {
			sd.AddTVItem(m_currentDebriefingState.m_campaignData.m_newsOnFail, null, null, 1, true);
		}

		// Ship-loss news depends on the outcome and the number of dead: none dead picks the
		// all-survivors item, one to five picks the survivors item, and six or more picks the
		// plain loss item.
		if (m_currentDebriefingState.m_shipDestroyed)
		{
			if (m_currentDebriefingState.m_missionComplete)
			{
				if (m_crewToRemoveDefinitelyDead.Count == 0)
				{
					sd.AddTVItem(m_shipLostNewsSurvivorsAll);
				}
				else if (m_crewToRemoveDefinitelyDead.Count < 6)
				{
					sd.AddTVItem(m_shipLostNewsSurvivors);
				}
				else
				{
					sd.AddTVItem(m_shipLostNews);
				}
			}
			else
			{
				if (m_crewToRemoveDefinitelyDead.Count == 0)
				{
					sd.AddTVItem(m_shipLostNewsSurvivorsAllFailure);
				}
				else if (m_crewToRemoveDefinitelyDead.Count < 6)
				{
					sd.AddTVItem(m_shipLostNewsSurvivorsFailure);
				}
				else
				{
					sd.AddTVItem(m_shipLostNewsFailure);
				}
			}
		}

		if (m_currentDebriefingState.GetRescuedCrewMember() != null)
		{
			sd.RemoveFromRescuableList(m_currentDebriefingState.GetRescuedCrewMember());
			sd.AddToRescuedList(m_currentDebriefingState.GetRescuedCrewMember());
		}

		if (m_currentDebriefingState.m_champion != null && m_currentDebriefingState.m_championWasDefeated)
		{
			sd.AddTVItem(m_championDefeatedNews, null, m_currentDebriefingState.m_champion, 2);
			sd.RemoveTVItems(m_championEncounteredNews);
		}

		if (m_currentDebriefingState.m_champion != null && !m_currentDebriefingState.m_championWasDefeated)
		{
			sd.AddTVItem(m_championEncounteredNews, null, m_currentDebriefingState.m_champion, 2);
		}
		
		// Runs only with at least five history entries and a surviving ship; the history does not
		// yet include this debrief, since AddDebriefingHistory runs further down. Zero or one win
		// queues the losses news, four or five queue the wins news, and two or three queue
		// neither.
		if (sd.GetHistoryLength() >= 5 && !m_currentDebriefingState.m_shipDestroyed)
		{
			int numWins = sd.GetWinsInHistory();

			if (numWins == 0 || numWins == 1)
				sd.AddTVItem(m_mostlyLossesNews);

			if (numWins == 4 || numWins == 5)
				sd.AddTVItem(m_mostlyWinsNews);
		}

		// The ship's value and the reference to its upgrade data are read before ResetShip. For
		// rack slots Rack01 to Rack07, where both the current data after the reset and that
		// earlier reference hold a part, the earlier part is set back on the current data. The
		// overlay then uses the clamped value and the current credits.
		if (m_currentDebriefingState.m_shipDestroyed)
		{
			int creditValue = sd.GetShipUpgradeData().GetCurrentValue();

			var sud = sd.GetShipUpgradeData();
			sd.ResetShip();
			
			GameDifficultySettings gds = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetDifficultySettings();
			GameDifficultySettings.DifficultySetting gdsc = gds.GetCurrentDifficultySetting();

			// Apply rack parts
			for(int i = 1; i < 8; ++i)
			{
				string rackSlot = "Rack0"+i;

				ShipUpgradeEquippableCatalogueItem currentRackPart = sd.GetShipUpgradeData().GetUpgrade(rackSlot);
				ShipUpgradeEquippableCatalogueItem prevRackPart = sud.GetUpgrade(rackSlot);

				if (currentRackPart != null && prevRackPart != null)
				{
					sd.GetShipUpgradeData().SetUpgrade(rackSlot, prevRackPart);
				}
			}
			
			if (creditValue < 0)
			{
				// Invalid credit value, should not be possible 
				creditValue = 0;
			}
			
			sd.GetShipUpgradeData().ApplyOverlay(gdsc.m_defaultShip, creditValue, 0.825f, 0.55f, sd.GetCredits());
			m_shipUpgradeScreen.ResetShip();
		}

		// m_crewToRemove includes the dead handled above as well as missing crew who were not
		// rescued. This runs after UpdateStats, which skips missing members on its own.
		foreach(var cmd in m_crewToRemove)
		{
			sd.RemoveCrewMember(cmd);
		}

		sd.AddDebriefingHistory(m_currentDebriefingState);

		JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().Save();
		JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().Save();

		WingroveRoot.Instance.PostEvent("DEBRIEF_END");

		// Highest count of successful plus failed missions among the crew left after removal.
		int mostMissions = 0;
		foreach(var crew in sd.GetAllCrew())
		{
			int missions = crew.GetStats().GetMissionsSuccessful().Get() + crew.GetStats().GetMissionsFailed().Get();
			mostMissions = Mathf.Max(mostMissions, missions);
		}
		// Should be fine to spam since it only sets highest
		JalreFen.Singleton<AchievementSystem>.Instance.GetUserStat("MostMissionsSurvived").SetValueHighest(mostMissions);

		sd.RemoveExpiredTVItems();
		JalreFen.Singleton<TVStudioDisplayController>.Instance.Refresh();
		JalreFen.Singleton<BattleStationNavigation>.Instance.Refresh();
		JalreFen.Singleton<BattleStationCrewSpawner>.Instance.Refresh();
		
		// A completed mission with a cutscene rig instantiates the rig and leaves the camera and
		// game flow as they are; otherwise the debrief camera is switched off and normal flow
		// starts.
		if (m_currentDebriefingState.m_missionComplete && m_currentDebriefingState.m_campaignData.m_cutsceneRig != null)
		{
			GameObject.Instantiate(m_currentDebriefingState.m_campaignData.m_cutsceneRig);
		}
		else
		{
			SwitchToCamera(null, false);
			JalreFen.Singleton<BattleStationGameFlow>.Instance.StartNormal();
		}
	}

	public void SwitchOffCamera()
	{
		SwitchToCamera(null, false);
	}

	/// <summary>
	/// Runs after the dead are removed from the crew list. Campaign totals always change. Each
	/// remaining member who is neither dead nor missing gets one success or failure, and the ship's
	/// own count changes only if the ship survived.
	/// </summary>
	private void UpdateStats(SaveData sd)
	{
		sd.GetStats().GetCrewTotalXPEarnt().IncrementBy(m_currentDebriefingState.m_xpGained);
		sd.GetStats().GetCrewMembersDead().IncrementBy(m_currentDebriefingState.m_deadCrew.Count);

		if (m_currentDebriefingState.m_shipDestroyed)
		{
			sd.GetStats().GetShipsLost().Increment();
		}

		if (m_currentDebriefingState.m_missionComplete)
		{
			sd.GetStats().GetMissionsSuccessful().Increment();
			foreach(var c in sd.GetAllCrew())
			{
				if (!m_currentDebriefingState.IsCrewMemberDead(c) && !m_currentDebriefingState.IsCrewMemberMissing(c))
					c.GetStats().GetMissionsSuccessful().Increment();
			}

			if (!m_currentDebriefingState.m_shipDestroyed)
				sd.GetShipUpgradeData().GetShipStatistics().GetMissionsSuccessful().Increment();
		}
		else
		{
			sd.GetStats().GetMissionsFailed().Increment();
			foreach(var c in sd.GetAllCrew())
			{
				if (!m_currentDebriefingState.IsCrewMemberDead(c) && !m_currentDebriefingState.IsCrewMemberMissing(c))
					c.GetStats().GetMissionsFailed().Increment();
			}
			
			if (!m_currentDebriefingState.m_shipDestroyed)
				sd.GetShipUpgradeData().GetShipStatistics().GetMissionsFailed().Increment();
		}
	}
	
	private DebriefingState m_currentDebriefingState;

	/// <summary>
	/// The state must be set through SetDebriefingState before this object is enabled, because the
	/// coroutine reads it before its first yield.
	/// </summary>
	private void OnEnable()
	{
		m_briefingScreen.UpdateMissionSelection();
		StartCoroutine(DoDebriefingSequence());
	}

	private int m_researchAtStart;

	/// <summary>
	/// Finds gear and ship parts whose research threshold is above m_researchAtStart and at or
	/// below current research, and unlocks their category. Example: from 100 to 250, thresholds 150
	/// and 250 unlock but 100 does not. If nothing unlocks, the phase shows nothing and needs no
	/// Continue.
	/// </summary>
	IEnumerator DoEquipmentUnlocks()
	{
		List<CrewEquipmentCatalogueItem> allGear = new List<CrewEquipmentCatalogueItem>();
		allGear.AddRange(Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType.Clothing, false));
		allGear.AddRange(Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType.Headgear, false));
		allGear.AddRange(Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType.Boots, false));
		allGear.AddRange(Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType.Gloves, false));
		allGear.AddRange(Singleton<CrewEquipmentCatalogue>.Instance.GetAllOfType(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem, false));

		List<CrewEquipmentCatalogueItem> toUnlock = new List<CrewEquipmentCatalogueItem>();

		var sd = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();

		int currResearch = sd.GetResearch();

		foreach(CrewEquipmentCatalogueItem i in allGear)
		{
			if (i.GetResearchUnlock() > m_researchAtStart && i.GetResearchUnlock() <= currResearch)
			{
				sd.UnlockCrewGear((int)i.GetCrewEquipmentType());
				toUnlock.Add(i);
			}
		}

		List<ShipUpgradeEquippableCatalogueItem> allUpgrades = JalreFen.Singleton<ShipUpgradeEquippableCatalogue>.Instance.GetAllItems();
		List<ShipUpgradeEquippableCatalogueItem> toUnlockShip = new List<ShipUpgradeEquippableCatalogueItem>();
		foreach(ShipUpgradeEquippableCatalogueItem i in allUpgrades)
		{
			if (i.GetResearchUnlockThreshold() > m_researchAtStart && i.GetResearchUnlockThreshold() <= currResearch)
			{
				sd.UnlockShipUpgrades((int)i.GetCategoryType());
				toUnlockShip.Add(i);
			}
		}

		// Crew news needs two or more crew items and strictly more crew items than ship items.
		// Ship news needs two or more ship items and at least as many as crew items, so a tie such
		// as 3 and 3 queues only the ship news.
		if (toUnlock.Count > 0 || toUnlockShip.Count > 0)
		{
			if (toUnlock.Count >= 2 && toUnlock.Count > toUnlockShip.Count)
				sd.AddTVItem(m_newUnlocksCrew);

			if (toUnlockShip.Count >= 2 && toUnlockShip.Count >= toUnlock.Count)
				sd.AddTVItem(m_newUnlocksShip);

			m_newUnlocksHierarchy.SetActive(true);
			m_crewResultHierarchy.SetActive(false);
			m_newSkillsHierarchy.SetActive(false);

			SetFastForwardEnabled();

			m_upgradesScrollableArea.ResetForRepopulate();

			WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

			yield return StartCoroutine(YieldFastForward(m_preObjectiveAppear));

			ProcessedLanguageDataHelpers.ProcessedLanguageInt markNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

			foreach(CrewEquipmentCatalogueItem i in toUnlock)
			{
				markNumber.SetValue(i.GetMarkIndex());

				GameObject go = GameObject.Instantiate(m_newUnlockPrefab);
				go.transform.parent = m_newUpgradesLayoutGrid.transform;
				go.transform.localPosition = Vector3.zero;
				Texture2D tex = i.GetIcon();
				// Items with no plain icon fall back to their first variant icon.
				if (tex == null) tex = i.GetIconVariant(0);
				go.GetComponent<DebriefingUnlockGearDisplay>().SetUp(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(i.GetNamedTextDescription()).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(i.GetNamedTextTitle()).GetProcessed(markNumber.GetProcessed()), tex);
				
				m_newUpgradesLayoutGrid.RepositionChildren();
				m_upgradesScrollableArea.RefreshBounds();
				// Each new row re-lays the grid, recomputes the scroll bounds and scrolls to t =
				// 1, so the latest row stays in view.
				m_upgradesScrollableArea.SetScrollByT(1.0f);

				WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

				yield return StartCoroutine(YieldFastForward(m_interCrewDelay));
			}

			foreach(ShipUpgradeEquippableCatalogueItem i in toUnlockShip)
			{
				markNumber.SetValue(i.GetMarkIndex());

				GameObject go = GameObject.Instantiate(m_newUnlockPrefab);
				go.transform.parent = m_newUpgradesLayoutGrid.transform;
				go.transform.localPosition = Vector3.zero;
				go.GetComponent<DebriefingUnlockGearDisplay>().SetUp(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(i.GetDescriptionNamedText()).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(i.GetNamedTextTitle()).GetProcessed(markNumber.GetProcessed()), i.GetIcon());
				
				m_newUpgradesLayoutGrid.RepositionChildren();
				m_upgradesScrollableArea.RefreshBounds();
				m_upgradesScrollableArea.SetScrollByT(1.0f);

				WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

				yield return StartCoroutine(YieldFastForward(m_interCrewDelay));
			}

			yield return StartCoroutine(WaitForContinue());
		}
	}

	/// <summary>
	/// Shown only when the state names a rescued member. It reuses the crew-result prefab with its
	/// last SetUp flag set to true and waits for Continue without a timed reveal.
	/// </summary>
	IEnumerator DoCrewMemberRescue()
	{
		if (m_currentDebriefingState.GetRescuedCrewMember() != null)
		{
			m_crewResultHierarchy.SetActive(false);
			m_newUnlocksHierarchy.SetActive(false);
			m_newSkillsHierarchy.SetActive(false);

			SetFastForwardEnabled();

			m_rescuedCrewHierarchy.SetActive(true);
	
			GameObject go = GameObject.Instantiate(m_crewResultPrefab);
			go.transform.parent = m_rescuedCrewLayoutHierarchy.transform;
			m_rescuedCrewLayoutHierarchy.RepositionChildren();

			WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

			CrewMemberData cmd = m_currentDebriefingState.GetRescuedCrewMember();
			go.GetComponent<DebriefingCharacterLevelUpDisplay>().SetUp(cmd, this, true);

			yield return StartCoroutine(WaitForContinue());
		}
	}

	/// <summary>
	/// Merges unlockable skills from every created crew display and drops any skill already listed,
	/// so each skill appears once; when several crew unlock the same skill, the role from the first
	/// display enumerated is kept. If the list is empty, nothing is shown and no Continue is
	/// needed.
	/// </summary>
	IEnumerator DoSkillUnlocks()
	{
		List<KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>> skillsToUnlock = new List<KeyValuePair<CrewSkillAbilityBool, CrewRoleTypeData>>();
		
		foreach(DebriefingCharacterLevelUpDisplay dclu in m_createdLevelDisplays.Values)
		{
			foreach(var unlockSkill in dclu.GetUnlockSkills())
			{
				bool existsAlready = false;
				foreach(var existing in skillsToUnlock)
				{
					if (existing.Key == unlockSkill.Key)
					{
						existsAlready = true;
					}
				}

				if (!existsAlready)
				{
					skillsToUnlock.Add(unlockSkill);
				}
			}
		}

		if (skillsToUnlock.Count > 0)
		{
			m_crewResultHierarchy.SetActive(false);
			m_newSkillsHierarchy.SetActive(true);

			SetFastForwardEnabled();

			WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

			yield return StartCoroutine(YieldFastForward(m_preObjectiveAppear));
			
			foreach(var kleftryp in skillsToUnlock)
			{
				GameObject go = GameObject.Instantiate(m_newSkillsObjectPrefab);
				go.transform.parent = m_skillLayoutGrid.transform;
				go.GetComponent<DebriefingSkillUnlockDisplay>().SetUp(kleftryp.Value, kleftryp.Key);
				m_skillLayoutGrid.RepositionChildren();

				WingroveRoot.Instance.PostEvent("LIGHT_ELEMENT_APPEAR");

				yield return StartCoroutine(YieldFastForward(m_interCrewDelay));
			}

			yield return StartCoroutine(WaitForContinue());
		}
	}

	/// <summary>
	/// Releases the pooled portrait texture, matching the Use call made when the sequence started.
	/// </summary>
	private void OnDestroy()
	{
		if (m_shipPortraitTextureInUse != null)
		{
			m_shipPortraitTextureInUse.StopUse();
			m_shipPortraitTextureInUse = null;
		}
	}

	private TexturePool.ActiveTexture m_shipPortraitTextureInUse;

	/// <summary>
	/// The music score, research snapshot, spawner clear and portrait set-up all happen before the
	/// first phase, and Finalise runs only after every phase and its Continue wait.
	/// </summary>
	IEnumerator DoDebriefingSequence()
	{
		SaveTypeAccess.Instance.GetCampaignData().GetData().GetShipUpgradeData().RefreshPhotos();
		AchievementMonitor.Instance.CheckAchievementsOnEvent(AchievementMonitor.CheckType.OnDebriefStart);

		// Outcome score: +3 for completion, -2 for a destroyed ship, -1 per dead member, and minus
		// half the missing count rounded up. Example: completed with one dead and three missing
		// gives 3 - 1 - 2 = 0, which is neutral; 2 or more is good and below 0 is bad.
		int music = 0;
		if (m_currentDebriefingState.m_missionComplete)
		{
			music += 3;
		}
		if (m_currentDebriefingState.m_shipDestroyed)
		{
			music -= 2;
		}
		music -= m_currentDebriefingState.m_deadCrew.Count;
		music -= Mathf.CeilToInt(m_currentDebriefingState.m_missingCrew.Count*0.5f);

		if (music >= 2)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_GOOD");
			m_messHallAmbientMusic.SetPositiveOutcome();
		}
		else if (music >= 0)
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_NEUTRAL");
			m_messHallAmbientMusic.SetNeutralOutcome();
		}
		else
		{
			WingroveRoot.Instance.PostEvent("DEBRIEF_BAD");
			m_messHallAmbientMusic.SetNegativeOutcome();
		}

		// Snapshot taken before any phase; DoEquipmentUnlocks unlocks only thresholds above this
		// value.
		m_researchAtStart = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetResearch();

		JalreFen.Singleton<BattleStationCrewSpawner>.Instance.ClearAll();

		// The material is copied so that setting its texture affects only this renderer. Any
		// texture still held from an earlier run is released before the new photo is taken from
		// the pool and marked in use.
		m_shipPortraitRenderer.sharedMaterial = GameObject.Instantiate(m_shipPortraitRenderer.sharedMaterial);
		if (m_shipPortraitTextureInUse != null)
		{
			m_shipPortraitTextureInUse.StopUse();
			m_shipPortraitTextureInUse = null;
		}
		m_shipPortraitTextureInUse = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetShipUpgradeData().GetPhoto();
		m_shipPortraitTextureInUse.Use();

		m_shipPortraitRenderer.sharedMaterial.mainTexture = m_shipPortraitTextureInUse.GetRenderTexture();

		if (m_currentDebriefingState.m_shipDestroyed)
		{
			m_shipUpgradeScreen.HideShip();
		}
		else
		{
			m_shipUpgradeScreen.ResetShip();
		}

		SetFastForwardEnabled();
		yield return StartCoroutine(DoMissionStatus());
		yield return StartCoroutine(DoShipStatus());

		yield return StartCoroutine(WaitForContinue());

		SetFastForwardEnabled();
		yield return StartCoroutine(DoCrewStatus());

		yield return StartCoroutine(WaitForContinue());

		// The unlock camera is switched to even when neither unlock phase has anything to show.
		SwitchToCamera(m_crewUnlockedCamera, true);
		yield return StartCoroutine(DoSkillUnlocks());

		yield return StartCoroutine(DoEquipmentUnlocks());
		
		if (m_currentDebriefingState.GetRescuedCrewMember() != null)
		{
			SwitchToCamera(m_rescuedCrewCamera, true);
			yield return StartCoroutine(DoCrewMemberRescue());
		}

		Finalise();

		AchievementMonitor.Instance.CheckAchievementsOnEvent(AchievementMonitor.CheckType.OnDebriefEnd);
	}

	/// <summary>
	/// Must be called before the object is enabled. The state is kept by reference and later passed
	/// to AddDebriefingHistory in Finalise.
	/// </summary>
	public void SetDebriefingState(DebriefingState dbs)
	{
		m_currentDebriefingState = dbs;
	}

	public DebriefingState GetDebriefingState()
	{
		return m_currentDebriefingState;
	}

}
