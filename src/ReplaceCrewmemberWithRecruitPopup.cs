/*
 * Fills a popup that asks which crew member a new recruit should replace, or confirms a single
 * replacement, and hands the answer to a callback. Each Setup overload wires Confirm to call the
 * callback with m_selected and then dismiss the popup. It also writes a localized description and
 * shows the incoming recruit in a non-interactive panel. In the two-choice overload, clicking
 * either candidate sets m_selected, highlights that panel and enables Confirm.
 */
using UnityEngine;

public class ReplaceCrewmemberWithRecruitPopup : MonoBehaviour
{
    [SerializeField]
    private TextSetter m_descriptionText = null;

    [SerializeField]
    private BattleStationCrewPanel m_replaceWithPanel = null;
    [SerializeField]
    private BattleStationCrewPanel m_firstChoice = null;
    [SerializeField]
    private BattleStationCrewPanel m_secondChoice = null;
    [SerializeField]
    private StandardButton m_confirmButton = null;

    /// <summary>
    /// Set only by clicking a choice panel; null until then.
    /// </summary>
    private CrewMemberData m_selected = null;

    /// <summary>
    /// Handlers are added rather than replaced, so each call on the same instance adds another
    /// confirm handler.
    /// </summary>
    public void Setup(CrewMemberData replaceWith, CrewMemberData choiceA, CrewMemberData choiceB, System.Action<CrewMemberData> submitCallback)
    {
        m_confirmButton.OnClick += () =>
        {
            submitCallback(m_selected);
            GetComponent<JalreFen.UIPopUp>().DismissPopup();
        };

        // The description text receives two values, in this order: the recruit's role title, then
        // the recruit's full name.
        m_descriptionText.SetText(
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("recruitment_select_replacement_crewmember_description").GetProcessed(
                new ProcessedLanguageData.ProcessedString[]
                {
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(replaceWith.GetRolePrimary().GetRoleType()).GetNamedTextTitle()).GetProcessed(),
                    replaceWith.GetFullName()
                }));

        m_replaceWithPanel.SetUp(0, replaceWith);
        m_replaceWithPanel.GetSelectable().SetInteractionEnabled(false);

        m_firstChoice.SetUp(0, choiceA);
        m_firstChoice.GetSelectable().OnClick += () =>
        {
            m_selected = choiceA;
            m_firstChoice.SetHighlighted(true);
            m_secondChoice.SetHighlighted(false);
            m_confirmButton.SetInteractionEnabled(true);
        };

        m_secondChoice.SetUp(0, choiceB);
        m_secondChoice.GetSelectable().OnClick += () =>
        {
            m_selected = choiceB;
            m_firstChoice.SetHighlighted(false);
            m_secondChoice.SetHighlighted(true);
            m_confirmButton.SetInteractionEnabled(true);
        };
    }

    /// <summary>
    /// Single-candidate form: choiceA is shown but not clickable, and Confirm is enabled straight
    /// away.
    /// </summary>
    public void Setup(
        CrewMemberData replaceWith,
        CrewMemberData choiceA,
        ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberA,
        ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumberB,
        CrewRoleTypeData thisRole,
        System.Action<CrewMemberData> submitCallback)
    {
        m_confirmButton.OnClick += () =>
        {
            submitCallback(m_selected);
            GetComponent<JalreFen.UIPopUp>().DismissPopup();
        };

        // The five values fill the localized text in order: role title, choiceA's name, the
        // recruit's name, then the two level numbers.
        m_descriptionText.SetText(
            JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("recruitment_role_filled_body").GetProcessed(
                new ProcessedLanguageData.ProcessedString[]
                {
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(thisRole.GetNamedTextTitle()).GetProcessed(),
                    choiceA.GetFullName(),
                    replaceWith.GetFullName(),
                    m_levelNumberA.GetProcessed(),
                    m_levelNumberB.GetProcessed()
                }));

        m_replaceWithPanel.SetUp(0, replaceWith);
        m_replaceWithPanel.GetSelectable().SetInteractionEnabled(false);

        m_firstChoice.SetUp(0, choiceA);
        m_confirmButton.SetInteractionEnabled(true);
        m_firstChoice.GetSelectable().SetInteractionEnabled(false);
    }
}
