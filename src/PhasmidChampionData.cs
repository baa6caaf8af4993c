/*
 * Asset for one champion, holding language keys for its name, description and speech, plus its
 * prefabs, icons, the research needed before CampaignData offers it, and its rewards. Apart from
 * SetSpeech, every member is a getter over a serialized field.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Phasmid Champion")]
public class PhasmidChampionData : ComparableScriptableObject
{
    [SerializeField, NamedText] private string m_championName;
    [SerializeField, NamedText] private string m_championDescription;
    [SerializeField] private string m_uniqueIdentifier;
    [SerializeField] private GameObject m_inGamePrefab;
    [SerializeField] private GameObject m_hologramPrefab;

    [SerializeField] private int m_researchRequiredToAppear;

    [SerializeField, NamedText] private string m_appearSpeechInitial;
    [SerializeField, NamedText] private string m_appearSpeechSubsequent;
    [SerializeField, NamedText] private string m_deathSpeech;
    [SerializeField, NamedText] private string m_retreatSpeech;
    [SerializeField, NamedText] private string[] m_tauntSpeech;

    [SerializeField] private Texture2D m_characterIcon;
    [SerializeField] private Texture2D m_characterIconTV;
    [SerializeField] private string m_jabberEvent;

    [SerializeField] private int m_rewardCredits;
    [SerializeField] private int m_rewardResearch;

    /// <summary>
    /// Overwrites every speech key from a number: i = 3 gives champion_03_greeting,
    /// champion_03_subsequent, champion_03_defeat, champion_03_runaway and champion_03_taunt_01 to
    /// _05. The 0 is literal, so i = 12 gives champion_012_greeting.
    /// </summary>
    public void SetSpeech(int i)
    {
        m_appearSpeechInitial = "champion_0" + i + "_greeting";
        m_appearSpeechSubsequent = "champion_0" + i + "_subsequent";
        m_deathSpeech = "champion_0" + i + "_defeat";
        m_retreatSpeech = "champion_0" + i + "_runaway";

        // Replaces any existing taunt array with exactly five keys, with j running from 1 to 5
        // into indices 0 to 4.
        m_tauntSpeech = new string[5];
        for (int j = 1; j < 6; j++)
        {
            m_tauntSpeech[j-1] = "champion_0" + i + "_taunt_0" + j;
        }
    }

    public int GetRewardCredits()
    {
        return m_rewardCredits;
    }

    public int GetRewardResearch()
    {
        return m_rewardResearch;
    }

    public Texture2D GetCharacterIcon()
    {
        return m_characterIcon;
    }

    public Texture2D GetCharacterIconTV()
    {
        return m_characterIconTV;
    }

    public string GetJabberEvent()
    {
        return m_jabberEvent;
    }

    public string GetAppearSpeechInitial()
    {
        return m_appearSpeechInitial;
    }

    public string GetAppearSpeechSubsequent()
    {
        return m_appearSpeechSubsequent;
    }

    public GameObject GetHologramPrefab()
    {
        return m_hologramPrefab;
    }

    public string GetDeathSpeech()
    {
        return m_deathSpeech;
    }

    public string GetRetreatSpeech()
    {
        return m_retreatSpeech;
    }

    public string GetRandomTauntSpeech()
    {
        // Picks one taunt uniformly; with an empty array the index is 0 and the access throws.
        return m_tauntSpeech[Random.Range(0, m_tauntSpeech.Length)];
    }

    public string GetName()
    {
        return m_championName;
    }

    public string GetDescription()
    {
        return m_championDescription;
    }

    public string GetUniqueIdentifier()
    {
        return m_uniqueIdentifier;
    }

    public int GetResearchRequired()
    {
        return m_researchRequiredToAppear;
    }

    public GameObject GetInMissionPrefab()
    {
        return m_inGamePrefab;
    }
}
