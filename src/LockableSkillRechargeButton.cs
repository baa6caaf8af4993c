/*
 * Shows one timed crew skill either on a recharge button or, if the character does not have the
 * skill, as a locked panel showing the unlock level. SetUpForSkill must be called before use,
 * because DoSkill and Update read the timer and ability data it stores. While unlocked, each frame
 * pushes the timer's state into the button's charged, recharging or running display. A click
 * starts the skill when it is recharged, or cancels it while running if cancelling is allowed.
 */
using UnityEngine;

public class LockableSkillRechargeButton : MonoBehaviour
{
    [SerializeField]
    private RechargeButton m_rechargeButton;
    [SerializeField]
    private TextSetter m_lockText;
    [SerializeField]
    private GameObject m_unlockedHierarchy;
    [SerializeField]
    private GameObject m_lockedHierarchy;
    [SerializeField]
    [NamedText]
    private string m_levelUnlockTextFormat;

    private CrewSkillAbilityBool m_abilityData = null;
    private SystemTimedSkill m_skillTimer = null;
    /// <summary>
    /// Defaults to false, so Update does nothing until SetUpForSkill finds the skill unlocked.
    /// </summary>
    private bool m_isUnlocked;
    private CharacterAvatar m_character = null;
    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_levelNumber = new ProcessedLanguageDataHelpers.ProcessedLanguageInt();

    private SystemTimedSkill.SkillState m_lastSkillState;

    // Use this for initialization
    void Start()
    {
        m_rechargeButton.OnClick += DoSkill;
    }

    void DoSkill()
    {
        if (m_skillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharged)
        {
            // The skill starts with the duration and recharge time taken from the ability data it
            // was set up with.
            m_skillTimer.StartSkill(m_abilityData.GetDuration(), m_abilityData.GetRechargeTime(), m_abilityData);
        }
        else if (m_skillTimer.CanCancel())
        {
            // A cancel is only applied in the Running state. A click in the Recharging state
            // changes nothing beyond the display refresh below.
            if (m_skillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
            {
                m_skillTimer.CancelSkill();
            }
        }

        // Refreshing at once makes the button reflect the start or cancel in the same frame as the
        // click.
        SetFromState();
    }

    void SetFromState()
    {
        if (m_skillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharged)
        {
            m_rechargeButton.SetFullyCharged(m_skillTimer.CanStart());
        }
        else if (m_skillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
        {
            // The progress shown is the inverse of the timer's normalised value. For example, 0.25
            // is shown as 0.75.
            m_rechargeButton.SetRechargeProgress(1f - m_skillTimer.GetRechargeTimerNormalised());
        }
        else if (m_skillTimer.GetCurrentState() == SystemTimedSkill.SkillState.Running)
        {
            m_rechargeButton.SetRunProgress(m_skillTimer.GetRunTimerNormalised(), m_skillTimer.CanCancel());
        }
    }

    public void SetUpForSkill(CrewSkillAbilityBool skill, CharacterAvatar character, SystemTimedSkill skillTimer)
    {
        m_character = character;
        m_abilityData = skill;
        m_skillTimer = skillTimer;

        if (JalreFen.Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(skill, character))
        {
            m_unlockedHierarchy.SetActive(true);
            m_lockedHierarchy.SetActive(false);
            SetFromState();
            m_isUnlocked = true;
            m_rechargeButton.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(skill.GetPanelTitleNamedText()).GetProcessed());
        }
        else
        {
            m_isUnlocked = false;
            m_unlockedHierarchy.SetActive(false);
            m_lockedHierarchy.SetActive(true);
            // The locked view disables the button, and m_isUnlocked stays false, so Update never
            // overwrites it.
            m_rechargeButton.SetInteractionEnabled(false);

            m_levelNumber.SetValue(skill.GetUnlockLevel1Based());

            // The 1-based unlock level is the only argument passed to the named format text.
            m_lockText.SetText(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_levelUnlockTextFormat).GetProcessed(
                        new ProcessedLanguageData.ProcessedString[] { m_levelNumber.GetProcessed() }));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isUnlocked)
        {
            m_lastSkillState = m_skillTimer.GetCurrentState();
        
            SetFromState();
        }
    }
}
