/*
 * Shows campaign statistics as text items that appear in sequence. Start sets a one-second
 * countdown and queues eight localized lines. Each line is a named text filled with one number
 * formatted "{0:N0}". After the countdown, Update creates the front queued line under the layout
 * on each frame, adds a separator if more lines remain, and repositions the layout. Each created
 * object gets an activation delay that grows by m_customActivateDelay.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;

public class StatsDisplayText : MonoBehaviour
{
    /// <summary>
    /// Texts waiting to be created, taken from the front, so they appear in the order Start added
    /// them.
    /// </summary>
    private List<ProcessedLanguageData.ProcessedString> m_toCreate = new List<ProcessedLanguageData.ProcessedString>();
    [SerializeField]
    private GameObject m_textPrefab;
    [SerializeField]
    private GameObject m_seperatorPrefab;
    [SerializeField]
    private FlexHorizontalLayout m_layout;

    /// <summary>
    /// Step added to the activation delay after each item or separator. With 0.1 the delays run 0
    /// for the first item, 0.1 for the separator, then 0.2 for the second item.
    /// </summary>
    [SerializeField]
    private float m_customActivateDelay;
    private float m_activateDelay;
    private int m_index;

    private float m_timeBeforeCreate;

    private void Start()
    {
        // One second passes before the first item is created.
        m_timeBeforeCreate = 1f;

        GameplayStatistics stats = JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().GetStats();
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_missions_completed").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetMissionsSuccessful().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_crew_members_lost").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetCrewMembersDead().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_total_credits_earnt").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetTotalCreditsEarnt().Get() - JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetStartingCredits(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_research_gained").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetTotalResearchEarnt().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_ships_lost").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetShipsLost().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_jumps_completed").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetJumpsCompleted().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_enemy_ships_destroyed_").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetEnemyShipsDestroyed().Get(), "{0:N0}", true).GetProcessed()
        }));
        AddItem(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("ui_messhall_stats_enemy_boarders_killed").GetProcessed(new ProcessedLanguageData.ProcessedString[]
        {
            new ProcessedLanguageDataHelpers.ProcessedLanguageInt(stats.GetEnemyBoardersKilled().Get(), "{0:N0}", true).GetProcessed()
        }));
    }

    /// <summary>
    /// Only queues the text, and Update creates it later.
    /// </summary>
    private void AddItem(ProcessedLanguageData.ProcessedString str)
    {
        m_toCreate.Add(str);
    }

    private void AddItemReal(ProcessedLanguageData.ProcessedString str)
    {
        int rowsA = m_layout.NumberOfRows();
        GameObject obj = Instantiate(m_textPrefab);
        obj.GetComponent<TextSetter>().SetText(str);
        obj.transform.SetParent(m_layout.transform);
        // ForceBuild builds the text mesh at once, so its size is current when the layout is
        // repositioned later in the same Update.
        obj.GetComponent<tk2dTextMeshMulti>().ForceBuild();
        int rowsB = m_layout.NumberOfRows();

        obj.CustomActivate(true, m_activateDelay);
        // The next object activates one step later than this one.
        m_activateDelay += m_customActivateDelay;
    }

    private void AddSeperator()
    {
        GameObject obj = Instantiate(m_seperatorPrefab);
        obj.transform.SetParent(m_layout.transform);
        obj.CustomActivate(true, m_activateDelay);
        m_activateDelay += m_customActivateDelay;
    }

    private void Update()
    {
        m_timeBeforeCreate -= Time.deltaTime;
        // The countdown keeps falling below zero after it runs out, and only its sign is checked.
        if(m_timeBeforeCreate > 0f)
        {
            return;
        }

        if(m_toCreate.Count > 0)
        {
            AddItemReal(m_toCreate[0]);
            m_toCreate.RemoveAt(0);
            // Separators go only between items, so eight items get seven separators.
            if (m_toCreate.Count > 0)
            {
                AddSeperator();
            }
            // The layout is repositioned after each new item and separator.
            m_layout.RepositionChildren();
        }
    }
}
