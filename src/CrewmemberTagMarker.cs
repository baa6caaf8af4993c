/*
 * Keeps a crew member's floating tag in sync with that character's health state. Start reads the
 * CharacterAvatar once through the marker's taggable item to set the starting visibility of the
 * oxygen indicator and of the normal, incapacitated and dead sub-hierarchies. Update looks the
 * avatar up again each frame to refresh the name, the oxygen countdown, the three stacked damage
 * bars and the death countdown. It then switches the sub-hierarchies with SetActiveFast, so only
 * the one that matches the current state stays visible.
 */
using JalreFen;
using GarvoFen;
using UnityEngine;

public class CrewmemberTagMarker : MonoBehaviour
{
    [SerializeField]
    private TaggableUIMarker m_uiMarker = null;
    [SerializeField]
    private SetActiveWrapper m_normalHierarchy = null;
    [SerializeField]
    private SetActiveWrapper m_deadHierarchy = null;
    [SerializeField]
    private SetActiveWrapper m_incapacitatedHierarchy = null;
    [SerializeField]
    private TextSetter m_nameTextSetter = null;
    [SerializeField]
    private TextSetter m_deathCountdownTextSetter = null;
    [SerializeField]
    private ScalingProgressBar m_healthBar = null;
    [SerializeField]
    private ScalingProgressBar m_oxygenBar = null;
    [SerializeField]
    private ScalingProgressBar m_radiationBar = null;
    [SerializeField]
    private SetActiveWrapper m_oxygenSupplyIndicator = null;
    [SerializeField]
    private TextSetter m_oxygenSupplyText = null;

    private ProcessedLanguageDataHelpers.ProcessedLanguageTime m_timer = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);

    void Start()
    {
        // Fills the oxygen text with the timer's starting value so it isn't blank before the first
        // Update.
        m_oxygenSupplyText.SetText(m_timer.GetProcessed());

        var healthState = m_uiMarker.GetTaggableItem().GetTransform().GetComponent<CharacterAvatar>().GetHealthState();

        m_oxygenSupplyIndicator.Init(healthState.ShouldShowOyxgenDamage());

        m_normalHierarchy.Init(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Normal);
        m_incapacitatedHierarchy.Init(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated);
        m_deadHierarchy.Init(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Dead);
    }

    void Update()
    {
        var ca = m_uiMarker.GetTaggableItem().GetTransform().GetComponent<CharacterAvatar>();

        m_nameTextSetter.SetText(ca.GetCrewMemberData().GetSecondName());

        var healthState = ca.GetHealthState();
        var healthVal = healthState.GetCurrentHealthTotal();
        var oxygenVal = healthState.GetOxygenDamage();
        var radiationVal = healthState.GetRadiationDamage();
        var maxHealth = healthState.GetMaxHealth();

        // The indicator shows only while oxygen damage applies and some of the resist timer is
        // left; once the normalised timer reaches 0 it hides.
        if (healthState.ShouldShowOyxgenDamage() && healthState.GetOyxgenResistTimerNormalised() > 0f)
        {
            m_oxygenSupplyIndicator.SetActiveFast(true);
            // Floors to whole seconds, so a resist timer of 12.8 shows as 12.
            m_timer.SetTimeValues(Mathf.FloorToInt(healthState.GetOyxgenResistTimer()));
            m_oxygenSupplyText.SetText(m_timer.GetProcessed());
        }
        else
        {
            m_oxygenSupplyIndicator.SetActiveFast(false);
        }

        if (healthState.GetCurrentState() == CharacterHealthState.CharacterState.Normal)
        {
            // Each bar's value includes the bars before it, so the three end at rising points:
            // with health 40, oxygen 20, radiation 10 and max 100 they read 0.4, 0.6 and 0.7.
            m_healthBar.SetValue(healthVal / maxHealth);
            m_oxygenBar.SetValue((healthVal + oxygenVal) / maxHealth);
            m_radiationBar.SetValue((healthVal + oxygenVal + radiationVal) / maxHealth);
        }
        else
        {
            // Outside the Normal state all three bars are emptied rather than left at their last
            // values.
            m_healthBar.SetValue(0f);
            m_oxygenBar.SetValue(0f);
            m_radiationBar.SetValue(0f);
        }

        if (healthState.GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated)
        {
            // The "0" format rounds to a whole number, so 4.6 seconds left shows as "5"; in other
            // states this text is not updated.
            m_deathCountdownTextSetter.SetText(new ProcessedLanguageData.ProcessedString(healthState.GetTimeUntilDead().ToString("0"), 0));
        }

        m_normalHierarchy.SetActiveFast(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Normal);
        m_incapacitatedHierarchy.SetActiveFast(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Incapacitated);
        m_deadHierarchy.SetActiveFast(healthState.GetCurrentState() == CharacterHealthState.CharacterState.Dead);
    }
}
