/*
 * Describes one campaign mission as an asset that points either at a fixed MissionData or at a
 * MissionDataTemplate that generates content from a seed. Most getters check the template first.
 * When it is set, they ask it for text, previews and portraits, passing a MissionDataDynamic taken
 * from a per-seed cache. Otherwise they return the asset's own fields, resolving text keys through
 * LanguageCatalogue. The cache lives on the asset and persists until ClearCache is called.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Space Crew/Missions/Campaign Mission Data")]
public class CampaignMissionData : ScriptableObject
{
    [SerializeField] public string m_uniqueReference;
    [SerializeField, NamedText] public string m_missionTitle;
    [SerializeField, NamedText] public string m_missionBriefingText;
    [SerializeField, NamedText] public string m_missionDebriefObjectiveText;
    [SerializeField] private MissionData m_missionData;
    [SerializeField] private MissionDataTemplate m_missionDataTemplate;
    [SerializeField] private int m_missionRewardFunds;
    [SerializeField] private int m_missionRewardResearch;
    [SerializeField] public int m_researchRequiredThreshold;
    /// <summary>
    /// CampaignData treats 0 here as no upper research limit.
    /// </summary>
    [SerializeField] public int m_maximumResearchToShow;
    [SerializeField] public string[] m_missionCompletionsRequired;
    [SerializeField] public string[] m_dontShowIfComplete;
    [SerializeField] public int m_riskValue = 0;
    [SerializeField] public bool m_isCriticalMission = false;
    [SerializeField] public GameObject m_cutsceneRig;
    [SerializeField] public TVStudioCatalogueItem m_newsOnComplete;
    [SerializeField] public TVStudioCatalogueItem m_newsOnFail;
    [SerializeField] public TVStudioCatalogueItem m_newsOnAvailable;

    [SerializeField] public bool m_isChampionObjectiveOnly = false;
    [SerializeField] public bool m_isRescueMission = false;

    [SerializeField] private GameObject m_hologramPreviewObject;
    [SerializeField] private string m_hologramPreviewObjectTitle;
    [SerializeField] private Texture2D m_hologramPreviewPortrait;

    [SerializeField] public bool m_isFinalMission;
    [SerializeField] public bool m_isFinalDemoMission;

    /// <summary>
    /// Keyed by seed, so repeated queries for the same seed reuse one generated mission instead of
    /// generating it again.
    /// </summary>
    private Dictionary<int, MissionDataDynamic> m_cachedMissions = new Dictionary<int, MissionDataDynamic>();

    /// <summary>
    /// Champion-only missions take their rewards from the generated mission's champion, which needs
    /// a template; other missions use the fixed field.
    /// </summary>
    public int GetRewardsCredits(int seed)
    {
        if (m_isChampionObjectiveOnly)
        {
            return GetDynamicMissionData(seed).GetPhasmidChampion().GetRewardCredits();
        }

        return m_missionRewardFunds;
    }

    /// <summary>
    /// The first play gives the full research reward. Repeats scale it by the game mode's
    /// multiplier, rounding to nearest with ties to even: 100 × 0.5 gives 50, while 25 × 0.5 = 12.5
    /// gives 12.
    /// </summary>
    public int GetRewardsResearch(int seed, int timesPlayedPreviously)
    {
        if (m_isChampionObjectiveOnly)
        {
            return GetDynamicMissionData(seed).GetPhasmidChampion().GetRewardResearch();
        }

        if (timesPlayedPreviously == 0)
        {
            return m_missionRewardResearch;
        }

        float multiplier = JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetResearchMultiplier(timesPlayedPreviously);
        return Mathf.RoundToInt(m_missionRewardResearch * multiplier);
    }

    /// <summary>
    /// Missions without a template are always valid; templated ones defer to CanGenerate.
    /// </summary>
    public bool IsValid()
    {
        return m_missionDataTemplate == null || m_missionDataTemplate.CanGenerate();
    }

    public bool IsDynamic()
    {
        return m_missionDataTemplate != null;
    }

    public void ClearCache()
    {
        m_cachedMissions.Clear();
    }

    /// <summary>
    /// Fixed data wins when both are set; the template path generates afresh and does not use
    /// m_cachedMissions.
    /// </summary>
    public MissionData GetMissionData(int seed)
    {
        if (m_missionData != null)
        {
            return m_missionData;
        }

        return m_missionDataTemplate.Generate(seed);
    }

    private MissionDataDynamic GetDynamicMissionData(int seed)
    {
        MissionDataDynamic data = null;
        // TryGetValue leaves data null on a miss, and a stored null entry also triggers
        // regeneration; this path assumes a template is assigned.
        m_cachedMissions.TryGetValue(seed, out data);

        if (data == null)
        {
            data = m_missionDataTemplate.Generate(seed);
            m_cachedMissions[seed] = data;
        }

        return data;
    }

    public ProcessedLanguageData.ProcessedString GetBriefingText(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetBriefingText(seed, data);
        }

        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_missionBriefingText).GetProcessed();
    }

    public ProcessedLanguageData.ProcessedString GetDebriefingObjectiveText(MissionDataDynamic md)
    {
        if (m_missionDataTemplate != null)
        {
            return m_missionDataTemplate.GetDebriefingObjectiveText(md);
        }

        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_missionDebriefObjectiveText).GetProcessed();
    }

    public ProcessedLanguageData.ProcessedString GetAdditionalRewardInfo(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetAdditionalRewardInfo(seed, data);
        }

        // Missions without a template have no extra reward text.
        return ProcessedLanguageData.ProcessedString.Empty;
    }

    public ProcessedLanguageData.ProcessedString GetMissionTitle(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetTitleText(seed, data);
        }

        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_missionTitle).GetProcessed();
    }

    public bool HasValidMissionData()
    {
        return m_missionData != null || m_missionDataTemplate != null;
    }

    public GameObject GetHologramPreviewObject(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetHologramPreviewObject(seed, data);
        }

        return m_hologramPreviewObject;
    }

    public ProcessedLanguageData.ProcessedString GetHologramPreviewObjectTitle(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetHologramPreviewObjectTitle(seed, data);
        }

        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_hologramPreviewObjectTitle).GetProcessed();
    }

    public Texture GetHologramPreviewPortrait(int seed)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            return m_missionDataTemplate.GetHologramPreviewPortrait(seed, data);
        }

        return m_hologramPreviewPortrait;
    }

    /// <summary>
    /// Has no effect for missions without a template.
    /// </summary>
    public void SetHologramPreviewPortraitInUse(int seed, bool inUse)
    {
        if (m_missionDataTemplate != null)
        {
            MissionDataDynamic data = GetDynamicMissionData(seed);
            m_missionDataTemplate.SetHologramPreviewPortraitInUse(seed, data, inUse);
        }
    }
}
