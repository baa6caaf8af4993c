/*
 * Asset that describes one area: its prefab, paths to other areas, map position, localized name
 * keys, music and hazard hints, arrival warning, campaign grouping and several behaviour flags.
 * Name and warning keys are looked up in the LanguageCatalogue on every call rather than cached.
 * When sub-names are enabled, the name and sub-name are passed, in that order, into a two-line or
 * inline template. The number ID is fetched once and reused.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/New AreaData")]
public class AreaData : ComparableScriptableObject
{
    [SerializeField]
    private GameObject m_areaPrefab;
    [SerializeField]
    private AreaData[] m_paths;
    [SerializeField]
    private Vector2 m_uiMapPosition;

    /// <summary>
    /// Holds a named-text key, not display text; GetAreaName resolves it through the catalogue.
    /// </summary>
    [SerializeField]
    [NamedText]
    private string m_areaName;
    [SerializeField]
    [NamedText]
    private string m_areaSubName;
    /// <summary>
    /// Controls both formatted names; when false, the sub-name key is never looked up.
    /// </summary>
    [SerializeField]
    private bool m_useSubName;

    public enum AreaMusicTypeHint
    {
        Human,
        Alien,
        Mysterious,
    }

    public enum AreaMusicTypeHazardous
    {
        Standard,
        Safe,
        Hazardous,
    }

    [SerializeField]
    private AreaMusicTypeHint m_areaTypeHint;

    [SerializeField]
    private AreaMusicTypeHazardous m_areaHazardType;

    /// <summary>
    /// AreaArriveInfoDisplay reads this flag, and m_warningText is only shown when the flag is set
    /// and the spawning hierarchy carries no difficulty information.
    /// </summary>
    [SerializeField]
    private bool m_showWarningOnArrive;

    [SerializeField]
    [NamedText]
    private string m_warningText;

    public enum CampaignArea
    {
        SolarSystem,
        DeepSpace,
        PhasmidHomeworld,
    }

    [SerializeField]
    private CampaignArea m_campaignArea;

    [SerializeField]
    private bool m_isHiddenArea;

    [SerializeField]
    private bool m_areaBlocksCallInSkills;

    [SerializeField]
    private bool m_isHomeArea;

    /// <summary>
    /// Only affects the inline name, and only when the sub-name is in use.
    /// </summary>
    [SerializeField]
    private bool m_useHyphenFormattingForSingleLine;

    public bool IsHomeArea()
    {
        return m_isHomeArea;
    }

    public CampaignArea GetCampaignArea()
    {
        return m_campaignArea;
    }

    public GameObject GetAreaPrefab()
    {
        return m_areaPrefab;
    }
    public bool ShowWarningOnEnter()
    {
        return m_showWarningOnArrive;
    }

    public bool IsHiddenArea()
    {
        return m_isHiddenArea;
    }

    public bool BlocksCallInSkills()
    {
        return m_areaBlocksCallInSkills;
    }

    public ProcessedLanguageData.ProcessedString GetWarningText()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_warningText).GetProcessed();
    }

    public AreaMusicTypeHint GetMusicTypeHint()
    {
        return m_areaTypeHint;
    }

    public AreaMusicTypeHazardous GetHazardousInformation()
    {
        return m_areaHazardType;
    }

    /// <summary>
    /// Without a sub-name this gives the bare area name; otherwise the two-line template gets name
    /// then sub-name.
    /// </summary>
    public ProcessedLanguageData.ProcessedString GetFullNameFormattedTwoLine()
    {
        if (!m_useSubName)
        {
            return GetAreaName();
        }
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("area_display_twoline_format").GetProcessed(new[] { GetAreaName(), GetAreaSubName() });
    }

    /// <summary>
    /// The hyphen template wins over the inline template when both could apply, for example name
    /// "A" and sub-name "B" with the flag set go to "util_formatting_x-_y".
    /// </summary>
    public ProcessedLanguageData.ProcessedString GetFullNameFormattedInline()
    {
        if (!m_useSubName)
        {
            return GetAreaName();
        }

        if (m_useHyphenFormattingForSingleLine)
        {
            return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("util_formatting_x-_y").GetProcessed(new[] { GetAreaName(), GetAreaSubName() });
        }

        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("area_display_inline_format").GetProcessed(new[] { GetAreaName(), GetAreaSubName() });
    }

    public ProcessedLanguageData.ProcessedString GetAreaName()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_areaName).GetProcessed();
    }

    public ProcessedLanguageData.ProcessedString GetAreaSubName()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_areaSubName).GetProcessed();
    }

    public bool HasSubName()
    {
        return m_useSubName;
    }

    /// <summary>
    /// The Vector3 argument is converted to Vector2, so its z component is dropped.
    /// </summary>
    public void SetMapPosition(Vector3 pos)
    {
        m_uiMapPosition = pos;
    }

    public AreaData[] GetPaths()
    {
        return m_paths;
    }

    /// <summary>
    /// A null array counts as empty, and duplicates are not checked; a path array of length 2
    /// becomes length 3 with toAdd at index 2.
    /// </summary>
    public void AddPath(AreaData toAdd)
    {
        if(m_paths == null)
        {
            m_paths = new AreaData[0];
        }
        System.Array.Resize(ref m_paths, m_paths.Length + 1);
        m_paths[m_paths.Length - 1] = toAdd;
    }
    
    public Vector2 GetMapPosition()
    {
        return m_uiMapPosition;
    }

    /// <summary>
    /// Null until GetID first runs, after which the cached instance ID is returned.
    /// </summary>
    private int? m_instanceGuid;

    public int GetID()
    {
        if(!m_instanceGuid.HasValue)
        {
            m_instanceGuid = GetInstanceID();
        }
        return m_instanceGuid.Value;
    }
}
