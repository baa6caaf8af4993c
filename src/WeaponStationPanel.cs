/*
 * A UI panel for a weapon station. SetUpInternal binds four skill buttons to the character and to
 * the station's recharges, shows one or two weapon pods, and stores the character's aiming skill
 * base. Clicking the switch button switches the station's pod selection and refreshes the pod and
 * energy-weapon displays. Update keeps the switch button's enabled state and the effectiveness and
 * aim percentage readouts current each frame. SetUpInternal has to run before Update, because
 * Update reads the station it stores.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class WeaponStationPanel : StationPanel
{
    [SerializeField]
    private LockableSkillRechargeButton m_focusSkillButton;

    [SerializeField]
    private CrewSkillAbilityBool m_focusSkill;

    [SerializeField]
    private LockableSkillRechargeButton m_overdriveSkillButton;

    [SerializeField]
    private CrewSkillAbilityBool m_overdriveSkill;

    [SerializeField]
    private LockableSkillRechargeButton m_boostSkillButton;

    [SerializeField]
    private CrewSkillAbilityBool m_boostSkill;

    /// <summary>
    /// Alternate boost skill that takes the place of m_boostSkill when the character has it.
    /// </summary>
    [SerializeField]
    private CrewSkillAbilityBool m_boostSkill2;

    [SerializeField]
    private LockableSkillRechargeButton m_backupPowerSkillButton;

    [SerializeField]
    private CrewSkillAbilityBool m_backupPowerSkill;

    [SerializeField]
    private UISelectable m_switchWeaponButton;

    [SerializeField]
    private TextSetter m_effectivenessText;

    [SerializeField]
    private ValueToTextColour m_effectivenessColor;

    [SerializeField]
    private TextSetter m_aimText;

    [SerializeField]
    private ValueToTextColour m_aimColor;

    [SerializeField]
    private CrewSkillAbilityFloat m_aimingSkill;

    /// <summary>
    /// The per-pod arrays are read at indices 0 and 1, one entry for each of the two weapon slots.
    /// </summary>
    [SerializeField]
    private SetActiveWrapper[] m_weaponActive;

    [SerializeField]
    private SetActiveWrapper[] m_weaponDisabled;

    [SerializeField]
    private TextSetter[] m_weaponNameActive;

    [SerializeField]
    private TextSetter[] m_weaponNameDisabled;

    [SerializeField]
    [NamedText]
    private string m_noWeaponText;

    /// <summary>
    /// Shown only when the current weapon needs power; m_nonEnergyWeapon holds the opposite set.
    /// </summary>
    [SerializeField]
    private SetActiveWrapper[] m_energyWeapon;

    [SerializeField]
    private SetActiveWrapper[] m_nonEnergyWeapon;

    [SerializeField]
    [NamedText]
    private string m_lineBreakFormat;

    [SerializeField]
    [NamedText]
    private string m_reactorPowerRequired;

    private AreaData m_lastAreaDataSetFor;

    private bool m_lastSetForOutward;

    private WeaponStation m_currentStation;

    /// <summary>
    /// The character's aiming boost, passed to the station each frame to get the aim percentage.
    /// </summary>
    private float m_aimSkillBase;

    private List<GameObject> m_createdObjects = new List<GameObject>();

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_effectivenessValue = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

    private ProcessedLanguageDataHelpers.ProcessedLanguageInt m_aimValue = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

    private void Awake()
    {
        // The handler is attached once for the panel's lifetime and acts on whichever station the
        // latest setup stored.
        m_switchWeaponButton.OnClick += delegate
        {
            SwitchWeapon();
        };
    }

    protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
    {
        // The station must be a WeaponStation; the cast throws otherwise.
        WeaponStation weaponStation = (WeaponStation)forStation;
        m_currentStation = weaponStation;
        m_focusSkillButton.SetUpForSkill(m_focusSkill, forCharacter, weaponStation.GetFocusSkillRecharge());
        m_overdriveSkillButton.SetUpForSkill(m_overdriveSkill, forCharacter, weaponStation.GetOverdriveSkillRecharge());
        // The boost button uses the second boost skill when the character has it, and the first
        // otherwise. Both share the same recharge.
        if (CrewRoleCatalogue.Instance.DoesCharacterHaveSkill(m_boostSkill2, forCharacter))
        {
            m_boostSkillButton.SetUpForSkill(m_boostSkill2, forCharacter, weaponStation.GetBoostSkillRecharge());
        }
        else
        {
            m_boostSkillButton.SetUpForSkill(m_boostSkill, forCharacter, weaponStation.GetBoostSkillRecharge());
        }
        m_backupPowerSkillButton.SetUpForSkill(m_backupPowerSkill, forCharacter, weaponStation.GetBackupPowerSkillRecharge());
        // Combo selections show both pods. Otherwise pod 0 shows as active, slot 1 shows as
        // disabled with the no-weapon text, and switching is turned off.
        if (weaponStation.GetPodSelection().IsComboWeapon())
        {
            SetWeaponStateMulti();
        }
        else
        {
            m_switchWeaponButton.SetInteractionEnabled(false);
            m_weaponActive[0].SetActiveFast(true);
            m_weaponActive[1].SetActiveFast(false);
            m_weaponDisabled[0].SetActiveFast(false);
            m_weaponDisabled[1].SetActiveFast(true);
            SetWeaponPodName(0);
            m_weaponNameDisabled[1].SetTextFromLanguageString(m_noWeaponText);
        }
        // Stored once here; Update combines it with the station every frame.
        m_aimSkillBase = CrewRoleCatalogue.Instance.GetBoostForSkill(m_aimingSkill, forCharacter);
        SetCurrentWeaponInfo();
    }

    private void SetWeaponPodName(int podIndex)
    {
        if (m_currentStation.GetPodSelection().GetWeaponDefinition(podIndex).RequiresPower())
        {
            // For powered weapons, the active label joins the name and the reactor-power text
            // through the line-break format, while the disabled label shows the name alone.
            m_weaponNameActive[podIndex].SetText(LanguageCatalogue.Instance.GetNamedText(m_lineBreakFormat).GetProcessed(m_currentStation.GetPodSelection().GetWeaponName(podIndex), LanguageCatalogue.Instance.GetNamedText(m_reactorPowerRequired).GetProcessed()));
            m_weaponNameDisabled[podIndex].SetText(m_currentStation.GetPodSelection().GetWeaponName(podIndex));
        }
        else
        {
            m_weaponNameActive[podIndex].SetText(m_currentStation.GetPodSelection().GetWeaponName(podIndex));
            m_weaponNameDisabled[podIndex].SetText(m_currentStation.GetPodSelection().GetWeaponName(podIndex));
        }
    }

    private void SetWeaponStateMulti()
    {
        m_switchWeaponButton.SetInteractionEnabled(m_currentStation.GetPodSelection().CanSwitchWeapon());
        int currentWeapon = m_currentStation.GetPodSelection().GetCurrentWeapon();
        // Handles exactly two pods. With current weapon 1, pod 0 shows its disabled view and pod 1
        // its active view.
        for (int i = 0; i < 2; i++)
        {
            SetWeaponPodName(i);
            m_weaponActive[i].SetActiveFast(i == currentWeapon);
            m_weaponDisabled[i].SetActiveFast(!(i == currentWeapon));
        }
    }

    private void SetCurrentWeaponInfo()
    {
        int currentWeapon = m_currentStation.GetPodSelection().GetCurrentWeapon();
        // The energy and non-energy sets are toggled oppositely, so only one group is visible at a
        // time.
        bool requiresPower = m_currentStation.GetPodSelection().GetWeaponDefinition(currentWeapon).RequiresPower();
        for (int i = 0; i < m_energyWeapon.Length; i++)
        {
            m_energyWeapon[i].SetActiveFast(requiresPower);
        }
        for (int j = 0; j < m_nonEnergyWeapon.Length; j++)
        {
            m_nonEnergyWeapon[j].SetActiveFast(!requiresPower);
        }
    }

    private void SwitchWeapon()
    {
        // The selection switches first, so the refreshes below read the new current weapon.
        m_currentStation.GetPodSelection().SwitchWeapon();
        SetWeaponStateMulti();
        SetCurrentWeaponInfo();
    }

    private void Update()
    {
        // CanSwitchWeapon is polled every frame here, not only at setup or on a click.
        if (m_currentStation.GetPodSelection().IsComboWeapon())
        {
            m_switchWeaponButton.SetInteractionEnabled(m_currentStation.GetPodSelection().CanSwitchWeapon());
        }
        else
        {
            m_switchWeaponButton.SetInteractionEnabled(false);
        }
        // A multiplier of 0.853 rounds to 85, which drives both the "85%" text and the colour.
        int effectivenessPercent = Mathf.RoundToInt(m_currentStation.GetEffectivenessMultiplier() * 100f);
        m_effectivenessValue.SetValue(effectivenessPercent);
        m_effectivenessText.SetText(m_effectivenessValue.GetProcessed());
        m_effectivenessColor.SetColor(effectivenessPercent);
        // The aim readout comes from the station using the stored skill base and is shown the same
        // way as effectiveness.
        int aimPercent = Mathf.RoundToInt(m_currentStation.GetAimSkill(m_aimSkillBase) * 100f);
        m_aimValue.SetValue(aimPercent);
        m_aimText.SetText(m_aimValue.GetProcessed());
        m_aimColor.SetColor(aimPercent);
    }
}
