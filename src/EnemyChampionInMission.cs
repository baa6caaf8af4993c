/*
 * Runs a champion enemy's encounter. SetUp registers a defeat objective and records whether the
 * champion may run away. Start hooks hull destruction to DoDestroyed, which stops the music,
 * queues the death speech, completes the objective and awards milestone achievements. Each Update
 * while the champion is alive counts encounter time, introduces the champion once, fires taunts
 * and tricks on random timers, calls in fighters when too few remain, and decides whether it
 * flees. Music follows the alive-and-not-fleeing state through SetMusic and the enable callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyChampionInMission : MonoBehaviour
{
	[SerializeField] private PhasmidChampionData m_championData = null;
	[SerializeField] private ShipShieldDamageable m_mainShield = null;
	[SerializeField] private DamageableFighterShipHull m_mainHull = null;
	[SerializeField] private ChampionPlayTrickAnimation m_trickAnimInstruction = null;
	[SerializeField] private InstructionRunner m_instructionRunner = null;
	[SerializeField] private NonPlayerShipInstructionBase m_fleeInstruction = null;
	[SerializeField] private TopBarSpeakerChampion m_speaker = null;
	[SerializeField] private MusicSelectionRuleTriggerName m_musicRuleName;
	[SerializeField] private NonPlayerShipStandardAIPlaylist m_playlist = null;
	[SerializeField] private bool m_callInFighters = false;
	[SerializeField] private int m_spawnIfFewerThanXFighters;
	[SerializeField] private FighterSpawner m_fighterSpawner = null;
	[SerializeField] private float m_fighterSpawnerTime;
	[SerializeField] private float m_maxTimeOptional = 300f;
	[SerializeField] private float m_maxTimeMainObjective = 500f;
	[SerializeField] private bool m_doSlowJabber = false;
	[SerializeField] private HullArmourPlatingNonPlayerShip m_armour = null;
	[SerializeField] private bool m_temperFighterSpawning = false;
	[SerializeField] private bool m_temperFighterSpawningOptionalOnly = false;

	private bool m_hasIntroduced;
	private bool m_isAlive = true;
	private bool m_isRunningAway;
	/// <summary>
	/// A random value from 0 up to the number of times encountered. On a later encounter, a
	/// low-hull champion can flee only when this is above 0.75.
	/// </summary>
	private float m_encounterRunawayChance;
	private MissionObjectiveDefeatChampion m_missionObjective;
	private bool m_canRunAway;
	private AreaData m_spawnLocation;
	private bool m_musicOn;
	private int m_timesEncountered;
	private float m_timeInEncounter;
	private float m_tauntTimer = 15f;
	private float m_trickTimer = 10f;
	private float m_fighterSpawnerCountdown;
	private bool m_areTricksAllowed = true;
	/// <summary>
	/// Fighters this champion called in. Entries that compare equal to null are pruned before each
	/// spawn check, and the rest are told to flee along with the champion.
	/// </summary>
	private List<TargetIdentifier> m_spawnedFighters = new List<TargetIdentifier>();
	private bool m_hasArmour;
	private JabberSpeechSetting m_jabberSpeechSetting;

	/// <summary>
	/// Must run before the champion updates or is destroyed, since the speech setting, objective
	/// and run-away flag used there are set here.
	/// </summary>
	public void SetUp(bool isPrimaryObjective, bool canRunAway)
	{
		m_jabberSpeechSetting = m_doSlowJabber ? JalreFen.Singleton<Jabberer>.Instance.GetPhasmidChampionSettingSlow() : JalreFen.Singleton<Jabberer>.Instance.GetPhasmidChampionSetting();
		m_missionObjective = new MissionObjectiveDefeatChampion(this, isPrimaryObjective);
		JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(m_missionObjective);
		m_canRunAway = canRunAway;
		m_spawnLocation = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
		m_hasArmour = m_armour != null;
	}

	private void SetMusic(bool musicOn)
	{
		// Acts only on a change, so repeated calls with the same value neither re-trigger nor
		// untrigger the music rule.
		if (m_musicOn != musicOn)
		{
			m_musicOn = musicOn;
			if (m_musicOn)
			{
				JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_musicRuleName);
			}
			else
			{
				JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_musicRuleName);
			}
		}
	}

	public float GetHealthNormalised()
	{
		// With armour, the result is the mean of armour and hull: armour 0.5 and hull 1 give 0.75.
		// The flee check in Update reads the hull alone.
		if (m_hasArmour)
		{
			return (m_armour.GetHealthNormalised() + m_mainHull.GetHealthNormalised())/2f;
		}
		else
		{
			return m_mainHull.GetHealthNormalised();
		}
	}

	void Start()
	{
		m_mainHull.OnDestroy += DoDestroyed;
	}

	public void SetTricksAllowed(bool tricksAllowed)
	{
		m_areTricksAllowed = tricksAllowed;
	}

	public AreaData GetArea()
	{
		return m_spawnLocation;
	}

	public bool IsRunningAway()
	{
		return m_isRunningAway;
	}

	private void OnDisable()
	{
		SetMusic(false);
	}

	private void OnEnable()
	{
		// Re-enabling restores the music only for a living champion that is not fleeing.
		if (!m_isRunningAway)
		{
			if (m_isAlive)
			{
				SetMusic(true);
			}
		}
	}

	private void DoDestroyed(DamageInformation di)
	{
		SetMusic(false);
		JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championData.GetDeathSpeech()).GetProcessed(), m_speaker, "SPEECH_SHIP_EXTERNAL_START", m_championData.GetJabberEvent(), "SPEECH_SHIP_EXTERNAL_STOP", m_jabberSpeechSetting, 0f, false, false));
		m_isAlive = false;
		m_missionObjective.SetIsComplete();
		WingroveAudio.WingroveRoot.Instance.PostEvent("STING_CHAMPION_DEFEAT");

		int totalChampions = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetNumberOfDefeatedChampions();

		// Achievements are awarded only when this count reads 0, 3 or 7.
		if (totalChampions == 0)
		{
			JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("Champions1"));
		}
		else if (totalChampions == 3)
		{
			JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("Champions4"));
		}
		else if (totalChampions == 7)
		{
			JalreFen.Singleton<AchievementSystem>.Instance.AwardAchievement(JalreFen.Singleton<AchievementSystem>.Instance.GetAchievement("Champions8"));
		}

		// When running away is not allowed, this champion's death makes every ship on the enemy
		// team flee.
		if (!m_canRunAway)
		{
			List<TargetIdentifier> ship = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam);
			foreach (TargetIdentifier si in ship)
			{
				si.GetComponent<NonPlayerShipStandardAIPlaylist>().Flee();
			}
		}
	}

	public PhasmidChampionData GetChampionData()
	{
		return m_championData;
	}

	public ShipShieldDamageable GetShieldHealth()
	{
		return m_mainShield;
	}

	public DamageableFighterShipHull GetHullHealth()
	{
		return m_mainHull;
	}

	void Update()
	{
		if (m_isAlive)
		{
			m_timeInEncounter += Time.deltaTime;
			// Champions that may run away gain extra time when the difficulty adjustment is
			// positive. An adjustment of 0.1 gives Clamp01(0.5), so time counts 1.5 times as fast
			// and the time limits arrive sooner.
			if (m_canRunAway && JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust() > 0f)
			{
				m_timeInEncounter += Time.deltaTime*Mathf.Clamp01(JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust()*5f);
			}

			// Happens once, on the first living, non-fleeing frame. It records the encounter and
			// reads the count back to choose the first or the subsequent appearance speech.
			if (!m_hasIntroduced && !m_isRunningAway)
			{
				m_hasIntroduced = true;
				JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().AddChampionEncountered(m_championData);
				m_timesEncountered = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetTimesChampionEncountered(m_championData);

				if (m_timesEncountered <= 1)
				{
					JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championData.GetAppearSpeechInitial()).GetProcessed(), m_speaker, "SPEECH_SHIP_EXTERNAL_START", m_championData.GetJabberEvent(), "SPEECH_SHIP_EXTERNAL_STOP", m_jabberSpeechSetting, 0f, false, false));
				}
				else
				{
					JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championData.GetAppearSpeechSubsequent()).GetProcessed(), m_speaker, "SPEECH_SHIP_EXTERNAL_START", m_championData.GetJabberEvent(), "SPEECH_SHIP_EXTERNAL_STOP", m_jabberSpeechSetting, 0f, false, false));
				}

				// The 0f lower bound selects the float overload. On a second encounter the range
				// is 0 to 2, so the 0.75 bar is passed about 62 percent of the time.
				m_encounterRunawayChance = UnityEngine.Random.Range(0f, m_timesEncountered);
				SetMusic(true);
			}

			m_tauntTimer -= Time.deltaTime;
			if (m_tauntTimer < 0f && !m_isRunningAway)
			{
				m_tauntTimer = UnityEngine.Random.Range(15f, 25f);
				JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championData.GetRandomTauntSpeech()).GetProcessed(), m_speaker, "SPEECH_SHIP_EXTERNAL_START", m_championData.GetJabberEvent(), "SPEECH_SHIP_EXTERNAL_STOP", m_jabberSpeechSetting, 0f, false, false));
			}

			m_trickTimer -= Time.deltaTime;
			if (m_trickTimer < 0f && !m_isRunningAway)
			{
				// The timer resets even when no trick plays. A trick needs either no current
				// instruction, or one that can be cancelled and does not block tricks, and the
				// trick animation must be able to play.
				m_trickTimer = UnityEngine.Random.Range(5f, 15f);
				if (m_instructionRunner != null)
				{
					bool allowTrickAnim = false;
					if (m_instructionRunner.GetCurrentInstruction() != null)
					{
						if (m_instructionRunner.GetCurrentInstruction().CanCancel() && !((NonPlayerShipInstructionBase)m_instructionRunner.GetCurrentInstruction()).IsBlockingTricks())
						{
							allowTrickAnim = true;
						}
					}
					else
					{
						allowTrickAnim = true;
					}

					if (allowTrickAnim && m_trickAnimInstruction.CanPlayTrick())
					{
						m_trickAnimInstruction.PlayTrick();
					}
				}
			}

			if (!m_isRunningAway)
			{
				if (m_callInFighters)
				{
					if ((m_temperFighterSpawning || (m_temperFighterSpawningOptionalOnly && m_canRunAway)))
					{
						// Tempering slows the countdown as the difficulty adjustment rises, from
						// full speed at 0 to quarter speed at 1.
						float balanceFactor = Mathf.Lerp(1f, 0.25f, JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust01());
						m_fighterSpawnerCountdown -= Time.deltaTime*balanceFactor;
					}
					else
					{
						m_fighterSpawnerCountdown -= Time.deltaTime;
					}
					if (m_fighterSpawnerCountdown < 0f)
					{
						int fighterCount = m_spawnedFighters.Count;
						// Removing while indexing steps back both the index and the count, so the
						// next entry is not skipped.
						for (int i = 0; i < fighterCount; ++i)
						{
							if (m_spawnedFighters[i] == null)
							{
								m_spawnedFighters.RemoveAt(i);
								--i;
								--fighterCount;
							}
						}

						// The countdown only resets below the fighter limit. Otherwise it stays
						// negative, and this check repeats every frame until a fighter is gone.
						if (fighterCount < m_spawnIfFewerThanXFighters)
						{
							bool canDoFighterSpawn = true;
							if (m_canRunAway)
							{
								// A champion that may run away stops calling fighters once three
								// quarters of its time limit has passed, for example after 225 of
								// 300 seconds.
								if (m_timeInEncounter/m_maxTimeOptional > 0.75f)
								{
									canDoFighterSpawn = false;
								}
							}

							m_fighterSpawnerCountdown = m_fighterSpawnerTime;
							if (canDoFighterSpawn)
							{
								m_fighterSpawner.PerformAction();
								m_spawnedFighters.AddRange(m_fighterSpawner.GetLastActionSpawnedFighters());
							}
						}
					}
				}
			}

			// Champions that may run away are checked every frame. Others are checked only once
			// the main-objective time is exceeded; with the defaults of 300 and 500 seconds, the
			// optional time test has then already passed.
			if (m_canRunAway || m_timeInEncounter > m_maxTimeMainObjective)
			{
				// the player has had their fair crack
				bool shouldRunAway = false;
				// First encounters flee at under a quarter hull or after the optional time limit.
				// Later encounters need the time limit, or low hull together with
				// m_encounterRunawayChance above 0.75.
				if (m_timesEncountered <= 1)
				{
					shouldRunAway = m_mainHull.GetHealthNormalised() < 0.25f || m_timeInEncounter > m_maxTimeOptional;
				}
				else
				{
					shouldRunAway = m_timeInEncounter > m_maxTimeOptional || (m_mainHull.GetHealthNormalised() < 0.25f && m_encounterRunawayChance > 0.75f);
				}

				// Fleeing makes the hull invincible and sends the champion and any surviving
				// called-in fighters into their flee behaviour. The retreat speech is queued only
				// once, because m_isRunningAway guards this block.
				if (!m_isRunningAway & shouldRunAway)
				{
					SetMusic(false);
					m_isRunningAway = true;
					m_mainHull.SetInvincible();
					m_playlist.Flee();
					foreach (TargetIdentifier fighter in m_spawnedFighters)
					{
						if (fighter != null)
						{
							NonPlayerShipStandardAIPlaylist playlistFighter = fighter.GetComponent<NonPlayerShipStandardAIPlaylist>();
							if (playlistFighter != null)
							{
								playlistFighter.Flee();
							}
						}
					}

					JalreFen.Singleton<TopBarInfoQueue>.Instance.RegisterRequest(TopBarInfoQueue.TopBarRequest.Speech(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_championData.GetRetreatSpeech()).GetProcessed(), m_speaker, "SPEECH_SHIP_EXTERNAL_START", m_championData.GetJabberEvent(), "SPEECH_SHIP_EXTERNAL_STOP", m_jabberSpeechSetting, 0f, false, false));
				}
			}
		}
	}
}
